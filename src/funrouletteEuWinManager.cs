/*
 * Polls the win endpoint for the current round and copies the result into gameData for
 * funrouletteEu. GetWinValue posts the game code with a bearer header, and HandleWinResponse
 * records the win, re-polls, reports an expired session, or closes the game. Every re-poll passes
 * through RetryAfterDelay, which waits retryDelay and spends one count from the budget
 * AccessWinValue sets. An unreadable reply or an empty budget ends the game through closeThisGame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using SimpleJSON;

public class funrouletteEuWinManager : MonoBehaviour
{
    [Header("Retry Settings")]
    public int maxRetryCount = 5;
    public float retryDelay = 1.0f;

    private int retryCount;

    public funrouletteEu funrouletteEuClass;

    /// <summary>
    /// The retry budget is reset every round. A network failure and a pending reply each spend one
    /// count, in RetryAfterDelay. With 5, that allows four re-polls.
    /// </summary>
    public void AccessWinValue()
    {
        retryCount = maxRetryCount;
        StartCoroutine(GetWinValue());
    }

    IEnumerator GetWinValue()
    {
        WWWForm form = new WWWForm();
        form.AddField("game_code", gameData.gameCode);

        using (UnityWebRequest request =
            UnityWebRequest.Post(gameData.takeGameWinURL, form))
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
                RetryRequest();
            }
        }
    }
    void HandleWinResponse(string json)
    {
        try
        {
            var result = JSON.Parse(json);

            // This is checked before AsBool, so a success field reading OnHold always re-polls.
            if (result["success"].Value == "OnHold")
            {
                Debug.Log("WIN OnHold");
                StartCoroutine(RetryAfterDelay());
            }
            else if (result["success"].AsBool)
            {
                Debug.Log("WIN RECEIVED");

                gameData.winReceived = true;

                // The amount is read as an integer before being stored in the float
                // gameData.winAmount, so any fraction is lost.
                gameData.winAmount = result["total_coupon_amount"].AsInt;
                gameData.winNumber = result["win_number"].AsInt;
                gameData.bonus = result["bonus"].AsInt;

                var historyArray = result["history_number"].AsArray;
                gameData.historyWinNo = new int[historyArray.Count];

                for (int i = 0; i < historyArray.Count; i++)
                {
                    gameData.historyWinNo[i] = historyArray[i].AsInt;
                }
                var historyArrayB = result["history_bonus"].AsArray;
                // historyBonus is sized to the number history, so the two arrays line up by index.
                // Extra bonus entries are dropped and missing ones stay 0, so 10 numbers with 8
                // bonuses leave the last two at 0.
                gameData.historyBonus = new int[historyArray.Count];
                for (int i = 0; i < historyArrayB.Count && i < historyArray.Count; i++)
                {
                    gameData.historyBonus[i] = historyArrayB[i].AsInt;
                }
                // The spin starts here only if funrouletteEu was waiting for this result. The flag
                // is cleared first, so the spin starts once.
                if(gameData.wheelRotationWait == true)
                {
                    gameData.wheelRotationWait = false;
                    funrouletteEuClass.rotateWheel();
                }
            }
            else if (result["message"] == "expired") //session expired
            {
                // An expired session is handed to funrouletteEu and not retried.
                funrouletteEuClass.sessionExpired();
            }
            else if (result["message"] == "Coupon Time Remains.")
            {
                // This message is handled like OnHold: wait, spend one count and poll again.
                StartCoroutine(RetryAfterDelay());
            }
            else
            {
                // Any other reply, including a failure with an unrecognised message, ends the
                // game.
                funrouletteEuClass.closeThisGame();
            }

        }
        catch (System.Exception e)
        {
            // Any exception while reading the reply ends the game, with no retry.
            Debug.Log("JSON Parse Error : " + e.Message);
            funrouletteEuClass.closeThisGame();
        }
    }

    IEnumerator RetryAfterDelay()
    {
        yield return new WaitForSeconds(retryDelay);

        // The count is spent after the wait, so the game closes only once the final delay has
        // passed.
        retryCount--;

        if (retryCount > 0)
        {
            Debug.Log("Retry Remaining : " + retryCount);
            StartCoroutine(GetWinValue());
        }
        else
        {
            Debug.Log("Retry Limit Finished");
            funrouletteEuClass.closeThisGame();
        }
    }

    /// <summary>
    /// Runs on network failure. The retry is spent in RetryAfterDelay.
    /// </summary>
    void RetryRequest()
    {
        // The else branch only runs when maxRetryCount is zero or less, since RetryAfterDelay
        // closes the game as soon as the count reaches zero.
        if (retryCount > 0)
        {
            Debug.Log("Request Failed. Retry Remaining : " + retryCount);
            StartCoroutine(RetryAfterDelay());
        }
        else
        {
            Debug.Log("Request Failed. No More Retry");
            funrouletteEuClass.closeThisGame();
        }
    }
}
