/*
 * Logs the player out. It hides the submenu, shows a message panel, and posts active=false to
 * gameData.logoutURL with the entry key as a bearer token, in a header whose name comes from
 * gameData.roomAuth. It tries up to five times with one-second waits. After success or after the
 * final failure, the Login scene is loaded.
 */
using SimpleJSON;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class logout : MonoBehaviour
{
    public GameObject subMenuBlocker;
    public GameObject submenu;
    public GameObject logoutMsgPanel;
    public GameObject loadingAnim;
    public TMPro.TMP_Text msgTxt;

    public void PlayerLogout()
    {
        subMenuBlocker.SetActive(false);
        submenu.SetActive(false);
        logoutMsgPanel.SetActive(true);
        msgTxt.text = "You are logging out from Bluebird Arcade";
        StartCoroutine(PlayerLogoutCoroutine());
    }


    IEnumerator PlayerLogoutCoroutine()
    {
        int retries = 5;

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("active", "false");

            using UnityWebRequest request = UnityWebRequest.Post(gameData.logoutURL, form);
            // The header name is read from gameData and the value is the gameKey that login
            // stored.
            request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
            request.timeout = gameData.requestTimeOut;

            // The using declaration disposes the request at the end of each loop pass, including
            // the yield break on success.
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                CompletePlayerLogout();
                yield break;
            }

            retries--;

            if (retries > 0)
                yield return new WaitForSeconds(1f);
            else
            {
                Debug.LogError("Logout Error: " + request.error);
                OnLogoutError();
            }
        }
    }

    void CompletePlayerLogout()
    {
        Debug.Log("Logout completed.");
        SceneManager.LoadScene("Login");
    }

    void OnLogoutError()
    {
        Debug.Log("Logout failed, exiting anyway.");
        // A failed logout still goes back to the Login scene, so the player is never stuck on this
        // screen.
        SceneManager.LoadScene("Login");
    }
}
