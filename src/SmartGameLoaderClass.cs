/*
 * Asks the game server to load the chosen game. On success it stores the balance, the play count
 * and, for some games, the result history in gameData, then opens that game's scene. LoadSmartGame
 * is a coroutine that posts the game code with a bearer token and makes up to three attempts. A
 * successful reply goes to OnSmartGameLoadComplete and a final failure to OnSmartGameLoadError.
 * Rejections and request errors show a message and call lobbyClass.EnableGameButtonsEvents, while
 * an "expired" message or any exception during handling sends the player to the Login scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


public class SmartGameLoaderClass : MonoBehaviour
{
    public TMP_Text responseTxt;
    public lobby lobbyClass;

    /// <summary>
    /// Hold the parsed JSON arrays only while they are copied; the int arrays written to gameData
    /// hold the result.
    /// </summary>
    private SimpleJSON.JSONArray historyArray;
    private SimpleJSON.JSONArray bonusArray;

    /// <summary>
    /// Must be run with StartCoroutine. It makes three attempts in total with a one-second pause
    /// between them; for example, two failures then a success add about 2 s before loading.
    /// </summary>
    public IEnumerator LoadSmartGame()
    {
        int retries = 3;
        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "gameload");

            // The using block disposes each request at the end of its attempt, including after the
            // break.
            using (UnityWebRequest request = UnityWebRequest.Post(gameData.smartGameStartURL, form))
            {
                request.timeout = gameData.requestTimeOut;
                // The header name comes from gameData.roomAuth, and its value is "Bearer "
                // followed by gameData.gameKey.
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                yield return request.SendWebRequest();

                // Any non-success result counts as a failed attempt, including connection errors,
                // HTTP error codes and timeouts after requestTimeOut seconds.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    OnSmartGameLoadComplete(request.downloadHandler.text);
                    break;
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);
                    // After the third failure there is no wait; the error handler runs and the
                    // loop ends because retries is 0.
                    if (retries > 0)
                        yield return new WaitForSeconds(1f); // wait 1 sec before retry
                    else
                        OnSmartGameLoadError(request.error);
                }
            }
        }
    }

    private void OnSmartGameLoadComplete(string json)
    {
        Debug.Log("smart game response.." + json);

        // Any exception thrown while reading the response or loading a scene ends in the catch
        // below.
        try
        {
            // Clears an earlier error message before the new outcome is shown.
            responseTxt.text = "";
            var smartGameResponse = SimpleJSON.JSON.Parse(json);
            if (smartGameResponse["success"].AsBool)
            {
                var game_code = smartGameResponse["game_code"].Value;
                
                // The game_code in the response, not the one sent, decides the scene. An unknown
                // code falls to default and nothing further happens.
                switch (game_code)
                {
                    case "G-13":
                        gameData.playerCredit = smartGameResponse["balance"].AsFloat;
                        gameData.gameCount = smartGameResponse["play_count"];
                        historyArray = smartGameResponse["history_number"].AsArray;
                        // History arrays are rebuilt at the response's length, so an empty
                        // history_number yields an empty array instead of keeping the old one.
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        bonusArray = smartGameResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }
                        // The scene switch comes after gameData is filled, so the values are in
                        // place before it.
                        SceneManager.LoadScene("Spin2WinPro");
                        break;
                    case "G-14":
                        gameData.playerCredit = smartGameResponse["balance"].AsFloat;
                        gameData.gameCount = smartGameResponse["play_count"];
                        SceneManager.LoadScene("AndarBahar");
                        break;
                    case "G-15":
                        gameData.playerCredit = smartGameResponse["balance"].AsFloat;
                        gameData.gameCount = smartGameResponse["play_count"];
                        SceneManager.LoadScene("GreenRoulette");
                        break;
                    case "G-16":
                        gameData.playerCredit = smartGameResponse["balance"].AsFloat;
                        gameData.gameCount = smartGameResponse["play_count"];
                        SceneManager.LoadScene("BlueRoulette");
                        break;
                    case "G-23":
                        gameData.playerCredit = smartGameResponse["balance"].AsFloat;
                        gameData.gameCount = smartGameResponse["play_count"];
                        SceneManager.LoadScene("DoubleChance");
                        break;
                    case "G-24":
                        gameData.playerCredit = smartGameResponse["balance"].AsFloat;
                        gameData.gameCount = smartGameResponse["play_count"];

                        // G-24 serves several games, and gameData.gameName picks the scene. A name
                        // matching none of the four loads no scene.
                        if (gameData.gameName == "Spin2WinTimer")
                        {
                            SceneManager.LoadScene("Spin2WinTimer");
                        }
                        else if (gameData.gameName == "KheloRashiTimer")
                        {
                            SceneManager.LoadScene("KheloRashiTimer");
                        }
                        else if (gameData.gameName == "JeetoRashiTimer")
                        {
                            SceneManager.LoadScene("JeetoRashiTimer");
                        }
                        else if (gameData.gameName == "LuckyCard1")
                        {
                            SceneManager.LoadScene("LuckyCard1");
                        }
                        break;
                    case "G-25":
                        gameData.playerCredit = smartGameResponse["balance"].AsFloat;
                        gameData.gameCount = smartGameResponse["play_count"];
                        // Same history copying as for G-13.
                        historyArray = smartGameResponse["history_number"].AsArray;
                        gameData.historyWinNo = new int[historyArray.Count];
                        for (int i = 0; i < historyArray.Count; i++)
                        {
                            gameData.historyWinNo[i] = historyArray[i].AsInt;
                        }

                        bonusArray = smartGameResponse["history_bonus"].AsArray;
                        gameData.historyBonus = new int[bonusArray.Count];
                        for (int i = 0; i < bonusArray.Count; i++)
                        {
                            gameData.historyBonus[i] = bonusArray[i].AsInt;
                        }

                        SceneManager.LoadScene("BrownRoulette");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // On a server rejection, the message is shown and the game buttons are re-enabled
                // so the player can choose again.
                responseTxt.text = smartGameResponse["message"];
                lobbyClass.EnableGameButtonsEvents();
                // An "expired" message clears the text just set and returns to Login.
                if (smartGameResponse["message"] == "expired")
                {
                    responseTxt.text = "";
                    SceneManager.LoadScene("Login");
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            responseTxt.text = "";
            SceneManager.LoadScene("Login");
        }
    }

    /// <summary>
    /// Reached only after all three attempts fail; request.error is logged, not shown to the
    /// player.
    /// </summary>
    private void OnSmartGameLoadError(string error)
    {
        Debug.Log("big error....." + error);
        responseTxt.text = "Something went wrong. Try Again";
        lobbyClass.EnableGameButtonsEvents();
    }
}
