/*
 * Fetches this game's win result from a server and writes it into the shared gameData state,
 * retrying when the request fails or the server reports the result is not ready. AccessWinValue
 * resets the retry budget and starts the POST coroutine. A successful response goes to
 * HandleWinResponse, which stores the result, schedules a retry, ends the session or closes the
 * game. Every retry path passes through RetryAfterDelay, which spends one unit of retryCount.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

public class YellowFunWinManager : MonoBehaviour
{
    [Header("Retry Settings")]
    public int maxRetryCount = 5;
    public float retryDelay = 1f;

    /// <summary>
    /// Remaining attempts. Only AccessWinValue resets it, and only RetryAfterDelay decrements it.
    /// </summary>
    private int retryCount;

    public YellowFuntarget yellowFuntargetClass;

    public void AccessWinValue()
    {
        // The counter must be set before the coroutine starts; a second call while a chain is
        // running starts another chain that shares this counter.
        retryCount = maxRetryCount;
        StartCoroutine(GetWinValue());
    }

    private IEnumerator GetWinValue()
    {
        WWWForm form = new WWWForm();
        form.AddField("game_code", gameData.gameCode);

        using (UnityWebRequest request =
               UnityWebRequest.Post(gameData.takeGameWinURL, form))
        {
            request.timeout = gameData.requestTimeOut;
            // The header name is taken from gameData.roomAuth, and the bearer token from
            // gameData.gameKey.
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
            }
        }
    }

    void HandleWinResponse(string json)
    {
        try
        {
            // The "OnHold" string is tested before AsBool, so that reply is retried rather than
            // treated as a plain failure.
            JSONNode data = JSON.Parse(json);

            //  SERVER WANTS RETRY
            if (data["success"].Value == "OnHold")
            {
                Debug.Log("WIN OnHold");
                StartCoroutine(RetryAfterDelay());
                return;
            }

            //  SUCCESS
            if (data["success"].AsBool)
            {
                Debug.Log("WIN RECEIVED");

                gameData.winReceived = true;
                gameData.winAmount = data["total_coupon_amount"].AsInt;
                gameData.winNumber = data["win_number"].AsInt;
                gameData.bonus = data["bonus"].AsInt;

                //history number
                JSONArray history = data["history_number"].AsArray;
                // Each history array is recreated at the server list's size, so no entries from an
                // earlier result remain.
                gameData.historyWinNo = new int[history.Count];
                for (int i = 0; i < history.Count; i++)
                {
                    gameData.historyWinNo[i] = history[i].AsInt;
                }

                //history bonus
                JSONArray historyBonus = data["history_bonus"].AsArray;
                gameData.historyBonus = new int[historyBonus.Count];
                for (int i = 0; i < historyBonus.Count; i++)
                {
                    gameData.historyBonus[i] = historyBonus[i].AsInt;
                }


                // If the wheel was left waiting for this result, it is released once and made to
                // spin now.
                if (gameData.wheelRotationWait)
                {
                    gameData.wheelRotationWait = false;
                    yellowFuntargetClass.rotateWheel();
                }

                return;
            }

            // Reached only when success is not true; any message other than these two closes the
            // game without retrying.
            if (data["message"] == "expired")
            {
                yellowFuntargetClass.sessionExpired();
                return;
            }

            if (data["message"] == "Coupon Time Remains.")
            {
                StartCoroutine(RetryAfterDelay());
                return;
            }

            //  SUCCESS FALSE (BUSINESS ERROR)  NO RETRY
            yellowFuntargetClass.closeThisGame();
        }
        catch (System.Exception e)
        {
            Debug.Log("JSON Parse Error : " + e.Message);
            // Any exception thrown while reading the reply closes the game and is never retried.
            yellowFuntargetClass.closeThisGame();
        }
    }

    IEnumerator RetryAfterDelay()
    {
        yield return new WaitForSeconds(retryDelay);

        // Decrementing before the check caps the total at maxRetryCount requests: with 5, retries
        // run at 4, 3, 2 and 1, and at 0 the game closes.
        retryCount--;
        if (retryCount > 0)
        {
            Debug.Log("Retry Remaining : " + retryCount);
            StartCoroutine(GetWinValue());
        }
        else
        {
            Debug.Log("Retry Limit Finished");
            yellowFuntargetClass.closeThisGame();
        }
    }

    void RetryRequest()
    {
        if (retryCount > 0)
        {
            Debug.Log("Request Failed. Retry Remaining : " + retryCount);
            StartCoroutine(RetryAfterDelay());
        }
        else
        {
            Debug.Log("Request Failed. No More Retry");
            yellowFuntargetClass.closeThisGame();
        }
    }
}
