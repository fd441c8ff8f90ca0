/*
 * Runs the login screen. On start it turns the seasonal decorations on or off from gameData flags.
 * It fills in remembered credentials from PlayerPrefs and loads, or creates, a device token kept
 * in PlayerPrefs. A login click posts the credentials, the token and the game type to
 * gameData.loginURL, trying up to five times. A reply marked success saves or clears the
 * remembered credentials, then either stores the balance and entry key and loads the Lobby scene,
 * or opens a download window when the version does not match. DownloadNewBuild opens the build
 * address and quits two seconds later.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class login : MonoBehaviour
{
    [Header("UI")]
    public TMP_InputField playerNameInput;
    public TMP_InputField passwordInput;
    public TMP_Text msgText;
    public Toggle rememberToggleBtn;
    public Button loginBtn;
    public GameObject downloadWindow;
    public Button downloadBtn;
    public GameObject loadingAnim;

    [Header("Settings")]
    public string loginUrl;
    public string gameVersion = "1.0";
    private string systemToken;

    public GameObject xmasCap;
    public GameObject snowEffect;

    void Start()
    {
        handleSpecialEffects();
        LoadPlayerData();
        LoadRoomData();
        loginBtn.enabled = true;
        loadingAnim.SetActive(false);
    }

    void handleSpecialEffects()
    {
        if (gameData.xmasLoginGirlCap == 0)
        {
            xmasCap.SetActive(false);
        }
        else
        {
            xmasCap.SetActive(true);
        }
        if (gameData.xmasLoginSnow == 0)
        {
            snowEffect.SetActive(false);
        }
        else
        {
            snowEffect.SetActive(true);
        }
    }

    public void clearMsgTxt()
    {
        msgText.text = "";
    }

    void LoadPlayerData()
    {
        // Credentials are filled in only when the "played" flag was saved as the exact string
        // "true".
        bool remembered = PlayerPrefs.GetString("played", "false") == "true";
        if (remembered)
        {
            playerNameInput.text = PlayerPrefs.GetString("player", "");
            passwordInput.text = PlayerPrefs.GetString("password", "");
            rememberToggleBtn.isOn = true;
        }
        else
        {
            rememberToggleBtn.isOn = false;
        }
    }

    void SavePlayerData(string userName, string password)
    {
        PlayerPrefs.SetString("player", userName);
        PlayerPrefs.SetString("password", password);
        PlayerPrefs.SetString("played", "true");
        PlayerPrefs.Save();
    }

    void ClearPlayerData()
    {
        PlayerPrefs.SetString("played", "false");
        PlayerPrefs.SetString("player", "");
        PlayerPrefs.SetString("password", "");
        PlayerPrefs.Save();
    }

    void LoadRoomData()
    {
        bool visited = PlayerPrefs.GetString("visited", "false") == "true";
        if (visited)
        {
            systemToken = PlayerPrefs.GetString("system_token", "");
            // A device that has been seen before but has an empty token gets a new one, so
            // systemToken is never left empty after Start.
            if (string.IsNullOrEmpty(systemToken))
            {
                GenerateSystemToken();
            }
        }
        else
        {
            GenerateSystemToken();
        }
    }

    void GenerateSystemToken()
    {
        string[] AskLetter = { "a", "q", "w", "e", "r", "t", "y", "u", "i", "o", "p", "s", "d", "f", "g", "h", "j", "k", "l", "z", "x", "c", "v", "b", "n", "m", "q", "d", "g", "t", "y", "u" };
        long currentMilliseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // The token is built as a random letter, then the current Unix time in milliseconds, then
        // another letter, then a number from 0 to 999. Random.Range with int bounds leaves out the
        // upper bound, so only the first 26 entries of the array can be picked.
        systemToken = AskLetter[UnityEngine.Random.Range(0, 26)] + currentMilliseconds.ToString() + AskLetter[UnityEngine.Random.Range(0, 26)] + UnityEngine.Random.Range(0, 1000);
        PlayerPrefs.SetString("visited", "true");
        PlayerPrefs.SetString("system_token", systemToken);
        PlayerPrefs.Save();
    }


    public void OnLoginClick()
    {
        // The button stays disabled while the request runs, so repeated clicks cannot start more
        // coroutines. The failure and rejection paths turn it back on.
        loginBtn.enabled = false;
        StartCoroutine(RoomEnter());
    }

    IEnumerator RoomEnter()
    {
        msgText.text = "";
        loadingAnim.SetActive(true);

        int retries = 5;

        while (retries > 0)
        {

            WWWForm form = new WWWForm();

            form.AddField("player", playerNameInput.text);
            form.AddField("password", passwordInput.text);
            form.AddField("system_token", systemToken);
            form.AddField("game_type", gameData.gameType);
            form.AddField("action", "userping");
            // playerName is stored before the request, so it is set even when the login fails.
            gameData.playerName = playerNameInput.text;

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.loginURL, form))
            {
                request.timeout = gameData.requestTimeOut;

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    // Any reply that arrives counts as transport success, even a rejection. Only
                    // network or HTTP errors use up a retry.
                    onLoginSuccess(request.downloadHandler.text);
                    break;
                }
                else
                {
                    retries--;

                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);

                    // Five failed tries with a one-second wait between them end in onLoginFailed,
                    // which re-enables the button and shows a generic error.
                    if (retries > 0)
                        yield return new WaitForSeconds(1);
                    else
                        onLoginFailed(request.error);
                }
            }
        }
    }


    void onLoginSuccess(string json)
    {
        Debug.Log("Response received.");
        loadingAnim.SetActive(false);
        try
        {
            JSONNode jsonData = JSON.Parse(json);
            int gameType = jsonData["game_type"].AsInt;
            string name = jsonData["username"];
            string token = jsonData["token"];
            // Parsing or reading a field that throws lands in the catch block, which re-enables
            // the button and reports an invalid server response.
            if (jsonData["success"].AsBool)
            {

                if (rememberToggleBtn.isOn)
                {
                    SavePlayerData(playerNameInput.text, passwordInput.text);
                }
                else
                {
                    ClearPlayerData();
                }

                // The version check comes after the credentials are saved, so they are kept even
                // when the player is sent to download a new build.
                if (gameData.gameVersion == gameVersion)
                {
                    gameData.playerCredit = jsonData["data"]["balance"].AsFloat;
                    gameData.gameKey = jsonData["data"]["entry_key"];
                    StartCoroutine(PlayerAliveSignal());
                    Debug.Log("Login Success Balance: " + gameData.playerCredit);
                    AudioManager.Instance.Play_WelcomeSound();
                    SceneManager.LoadScene("Lobby");
                }
                else
                {
                    Debug.Log("New Version Available");
                    downloadWindow.SetActive(true);
                }
            }
            else
            {
                loginBtn.enabled = true;
                // Only this message keeps the remembered credentials. "Already Logged In" leaves
                // them as they are, and any other rejection clears them.
                if (jsonData["message"] == "Please Contact Office!")
                {
                    msgText.text = jsonData["message"];
                    if (rememberToggleBtn.isOn)
                    {
                        SavePlayerData(playerNameInput.text, passwordInput.text);
                    }
                    else
                    {
                        ClearPlayerData();
                    }
                }
                else if (jsonData["message"] == "Already Logged In")
                {
                    msgText.text = jsonData["message"];
                }
                else
                {
                    msgText.text = jsonData["message"];
                    ClearPlayerData();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
            loginBtn.enabled = true;
            msgText.text = "Invalid server response.";
        }
    }

    void onLoginFailed(string error)
    {
        loginBtn.enabled = true;
        loadingAnim.SetActive(false);

        msgText.text = "Something Went Wrong.Please Try Again Later!";
    }


    IEnumerator PlayerAliveSignal()
    {
        yield return null;
    }
    public void DownloadNewBuild()
    {
        // The button is disabled so the address opens only once before the application quits two
        // seconds later.
        downloadBtn.enabled = false;
        Application.OpenURL(gameData.buildPathURL);
        StartCoroutine(CloseApplicationAfterDelay());
    }

    IEnumerator CloseApplicationAfterDelay()
    {
        yield return new WaitForSeconds(2f);
        CloseApplication();
    }

    void CloseApplication()
    {
        Application.Quit();
    }
}
