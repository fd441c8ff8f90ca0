/*
 * Fetches the round result from the server with a form POST that carries the game code and a
 * bearer header, retrying a limited number of times. AccessWinValue resets the retry budget and
 * starts GetWinValue. A network failure, an OnHold reply or a "Coupon Time Remains." message goes
 * through RetryAfterDelay, which waits, spends one retry and requests again, or closes the game
 * when none are left. A successful reply fills the shared gameData with win, bonus and history and
 * starts the wheel if it was waiting. An expired session calls sessionExpired, and any other reply
 * or exception closes the game.
 */
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using System.Collections;
using TMPro;

public class TitliSoratWinManager : MonoBehaviour
{
    [Header("Retry Settings")]
    public int maxRetryCount = 5;
    public float retryDelay = 1f;
    /// <summary>
    /// Starting from 5, at most five requests are sent: the first one plus retries while the count
    /// is 4, 3, 2 and 1.
    /// </summary>
    private int retryCount;
    public titliSorat titliSoratClass;

    public void AccessWinValue()
    {
        // Callers must go through here, since calling GetWinValue directly keeps the previous,
        // possibly exhausted, count.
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
            // The header name is taken from gameData.roomAuth.
            request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Win Response : " + request.downloadHandler.text);
                HandleWinResponse(request.downloadHandler.text);
                yield break;
            }
            else
            {
                Debug.Log("Unknown Request Error");
                // All non-success results (connection, protocol or processing errors) are retried
                // the same way.
                RetryRequest();
            }
        }

        
    }

    void HandleWinResponse(string json)
    {
        try
        {
            JSONNode data = JSON.Parse(json);

            // The OnHold string is checked first, so it is handled before the field is read as a
            // boolean.
            if (data["success"].Value == "OnHold")
            {
                Debug.Log("WIN OnHold");
                StartCoroutine(RetryAfterDelay());
            }
            else if (data["success"].AsBool)
            {
                Debug.Log("WIN RECEIVED");

                gameData.winReceived = true;
                gameData.winAmount = data["total_coupon_amount"].AsInt;
                gameData.winNumber = data["win_number"].AsInt;
                gameData.bonus = data["bonus"].AsInt;

                // The history arrays are replaced with new arrays sized to the response.
                JSONArray history = data["history_number"].AsArray;
                gameData.historyWinNo = new int[history.Count];
                for (int i=0; i<history.Count; i++)
                {
                    gameData.historyWinNo[i] = history[i].AsInt;
                }

                JSONArray historyBonus = data["history_bonus"].AsArray;
                gameData.historyBonus = new int[historyBonus.Count];
                for (int i=0; i<historyBonus.Count; i++)
                {
                    gameData.historyBonus[i] = historyBonus[i].AsInt;
                }
                
                // Clearing the flag makes rotateWheel run only once for this result.
                if(gameData.wheelRotationWait)
                {
                    gameData.wheelRotationWait = false;
                    titliSoratClass.rotateWheel();
                }
            }
            else if (data["message"] == "expired")
            {
                titliSoratClass.sessionExpired();
            }
            else if (data["message"] == "Coupon Time Remains.")
            {
                // The result is not ready yet, and each such reply uses one retry.
                StartCoroutine(RetryAfterDelay());
            }
            else
            {
                titliSoratClass.closeThisGame();
            }
        }
        catch (System.Exception e)
        {
            // A parse or field error ends the game instead of retrying.
            Debug.Log("JSON Parse Error : " + e.Message);
            titliSoratClass.closeThisGame();
        }
    }

    IEnumerator RetryAfterDelay()
    {
        yield return new WaitForSeconds(retryDelay);

        // The count is decremented after the wait, and the request repeats only while it is still
        // above zero.
        retryCount--;

        if (retryCount > 0)
        {
            Debug.Log("Retry Remaining : " + retryCount);
            StartCoroutine(GetWinValue());
        }
        else
        {
            Debug.Log("Retry Limit Finished");
            titliSoratClass.closeThisGame();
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
            titliSoratClass.closeThisGame();
        }
    }
}
