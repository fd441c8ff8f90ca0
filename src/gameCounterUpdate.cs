/*
 * Keeps the local round clock aligned with the server. UpdateGameCounter posts a gameload action
 * to gameData.timerAdjustURL with up to three attempts one second apart. On success it passes the
 * server's current and next-draw timestamps, plus the measured round trip, to
 * TimeManager.SyncClock. An expired session sends the player to Login, exhausted retries send them
 * to the Lobby, and a parse error is only logged.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class gameCounterUpdate : MonoBehaviour
{
    private float requestStartTime;

    /// <summary>
    /// Runs as a coroutine started by the caller; requestStartTime is reset before each attempt, so
    /// the round trip reflects the successful one.
    /// </summary>
    public IEnumerator UpdateGameCounter()
    {
        int retries = 3;

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "gameload");

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.timerAdjustURL, form))
            {
                request.timeout = gameData.requestTimeOut;

                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                requestStartTime = Time.realtimeSinceStartup;
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    UpdateGameCounterSuccess(request.downloadHandler.text);
                    break;
                }
                else
                {
                    retries--;

                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(1);
                    }
                    else
                    {
                        UpdateGameCounterError(request.error);
                    }
                }
            }
        }
    }

    void UpdateGameCounterSuccess(string json)
    {
        Debug.Log("timer update response.." + json);
        try
        {
            var jsondata = JSON.Parse(json);
            if (jsondata["success"].AsBool)
            {
                float requestEndTime = Time.realtimeSinceStartup;
                float rtt = requestEndTime - requestStartTime;

                // Sync server time + RTT/2 for latency compensation
                TimeManager.Instance.SyncClock(
                    jsondata["currentServerTimeStamp"].AsLong,
                    jsondata["nextDrawTimeStamp"].AsLong,
                    rtt);
            }
            else
            {
                // A false success with any other message is ignored, leaving the clock as it is.
                if (jsondata["message"] == "expired")
                {
                    AudioManager.Instance.StopSFX();
                    SceneManager.LoadScene("Login");
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// The final failed attempt leaves the game scene for the Lobby.
    /// </summary>
    void UpdateGameCounterError(string error)
    {
        Debug.Log("timer update error.." + error);
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }
}
