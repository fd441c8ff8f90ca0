/*
 * Logs the player out and quits. PlayerLogout hides the submenu, shows an exit message and starts
 * a coroutine. The coroutine posts active=false to the logout URL with a bearer token from
 * gameData, trying up to five times, one second apart. The app quits on success or after the last
 * failure. closeTheApplication quits without contacting the server.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class quitApp : MonoBehaviour
{
    public GameObject subMenuBlocker;
    public GameObject submenu;
    public GameObject logoutMsgPanel;
    public GameObject loadingAnim;

    public TMP_Text msgTxt;

    public void PlayerLogout()
    {
        subMenuBlocker.SetActive(false);
        submenu.SetActive(false);

        logoutMsgPanel.SetActive(true);
        msgTxt.text = "You are exiting from Golden Lucky Casino";

        StartCoroutine(PlayerLogoutCoroutine());
    }

    private IEnumerator PlayerLogoutCoroutine()
    {
        // There are five attempts in total, and the pauses fall only between attempts, so a
        // complete failure costs four one-second waits plus each request's timeout.
        int retries = 5;

        while (retries > 0)
        {
            // The form and request are rebuilt on every pass, and the using declaration disposes
            // each request when its pass ends, including on yield break.
            WWWForm form = new WWWForm();
            form.AddField("active", "false");

            using UnityWebRequest request = UnityWebRequest.Post(gameData.logoutURL, form);
            request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
            request.timeout = gameData.requestTimeOut;

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                CompletePlayerLogout();
                yield break;
            }

            retries--;

            if (retries > 0)
            {
                yield return new WaitForSeconds(1f);
            }
            else
            {
                // Only the last attempt's error is logged.
                Debug.LogError("Logout Error: " + request.error);
                OnLogoutError();
            }
        }
    }

    private void CompletePlayerLogout()
    {
        Debug.Log("Logout completed.");
        Application.Quit();
    }

    private void OnLogoutError()
    {
        Debug.Log("Logout failed, exiting anyway.");
        Application.Quit();
    }

    public void closeTheApplication()
    {
        Debug.Log("Logout completed.");
        Application.Quit();
    }
}
