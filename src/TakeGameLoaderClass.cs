/*
 * Loads a game session from the server and opens that game's scene. LoadTakeGame posts the game
 * code, with up to three attempts, and passes a successful response to OnTakeGameLoadComplete.
 * When the server reports success, that method copies balance, bet, bonus, history and coupon data
 * into the shared gameData, syncs TimeManager with the server clock and loads the scene chosen by
 * game_code. A server refusal shows its message and re-enables the lobby buttons, or goes back to
 * Login when the message is "expired". Running out of retries ends in OnTakeGameLoadError, and an
 * exception during parsing also goes back to Login.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class TakeGameLoaderClass : MonoBehaviour
{
    // UI References
    public TMP_Text responseTxt;
    public lobby lobbyClass;

    /// <summary>
    /// Send time of the latest attempt, read after a successful response to measure how long the
    /// request and parsing took.
    /// </summary>
    private float requestStartTime;
    private JSONArray historyArray;
    private JSONArray bonusArray;
    private JSONArray betArray;
    private JSONArray singleBetArray;
    private JSONArray doubleBetArray;
    private JSONArray tripleBetArray;

    private float networkDelay;

    public IEnumerator LoadTakeGame() {

        // Three attempts in all: a failure waits one second before the next try, and the third
        // failure reports the error instead.
        int retries = 3;
        while (retries > 0)
        {
            // A new form and request are built for each attempt, because the using block disposes
            // of each request when it ends.
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "gameload");

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.takegameStartURL, form))
            {
                request.timeout = gameData.requestTimeOut;
                // The header name comes from gameData.roomAuth, and its value is a bearer token
                // built from gameData.gameKey.
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                // Taken just before sending, so the measured delay includes the whole round trip.
                requestStartTime = Time.realtimeSinceStartup;

                yield return request.SendWebRequest();

                // Only transport-level success counts here; a response whose success field is
                // false still goes to OnTakeGameLoadComplete and is not retried.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    OnTakeGameLoadComplete(request.downloadHandler.text);
                    // Leaves the loop so no further attempt is made.
                    break;
                }
                else
                {
                    // Only failures use up an attempt.
                    retries--;

                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);

                    if (retries > 0)
                    {
                        // Pause before a retry; the loop then builds a fresh request.
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        // Reached after the third failure; retries is now 0, so the loop ends
                        // after this.
                        OnTakeGameLoadError(request.error);
                    }
                }
            }
        }
    }

    void OnTakeGameLoadComplete(string json) {
        Debug.Log("Take game response.." + json);
        try
        {

            // Cleared first so an old error message does not stay on screen.
            responseTxt.text = "";

            var jsonResponse = JSON.Parse(json);

            // The success flag decides between loading a game and showing the server's message.
            if (jsonResponse["success"].AsBool)
            {
                string gameCode = jsonResponse["game_code"].Value;

                // Every case fills the same gameData fields and differs in the scene it loads;
                // G-22 also splits coupon_details into three arrays. A game_code that matches no
                // case loads no scene and leaves the lobby buttons as they are.
                switch (gameCode)
                {
                    // S2W
                    case "G-9":

                        // balance, win_amount and the timestamps are read as numbers. total_play,
                        // last_bonus, play_count and last_win_number are converted to int.
                        gameData.playerCredit = jsonResponse["balance"].AsFloat;
                        gameData.totalBet = jsonResponse["total_play"];
                        gameData.bonus = jsonResponse["last_bonus"];

                        // Both bet flags follow total_play: any positive amount sets both true,
                        // and zero or a negative amount sets both false.
                        if (gameData.totalBet > 0)
                        {
                            gameData.betAccepted = true;
                            gameData.betSend = true;
                        }
                        else
                        {
                            gameData.betAccepted = false;
                            gameData.betSend = false;
                        }

                        gameData.gameCount = jsonResponse["play_count"];
                        // previousBetAmount starts equal to the total bet just loaded.
                        gameData.previousBetAmount = gameData.totalBet;
                        gameData.winAmount = jsonResponse["win_amount"].AsFloat;

                        gameData.winNumber = jsonResponse["last_win_number"];

                        // Each gameData array is sized to its JSON array's count, so an empty JSON
                        // array gives an empty int array that replaces any earlier data.
                        historyArray = jsonResponse["history_number"].AsArray;
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        // history_number and history_bonus are copied separately, so their lengths
                        // need not match.
                        bonusArray = jsonResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }

                        // Here coupon_details is read as a flat list of ints; G-22 reads the same
                        // key as an object instead.
                        betArray = jsonResponse["coupon_details"].AsArray;
                        gameData.betArray = new int[betArray.Count];
                        for (int i = 0; i < betArray.Count; i++)
                        {
                            gameData.betArray[i] = betArray[i].AsInt;
                        }

                        gameData.totalGameTime = jsonResponse["game_total_counter"].AsInt;
                        gameData.gameCounter = jsonResponse["game_counter"].AsInt;

                        // Seconds from sending the request until this point, so the JSON copying
                        // above is counted too. SyncClock floors this value to whole seconds, so
                        // 0.8 adds nothing and 1.4 adds one second.
                        networkDelay = Time.realtimeSinceStartup - requestStartTime;

                        // Synced before the scene load, because TimeManager persists across scene
                        // loads and the new scene can read the countdown from it.
                        TimeManager.Instance.SyncClock(jsonResponse["currentServerTimeStamp"].AsLong, jsonResponse["nextDrawTimeStamp"].AsLong, networkDelay);

                        SceneManager.LoadScene("Duskadam");

                        break;

                    // Same field mapping as G-9, ending in the TitliSorat scene.
                    case "G-10":
                        gameData.playerCredit = jsonResponse["balance"].AsFloat;
                        gameData.totalBet = jsonResponse["total_play"];
                        gameData.bonus = jsonResponse["last_bonus"];

                        // Same flag rule: a total_play of 50 sets betAccepted and betSend to true,
                        // and 0 sets both to false.
                        if (gameData.totalBet > 0)
                        {
                            gameData.betAccepted = true;
                            gameData.betSend = true;
                        }
                        else
                        {
                            gameData.betAccepted = false;
                            gameData.betSend = false;
                        }

                        gameData.gameCount = jsonResponse["play_count"];
                        gameData.previousBetAmount = gameData.totalBet;
                        gameData.winAmount = jsonResponse["win_amount"].AsFloat;

                        gameData.winNumber = jsonResponse["last_win_number"];

                        // historyArray and bonusArray are fields shared by every case; after a
                        // load they hold the last arrays parsed.
                        historyArray = jsonResponse["history_number"].AsArray;
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        bonusArray = jsonResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }

                        betArray = jsonResponse["coupon_details"].AsArray;
                        gameData.betArray = new int[betArray.Count];
                        for (int i = 0; i < betArray.Count; i++)
                        {
                            gameData.betArray[i] = betArray[i].AsInt;
                        }

                        gameData.totalGameTime = jsonResponse["game_total_counter"].AsInt;
                        gameData.gameCounter = jsonResponse["game_counter"].AsInt;

                        // Measured after the arrays are copied, just as in G-9.
                        networkDelay = Time.realtimeSinceStartup - requestStartTime;

                        TimeManager.Instance.SyncClock(jsonResponse["currentServerTimeStamp"].AsLong, jsonResponse["nextDrawTimeStamp"].AsLong, networkDelay);

                        SceneManager.LoadScene("TitliSorat");

                        break;

                    // Same mapping as G-9, loading YellowFuntarget.
                    case "G-18":
                        gameData.playerCredit = jsonResponse["balance"].AsFloat;
                        gameData.totalBet = jsonResponse["total_play"];
                        gameData.bonus = jsonResponse["last_bonus"];

                        if (gameData.totalBet > 0)
                        {
                            gameData.betAccepted = true;
                            gameData.betSend = true;
                        }
                        else
                        {
                            gameData.betAccepted = false;
                            gameData.betSend = false;
                        }

                        gameData.gameCount = jsonResponse["play_count"];
                        gameData.previousBetAmount = gameData.totalBet;
                        gameData.winAmount = jsonResponse["win_amount"].AsFloat;

                        gameData.winNumber = jsonResponse["last_win_number"];

                        historyArray = jsonResponse["history_number"].AsArray;
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        // Each element goes through AsInt before it is stored in
                        // gameData.historyBonus.
                        bonusArray = jsonResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }

                        betArray = jsonResponse["coupon_details"].AsArray;
                        gameData.betArray = new int[betArray.Count];
                        for (int i = 0; i < betArray.Count; i++)
                        {
                            gameData.betArray[i] = betArray[i].AsInt;
                        }

                        gameData.totalGameTime = jsonResponse["game_total_counter"].AsInt;
                        gameData.gameCounter = jsonResponse["game_counter"].AsInt;

                        // The delay passed to SyncClock covers the request plus all parsing done
                        // up to here.
                        networkDelay = Time.realtimeSinceStartup - requestStartTime;

                        TimeManager.Instance.SyncClock(jsonResponse["currentServerTimeStamp"].AsLong, jsonResponse["nextDrawTimeStamp"].AsLong, networkDelay);

                        SceneManager.LoadScene("YellowFuntarget");
                        break;

                    // Same mapping as G-9, loading AmericanFunRlt.
                    case "G-19":
                        gameData.playerCredit = jsonResponse["balance"].AsFloat;
                        gameData.totalBet = jsonResponse["total_play"];
                        gameData.bonus = jsonResponse["last_bonus"];

                        if (gameData.totalBet > 0)
                        {
                            gameData.betAccepted = true;
                            gameData.betSend = true;
                        }
                        else
                        {
                            gameData.betAccepted = false;
                            gameData.betSend = false;
                        }

                        gameData.gameCount = jsonResponse["play_count"];
                        gameData.previousBetAmount = gameData.totalBet;
                        gameData.winAmount = jsonResponse["win_amount"].AsFloat;

                        gameData.winNumber = jsonResponse["last_win_number"];

                        historyArray = jsonResponse["history_number"].AsArray;
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        bonusArray = jsonResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }

                        // coupon_details is copied element by element, so a list such as [10, 0,
                        // 5] becomes an int array of length 3 in gameData.betArray.
                        betArray = jsonResponse["coupon_details"].AsArray;
                        gameData.betArray = new int[betArray.Count];
                        for (int i = 0; i < betArray.Count; i++)
                        {
                            gameData.betArray[i] = betArray[i].AsInt;
                        }

                        gameData.totalGameTime = jsonResponse["game_total_counter"].AsInt;
                        gameData.gameCounter = jsonResponse["game_counter"].AsInt;

                        networkDelay = Time.realtimeSinceStartup - requestStartTime;

                        TimeManager.Instance.SyncClock(jsonResponse["currentServerTimeStamp"].AsLong, jsonResponse["nextDrawTimeStamp"].AsLong, networkDelay);

                        SceneManager.LoadScene("AmericanFunRlt");
                        break;

                    // Same mapping as G-9, loading FunRouletteEuropean.
                    case "G-20":
                        gameData.playerCredit = jsonResponse["balance"].AsFloat;
                        gameData.totalBet = jsonResponse["total_play"];
                        gameData.bonus = jsonResponse["last_bonus"];

                        if (gameData.totalBet > 0)
                        {
                            gameData.betAccepted = true;
                            gameData.betSend = true;
                        }
                        else
                        {
                            gameData.betAccepted = false;
                            gameData.betSend = false;
                        }

                        gameData.gameCount = jsonResponse["play_count"];
                        gameData.previousBetAmount = gameData.totalBet;
                        gameData.winAmount = jsonResponse["win_amount"].AsFloat;

                        gameData.winNumber = jsonResponse["last_win_number"];

                        historyArray = jsonResponse["history_number"].AsArray;
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        bonusArray = jsonResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }

                        betArray = jsonResponse["coupon_details"].AsArray;
                        gameData.betArray = new int[betArray.Count];
                        for (int i = 0; i < betArray.Count; i++)
                        {
                            gameData.betArray[i] = betArray[i].AsInt;
                        }

                        gameData.totalGameTime = jsonResponse["game_total_counter"].AsInt;
                        gameData.gameCounter = jsonResponse["game_counter"].AsInt;

                        networkDelay = Time.realtimeSinceStartup - requestStartTime;

                        // Both timestamps are read as longs and handed to TimeManager together
                        // with the measured delay.
                        TimeManager.Instance.SyncClock(jsonResponse["currentServerTimeStamp"].AsLong, jsonResponse["nextDrawTimeStamp"].AsLong, networkDelay);

                        SceneManager.LoadScene("FunRouletteEuropean");
                        break;

                    // Same mapping as G-9, loading GreenFuntarget.
                    case "G-21":
                        gameData.playerCredit = jsonResponse["balance"].AsFloat;
                        gameData.totalBet = jsonResponse["total_play"];
                        gameData.bonus = jsonResponse["last_bonus"];

                        if (gameData.totalBet > 0)
                        {
                            gameData.betAccepted = true;
                            gameData.betSend = true;
                        }
                        else
                        {
                            gameData.betAccepted = false;
                            gameData.betSend = false;
                        }

                        gameData.gameCount = jsonResponse["play_count"];
                        gameData.previousBetAmount = gameData.totalBet;
                        gameData.winAmount = jsonResponse["win_amount"].AsFloat;

                        gameData.winNumber = jsonResponse["last_win_number"];

                        historyArray = jsonResponse["history_number"].AsArray;
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        bonusArray = jsonResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }

                        betArray = jsonResponse["coupon_details"].AsArray;
                        gameData.betArray = new int[betArray.Count];
                        for (int i = 0; i < betArray.Count; i++)
                        {
                            gameData.betArray[i] = betArray[i].AsInt;
                        }

                        gameData.totalGameTime = jsonResponse["game_total_counter"].AsInt;
                        gameData.gameCounter = jsonResponse["game_counter"].AsInt;

                        networkDelay = Time.realtimeSinceStartup - requestStartTime;

                        TimeManager.Instance.SyncClock(jsonResponse["currentServerTimeStamp"].AsLong, jsonResponse["nextDrawTimeStamp"].AsLong, networkDelay);

                        SceneManager.LoadScene("GreenFuntarget");
                        break;

                    // Same scalar and history fields as the other cases, but coupon_details is an
                    // object holding single, double and triple lists, and gameData.betArray is not
                    // set here.
                    case "G-22":
                        gameData.playerCredit = jsonResponse["balance"].AsFloat;
                        gameData.totalBet = jsonResponse["total_play"];
                        gameData.bonus = jsonResponse["last_bonus"];

                        if (gameData.totalBet > 0)
                        {
                            gameData.betAccepted = true;
                            gameData.betSend = true;
                        }
                        else
                        {
                            gameData.betAccepted = false;
                            gameData.betSend = false;
                        }

                        gameData.gameCount = jsonResponse["play_count"];
                        gameData.previousBetAmount = gameData.totalBet;
                        gameData.winAmount = jsonResponse["win_amount"].AsFloat;

                        gameData.winNumber = jsonResponse["last_win_number"];

                        historyArray = jsonResponse["history_number"].AsArray;
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        bonusArray = jsonResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }

                        // Each of the three lists is copied into its own gameData array, sized to
                        // that list's count.
                        singleBetArray = jsonResponse["coupon_details"]["single"].AsArray;
                        gameData.singleBetArray = new int[singleBetArray.Count];
                        for (int i = 0; i < singleBetArray.Count; i++)
                        {
                            gameData.singleBetArray[i] = singleBetArray[i].AsInt;
                        }

                        doubleBetArray = jsonResponse["coupon_details"]["double"].AsArray;
                        gameData.doubleBetArray = new int[doubleBetArray.Count];
                        for (int i = 0; i < doubleBetArray.Count; i++)
                        {
                            gameData.doubleBetArray[i] = doubleBetArray[i].AsInt;
                        }

                        // The triple list is read from the same coupon_details object as single
                        // and double.
                        tripleBetArray = jsonResponse["coupon_details"]["triple"].AsArray;
                        gameData.tripleBetArray = new int[tripleBetArray.Count];
                        for (int i = 0; i < tripleBetArray.Count; i++)
                        {
                            gameData.tripleBetArray[i] = tripleBetArray[i].AsInt;
                        }

                        gameData.totalGameTime = jsonResponse["game_total_counter"].AsInt;
                        gameData.gameCounter = jsonResponse["game_counter"].AsInt;

                        networkDelay = Time.realtimeSinceStartup - requestStartTime;

                        TimeManager.Instance.SyncClock(jsonResponse["currentServerTimeStamp"].AsLong, jsonResponse["nextDrawTimeStamp"].AsLong, networkDelay);

                        // Loaded only after the clock sync, as in the other cases.
                        SceneManager.LoadScene("TripleFun");
                        break;
                }
            }
            else {
                // Shows the server's message and re-enables the lobby buttons so another game can
                // be picked.
                responseTxt.text = jsonResponse["message"];
                lobbyClass.EnableGameButtonsEvents();
                // An "expired" message is cleared from the screen and sends the player to Login
                // instead.
                if (jsonResponse["message"] == "expired") {
                    responseTxt.text = "";
                    SceneManager.LoadScene("Login");
                }
            }
        }
        catch (System.Exception ex) {
            // Any exception thrown while reading the response lands here; fields already written
            // to gameData before the exception keep their new values.
            Debug.Log(ex);
            responseTxt.text = "";
            SceneManager.LoadScene("Login");
        }
    }

    void OnTakeGameLoadError(string error) {
        // Called only after all three attempts have failed.
        Debug.Log("big error....." + error);
        responseTxt.text = "Something went wrong. Try Again";
        // Re-enabled so the player can try again from the lobby.
        lobbyClass.EnableGameButtonsEvents();
    }

}
