/*
 * Keeps a UI toggle and gameData.SoundOn in step: Awake shows the stored setting, and ToggleAudio
 * writes the toggle's state back to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundToggler : MonoBehaviour
{
    public Toggle soundToggle;

    void Awake()
    {
        if (gameData.SoundOn)
        {
            soundToggle.isOn = true;
        }
        else
        {
            soundToggle.isOn = false;
        }
    }

    public void ToggleAudio()
    {
        if (soundToggle.isOn)
        {
            gameData.SoundOn = true;
            // AudioListener.volume is global, so this mutes or restores all game audio at once.
            AudioListener.volume = 1;
        }
        else
        {
            gameData.SoundOn = false;
            AudioListener.volume = 0;
        }
    }
}
