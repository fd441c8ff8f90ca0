/*
 * Keeps a settings toggle in step with the shared gameData.VibrationOn: Awake shows the stored
 * value, and ToggleVibration writes the toggle's state back.
 */
using UnityEngine;
using UnityEngine.UI;

public class VibrationToggler : MonoBehaviour
{
    public Toggle vibrationToggle;
    
    void Awake()
    {
        if(gameData.VibrationOn)
        {
            vibrationToggle.isOn=true;

        }
        else
        {
            vibrationToggle.isOn=false;
        }
    }

    public void ToggleVibration()
    {
        if (vibrationToggle.isOn)
        {
            gameData.VibrationOn = true;
            return;
        }

        gameData.VibrationOn = false;
    }
}
