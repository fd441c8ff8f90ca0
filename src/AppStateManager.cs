/*
 * Keeps one instance alive across scene loads and, when the app returns from a pause, stops sound
 * effects and loads the Lobby scene unless Loading, Login or Lobby is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppStateManager : MonoBehaviour
{
    static AppStateManager instance;
    bool wasPaused;

    void Awake()
    {
        // Any later copy destroys itself, so only the first instance reacts to pauses.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            wasPaused = true;
        }
        else
        {
            if (wasPaused)
            {
                var curSceneName = SceneManager.GetActiveScene().name;
                if (curSceneName == "Loading" || curSceneName == "Login" || curSceneName == "Lobby")
                {
                    return;
                }
                AudioManager.Instance.StopSFX();
                SceneManager.LoadScene("Lobby");
            }
        }
    }
}
