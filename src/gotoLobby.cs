/*
 * Stops sound effects, then loads the scene named Lobby, replacing the current one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class gotoLobby : MonoBehaviour
{
    public void moveToLobbyScene()
    {
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }
}
