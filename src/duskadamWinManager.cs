/*
 * Fetches the round result from the server. AccessWinValue resets the retry budget and posts the
 * game code with a bearer header. HandleWinResponse stores a successful result in gameData,
 * retries on "OnHold" or "Coupon Time Remains.", reports "expired" to duskadamClass, and closes
 * the game on any other reply or a parse error. Network failures and hold replies draw on the same
 * retryCount.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using SimpleJSON;

public class duskadamWinManager : MonoBehaviour
{
    [Header("Retry Settings")]
    public int maxRetryCount = 5;
    public float retryDelay = 1f;

    private int retryCount;
    public duskadam duskadamClass;
    public void AccessWinValue()

    {
        // RetryAfterDelay decrements before checking, so with 5 there are at most five requests in
        // all before the game closes.
        retryCount = maxRetryCount;
        StartCoroutine(GetWinValue());
    }

    IEnumerator GetWinValue()
    {
        WWWForm form = new WWWForm();

        form.AddField("game_code", gameData.gameCode);

        using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameWinURL, form))
        {
            // UnityWebRequest.timeout is in seconds.
            request.timeout = gameData.requestTimeOut;

            // The header name comes from gameData.roomAuth, and its value is "Bearer " followed by
            // the key.
            request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Win Response : " + request.downloadHandler.text);

                HandleWinResponse(request.downloadHandler.text);
            }
            else
            {
                Debug.Log("Unknown Request Error");
                RetryRequest();
                yield break;
            }
        }
    }

    private void HandleWinResponse(string json)
    {
        try
        {
            JSONNode res = JSON.Parse(json);

            // "OnHold" is matched as a string before the field is read as a bool.
            if (res["success"].Value == "OnHold")
            {
                Debug.Log("WIN OnHold");
                StartCoroutine(RetryAfterDelay());
            }
            else if (res["success"].AsBool == true)
            {
                Debug.Log("WIN RECEIVED");
                // The win data is written to shared gameData, where other code reads it.
                gameData.winReceived = true;

                gameData.winAmount = res["total_coupon_amount"].AsInt;
                gameData.winNumber = res["win_number"].AsInt;
                gameData.bonus = res["bonus"].AsInt;

                JSONArray nos = res["history_number"].AsArray;
                gameData.historyWinNo = new int[nos.Count];
                for (int i = 0; i < nos.Count; i++)
                {
                    gameData.historyWinNo[i] = nos[i].AsInt;
                }
                JSONArray bonuses = res["history_bonus"].AsArray;
                gameData.historyBonus = new int[bonuses.Count];
                for (int i = 0; i < bonuses.Count; i++)
                {
                    gameData.historyBonus[i] = bonuses[i].AsInt;
                }

                // The wheel starts here only if it was already waiting for this result. Otherwise
                // the data is only stored.
                if (gameData.wheelRotationWait == true)
                {
                    gameData.wheelRotationWait = false;
                    duskadamClass.rotateWheel();
                }
            }
            else if (res["message"] == "expired")
            {
                duskadamClass.sessionExpired();
            }
            else if (res["message"] == "Coupon Time Remains.")
            {
                StartCoroutine(RetryAfterDelay());
            }
            else
            {
                duskadamClass.closeThisGame();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("JSON Parse Error : " + e.Message);
            duskadamClass.closeThisGame();
        }
    }

    IEnumerator RetryAfterDelay()
    {
        yield return new WaitForSeconds(retryDelay);

        retryCount--;

        if (retryCount > 0)
        {
            Debug.Log("Retry Remaining : " + retryCount);
            StartCoroutine(GetWinValue());
        }
        else
        {
            Debug.Log("Retry Limit Finished");
            duskadamClass.closeThisGame();
        }
    }

    /// <summary>
    /// Waits retryDelay before resending while budget remains. Otherwise it closes the game at
    /// once.
    /// </summary>
    private void RetryRequest()
    {
        if (retryCount > 0)
        {
            Debug.Log("Request Failed. Retry Remaining : " + retryCount);
            StartCoroutine(RetryAfterDelay());
        }
        else
        {
            Debug.Log("Request Failed. No More Retry");
            duskadamClass.closeThisGame();
        }
    }
}
