/*
 * Fetches the round's result from the server. It posts the game code with the bearer key and
 * parses the reply. It stores the win amount, number, bonus and histories in gameData, then starts
 * the wheel if the wheel is waiting. OnHold, "Coupon Time Remains." and network failures each
 * retry after retryDelay and share one counter that AccessWinValue resets. When the counter runs
 * out, or on any other error, the game closes; an expired session goes to sessionExpired instead.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class AmericanFunRltWinManager : MonoBehaviour
{
    [Header("Retry Settings")]
    public int maxRetryCount = 5;
    public float retryDelay = 1f;

    private int retryCount;

    public AmericanFunRlt AmericanFunRltClass;

    public void AccessWinValue()
    {
        // Resetting here gives each round a fresh budget, and retries within the round do not
        // reset it.
        retryCount = maxRetryCount;
        StartCoroutine(GetWinValue());
    }

    IEnumerator GetWinValue()
    {
        WWWForm form = new WWWForm();
        form.AddField("game_code", gameData.gameCode);

        using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameWinURL, form))
        {
            request.timeout = gameData.requestTimeOut;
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
                // A network failure costs one retry, in RetryAfterDelay. With 5, five requests are
                // sent before the game closes.
                RetryRequest();
            }
        }
    }

    void HandleWinResponse(string json)
    {
        try
        {
            JSONNode data = JSON.Parse(json);

            // CASE 1: OnHold / retry needed
            if (data["success"].Value == "OnHold")
            {
                Debug.Log("WIN OnHold");
                StartCoroutine(RetryAfterDelay());
                return;
            }

            // CASE 2: Success
            if (data["success"].AsBool)
            {
                Debug.Log("WIN RECEIVED");

                gameData.winReceived = true;
                gameData.winAmount = data["total_coupon_amount"].AsInt;
                gameData.winNumber = data["win_number"].AsInt;
                gameData.bonus =  data["bonus"].AsInt;

                JSONArray historyNo = data["history_number"].AsArray;
                gameData.historyWinNo = new int[historyNo.Count];
                for (int i = 0; i < historyNo.Count; i++)
                {
                    gameData.historyWinNo[i] = historyNo[i].AsInt;
                }

                JSONArray historyBonus = data["history_bonus"].AsArray;
                // Sized to the number history so both arrays line up. With 10 numbers and 8
                // bonuses the last two bonuses stay 0, and bonuses beyond the number count are
                // dropped.
                gameData.historyBonus = new int[historyNo.Count];
                for (int i = 0; i < historyBonus.Count && i < historyNo.Count; i++)
                {
                    gameData.historyBonus[i] = historyBonus[i].AsInt;
                }

                // If the wheel is already waiting for this result, the flag is cleared first and
                // the spin starts here.
                if (gameData.wheelRotationWait)
                {
                    gameData.wheelRotationWait = false;
                    AmericanFunRltClass.rotateWheel();
                }

                return;
            }

            // CASE 3: Message based errors
            if (data["message"] == "expired")
            {
                AmericanFunRltClass.sessionExpired();
            }
            else if (data["message"] == "Coupon Time Remains.")
            {
                // This message is handled like OnHold: wait and ask again, using the same counter.
                StartCoroutine(RetryAfterDelay());
            }
            else
            {
                // Any other failure message closes the game without retrying.
                AmericanFunRltClass.closeThisGame();
                return;
            }
            
        }
        catch (System.Exception e)
        {
            // Any exception in this handler closes the game, including one thrown by rotateWheel
            // inside the try.
            Debug.Log("JSON Parse Error : " + e.Message);
            AmericanFunRltClass.closeThisGame();
        }
    }


    IEnumerator RetryAfterDelay()
    {
        yield return new WaitForSeconds(retryDelay);

        // The count drops before the check, so when retryCount is 1 no further request is sent and
        // the game closes.
        retryCount--;
        if (retryCount > 0)
        {
            Debug.Log("Retry Remaining : " + retryCount);
            StartCoroutine(GetWinValue());
        }
        else
        {
            Debug.Log("Retry Limit Finished");
            AmericanFunRltClass.closeThisGame();
        }
    }

    void RetryRequest()
    {
        // With a maxRetryCount of 0 the first failed request closes the game at once; otherwise
        // the wait and the decrement happen in RetryAfterDelay.
        if (retryCount > 0)
        {
            Debug.Log("Request Failed. Retry Remaining : " + retryCount);
            StartCoroutine(RetryAfterDelay());
        }
        else
        {
            Debug.Log("Request Failed. No More Retry");
            AmericanFunRltClass.closeThisGame();
        }
    }
}
