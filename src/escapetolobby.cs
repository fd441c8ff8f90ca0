/*
 * On Escape, stops sound effects and loads the scene named "Lobby", which must be in the build's
 * scene list.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class escapetolobby : MonoBehaviour
{
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            AudioManager.Instance.StopSFX();
            SceneManager.LoadScene("Lobby");
        }
    }
}
