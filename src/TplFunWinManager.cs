/*
 * Fetches the round result from the server and stores it in gameData. AccessWinValue resets the
 * retry budget and posts the game code with a bearer header. A successful reply fills the win
 * amount, number, bonus and both history arrays, and starts the wheel if wheelRotationWait is set.
 * A network failure, an OnHold status or a "Coupon Time Remains." message each retry through
 * RetryAfterDelay, which spends one attempt and closes the game when none are left. An expired
 * message ends the session, and any other reply or a parse error closes the game.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

public class TplFunWinManager : MonoBehaviour
{
    [Header("Retry Settings")]
    public int maxRetryCount = 5;
    public float retryDelay = 1.0f;

    /// <summary>
    /// Attempts left for the current round. Every retry path shares this count, and only
    /// AccessWinValue resets it.
    /// </summary>
    private int retryCount;
    public TplFun TplFunClass;
    public void AccessWinValue()
    {
        retryCount = maxRetryCount;
        StartCoroutine(GetWinValue());
    }

    IEnumerator GetWinValue()
    {
        WWWForm form = new WWWForm();
        form.AddField("game_code", gameData.gameCode);

        // The using block disposes the request after the reply is handled, also when a retry
        // coroutine is started from inside it.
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
                RetryRequest();
            }
        }
    }

    void HandleWinResponse(string json)
    {
        try
        {
            JSONNode rootNode = JSON.Parse(json);
            // Checked before AsBool so that the OnHold status is treated as wait-and-retry rather
            // than as success or failure.
            if (rootNode["success"].Value=="OnHold")
            {
                Debug.Log("WIN OnHold");
                StartCoroutine(RetryAfterDelay());
            }
            else if (rootNode["success"].AsBool)
            {
                Debug.Log("WIN RECEIVED");
                // Results go to the shared gameData, and the history arrays are rebuilt to the
                // reply's length each time.
                gameData.winReceived = true;
                gameData.winAmount = rootNode["total_coupon_amount"].AsInt;
                gameData.winNumber = rootNode["win_number"].AsInt;
                gameData.bonus=rootNode["bonus"].AsInt;
                JSONArray historyWinArray = rootNode["history_number"].AsArray;
                gameData.historyWinNo = new int[historyWinArray.Count];
                for (int i = 0; i < historyWinArray.Count; i++)
                {
                    gameData.historyWinNo[i] = historyWinArray[i].AsInt;   
                }
                JSONArray historyBonusArray = rootNode["history_bonus"].AsArray;
                gameData.historyBonus = new int[historyBonusArray.Count];
                for (int j = 0; j < historyBonusArray.Count; j++)
                {
                    gameData.historyBonus[j] = historyBonusArray[j].AsInt;
                }

                // When wheelRotationWait is set, the spin starts here after the result is stored;
                // the flag is cleared first so the spin starts only once.
                if (gameData.wheelRotationWait)
                {
                    gameData.wheelRotationWait = false;
                    TplFunClass.rotateWheel();
                }
            }
            else if (rootNode["message"] == "expired")
            {
                TplFunClass.sessionExpired();
            }
            else if (rootNode["message"] == "Coupon Time Remains.")
            {
                StartCoroutine(RetryAfterDelay());
            }
            else
            {
                TplFunClass.closeThisGame();
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log("JSON Parse Error : " + ex.Message);
            TplFunClass.closeThisGame();
        }
    }

    IEnumerator RetryAfterDelay()
    {
        yield return new WaitForSeconds(retryDelay);

        // OnHold and "Coupon Time Remains." replies spend the same budget as network failures, so
        // any mix of them stops after maxRetryCount tries.
        retryCount--;

        if (retryCount > 0)
        {
            Debug.Log("Retry Remaining : " + retryCount);
            StartCoroutine(GetWinValue());
        }
        else
        {
            Debug.Log("Retry Limit Finished");
            TplFunClass.closeThisGame();
        }
    }

    /// <summary>
    /// A failed request spends its attempt in RetryAfterDelay. With maxRetryCount 5, the fifth
    /// failure in a row closes the game.
    /// </summary>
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
            TplFunClass.closeThisGame();
        }
    }
}
