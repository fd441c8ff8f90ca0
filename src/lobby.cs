/*
 * Runs the lobby scene: it clears per-game session values held in the static gameData, shows the
 * player, and fetches fresh player details from the server with retries. Start wires one click
 * listener per button and hides all the buttons. The fetch coroutine shows a loading window; on a
 * successful response OnPlayerDataLoadComplete stores the balance and ids, then reveals and
 * unlocks the matching buttons. A click locks every button, records a game name and code in
 * gameData and starts the matching loader coroutine. Failed fetches, an expired session and
 * unexpected responses send the player to the Login scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using TMPro;
using SimpleJSON;
using UnityEngine.Networking;


public class lobby : MonoBehaviour
{
    #region Inspector Variables
    public TMP_Text playerNameTxt, playerBalanceTxt;
    //Buttons to select the different games
    public List<Button> totalGameButtonsArray = new List<Button>();  
    /// <summary>
    /// Game codes matched against each button's lobbyGameButton.gameCode; filled only after a
    /// successful fetch.
    /// </summary>
    private string[] availableGameList;

    public GameObject loadingWindow;
	public GameObject loadingAnim;
    public TMP_Text loaderMsgTxt;
    //Text component to display the response messages.
    public TMP_Text responseMsgTxt;
    public GameObject bulletinboardPanel;
    public bulletinBoard adminMessageBoard;
    public GameObject lobbyContent;
    public TakeGameLoaderClass takegameloader;
    public SmartGameLoaderClass smartgameloader;


    /// <summary>
    /// Indexed 0 to 6 by weekday, Monday first, in showGirlsOfTheDay, and by gameData.lobbyModelId
    /// otherwise, so the weekday mode needs at least seven entries.
    /// </summary>
    public GameObject[] Girls;

	public GameObject goldFlow;
	public GameObject ModelContainer;
   
    #endregion
    /// <summary>
    /// Order matters: session fields are cleared before any game can be chosen, listeners are added
    /// before the buttons are hidden, and the fetch goes last. Its coroutine runs synchronously up
    /// to its first yield, so showLoadingWindow reopens the window hidden just above within the
    /// same frame.
    /// </summary>
    void Start()
    {
        //Reset the Session Value
        gameData.totalBet = 0;
        gameData.winAmount = 0;
        gameData.bonus = 1;
        gameData.previousBetAmount = 0;
        gameData.betSend = false;
        gameData.betAccepted = false;
        gameData.winReceived = false;
        gameData.wheelRotationWait = false;
        gameData.historyBonus = new int[] { };
        gameData.historyWinNo = new int[] { };
        gameData.historySide = new int[] { };
        gameData.betArray = new int[] { };
        gameData.singleBetArray = new int[] { };
        gameData.doubleBetArray = new int[] { };
        gameData.tripleBetArray = new int[] { };

        // Cleared in place, so these lists must already exist on gameData when the lobby starts.
        gameData.gameSummaryId.Clear();
        gameData.gameSummaryBet.Clear();
        gameData.gameSummaryWon.Clear();
        gameData.gameSummaryWinNo.Clear();
        gameData.gameSummaryBonus.Clear();

        //showing the player details
        playerNameTxt.text = gameData.playerName;
        // Shows the cached credit until the fetch replaces it with the server balance.
        playerBalanceTxt.text = gameData.playerCredit.ToString();

        //disabling the response msg
        responseMsgTxt.text = "";
        responseMsgTxt.gameObject.SetActive(false);

        handleSpecialEffects();
        AddGameButtonsEvents();
        hideAllGameButtons();
        loadingWindow.SetActive(false);
        
        StartCoroutine(FetchPlayerDatas()); //Fetch the user details from the server.

    }

    // Special Effects Configuration
	private void handleSpecialEffects()
	{

		//--- Gold Flow visibility control ---
		if (gameData.lobbyGoldFlow == 0)
			goldFlow.SetActive(false);
		else
			goldFlow.SetActive(true);

		//--- Model Container visibility control ---
		if (gameData.lobbyModelShow == 0)
		{
			ModelContainer.SetActive(false);
		}
		else
		{
			ModelContainer.SetActive(true);

			//--- Static or Dynamic Model Show ---
			if (gameData.lobbyModelStatic == 0)
			{
				//Show the girl according to the day of the week
				showGirlsOfTheDay();
			}
			else
			{
				// Static mode shows the single model picked by lobbyModelId. Neither mode
				// deactivates the other Girls entries, so their scene state is kept.
				Girls[gameData.lobbyModelId].SetActive(true);
			}
		}
	}

    /// <summary>
    /// Uses the device's local clock, so the model changes at local midnight; every DayOfWeek value
    /// has its own index.
    /// </summary>
    void showGirlsOfTheDay()
	{
        
		// Get the current date and time
		DateTime now = DateTime.Now;

		// Determine the day of the week
		DayOfWeek day = now.DayOfWeek;
	
	
		// Output the corresponding subscriptions based on the day of the week
		switch (day)
		{
			case DayOfWeek.Monday:
				Debug.Log("Monday");
                Girls[0].SetActive(true);
				break;

			case DayOfWeek.Tuesday:
				Debug.Log("Tuesday");
                Girls[1].SetActive(true);
				break;

			case DayOfWeek.Wednesday:
				Debug.Log("Wednesday");
                Girls[2].SetActive(true);
				break;

			case DayOfWeek.Thursday:
				Debug.Log("Thursday");
                Girls[3].SetActive(true);
				break;

			case DayOfWeek.Friday:
				Debug.Log("Friday");
                Girls[4].SetActive(true);
				break;

			case DayOfWeek.Saturday:
				Debug.Log("Saturday");
                Girls[5].SetActive(true);
				break;

			case DayOfWeek.Sunday:
				Debug.Log("Sunday");
                Girls[6].SetActive(true);
				break;

			default:
				break;
		}
	}


    //Show Loading Window
    void showLoadingWindow(string msg)
    {
        // Also clears and hides the response text, so a message from an earlier step does not show
        // behind the loader; hideLoadingWindow leaves that text alone.
        loadingWindow.SetActive(true);
		loadingAnim.SetActive(true);
        loaderMsgTxt.text = msg;
        responseMsgTxt.text = "";
        responseMsgTxt.gameObject.SetActive(false);
    }

    void hideLoadingWindow()
    {
        loadingWindow.SetActive(false);
		loadingAnim.SetActive(false);
        loaderMsgTxt.text = "";
    }
    //Data and Value Updating methods
    IEnumerator FetchPlayerDatas()
    {
        showLoadingWindow("Loading Lobby...");
         // Number of retries
        int retries = 5;
        // Up to five POST attempts with an empty form, one second apart. Example: four failures
        // then a success give four rounds of warnings and about 4 s of waiting before
        // OnPlayerDataLoadComplete runs. The fifth failure skips the wait and calls
        // OnPlayerDataLoadError, and the loop ends because retries reaches zero.
        while( retries > 0)
        {
             WWWForm form = new WWWForm();
            // The using block disposes each request before the next attempt or the break.
            using(UnityWebRequest request = UnityWebRequest.Post(gameData.playerDetailsURL, form))
            {
             // Set the timeout
             request.timeout = gameData.requestTimeOut;
             // Set Authentication Header 
             request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

             // Result is not Success for connection, protocol and data-processing failures, so an
             // HTTP error status also uses up a retry.
             yield return request.SendWebRequest();
             if (request.result == UnityWebRequest.Result.Success)
            {
                OnPlayerDataLoadComplete(request.downloadHandler.text);
                break;
			} else{
                // Handle the error
                --retries;
                Debug.LogWarning(string.Format("Request failed. Retries left: {0}", retries));
                Debug.LogWarning("Error: " + request.error);
                Debug.LogWarning("Response: " + request.downloadHandler.text);  // Print the response text

                // Optional: Wait before retrying
                if (retries > 0)
                {
                    yield return new WaitForSeconds(1f); // Wait a bit before retrying
                }else{
                     // Handle the final failure case, if needed
                     OnPlayerDataLoadError(request.error);
                }
                // Runs after every failed attempt, including the last.
                Debug.Log(request.downloadHandler.text);
            }
			}
        }
    }
    /// <summary>
    /// Reached only after all five attempts fail; it sends the player to Login.
    /// </summary>
    void OnPlayerDataLoadError(string error)
    {
        Debug.Log("Fetch player data error: " + error);
        hideLoadingWindow();
        responseMsgTxt.gameObject.SetActive(true);
        responseMsgTxt.text = "Something went wrong. Please try again.";

        SceneManager.LoadScene("Login");
        
    }
    void OnPlayerDataLoadComplete(string json)
    {
        // The loader is hidden before parsing, so every outcome below, including a parse
        // exception, leaves it closed.
        hideLoadingWindow();
        try
        {
            
            JSONNode playerData = JSON.Parse(json);

            if (playerData["success"].AsBool) //success response
            {
                gameData.playerCredit = playerData["balance"].AsFloat;
                playerBalanceTxt.text = gameData.playerCredit.ToString();

                gameData.playerId = playerData["player_id"];
                gameData.gameAgent = playerData["parent"];
                gameData.gameStockey = playerData["s_parent"];
                gameData.gameSuperStockey = playerData["ss_parent"];

                Debug.Log("player: " + gameData.playerId + "  Agent: "+gameData.gameAgent + "  Stockey: "+gameData.gameStockey);

                // Set the message
                gameData.adminMessage = "Welcome to Velbedex games. This is strictly for amusement only!";

                if (!string.IsNullOrEmpty(gameData.adminMessage))
                {
                    bulletinboardPanel.SetActive(true);
                    adminMessageBoard.SetText(gameData.adminMessage);
                }
                else
                {
                    bulletinboardPanel.SetActive(false);
                }        

                // A fixed code list; the buttons shown are those whose lobbyGameButton.gameCode
                // equals one of these eleven strings.
                availableGameList = new string[]{"S2WPRO","DCT","FUNY","FUNG","FUNR1","FUNR2","RLTSPIN","RLTB","RLTG","ABT","TPLFN"};

                if (availableGameList.Length == 0)
                {
                    //If any server issue arise while getting the game list
                    responseMsgTxt.gameObject.SetActive(true);
                    responseMsgTxt.text = "No Games Available Now. Please Contact Office!";   
                                     
                }
                else
                {
                    // Reveal first, then unlock, so the buttons become clickable only once the
                    // fetch has succeeded.
                    showAvailableGameButtons();
                    EnableGameButtonsEvents();
                }
            }
            else if (playerData["message"] == "expired")        //Whrn the plater ssid expired
            {
                responseMsgTxt.gameObject.SetActive(true);
                responseMsgTxt.text = "Expired..";
                SceneManager.LoadScene("Login");

            }
            else if (playerData["message"] == "maintanance")        //When the game is in maintance
            {
                // Maintenance is the one non-success reply that keeps the player in the lobby; the
                // game buttons stay hidden.
                responseMsgTxt.gameObject.SetActive(true);
                responseMsgTxt.text = "Server is under maintanance!. Please try again later";
            }
            else
            {
                responseMsgTxt.gameObject.SetActive(true);
                responseMsgTxt.text = "Something went wrong!. Please try again later.";
                SceneManager.LoadScene("Login");
            }
        }
        catch (System.Exception e)
        {
            // Any exception in parsing or in the success branch ends here and returns to Login.
            // That includes a button without a lobbyGameButton component.
            Debug.Log(e);
            responseMsgTxt.text = "Something went wrong. Please Contact Office!";
            responseMsgTxt.gameObject.SetActive(true);
            SceneManager.LoadScene("Login");
        }
    }

    //making all game buttons deactivated
    void hideAllGameButtons()
    {
        // lobbyContent stays hidden until showAvailableGameButtons turns it back on after a
        // successful fetch.
        lobbyContent.SetActive(false);
        foreach (Button btn in totalGameButtonsArray)
        {
            btn.gameObject.SetActive(false);
        }
    }

    //show available game buttons
    void showAvailableGameButtons()
    {
        // The outer loop runs over codes and the inner loop over buttons. The break activates only
        // the first button carrying a given code, and a code with no button is skipped. Each
        // button needs a lobbyGameButton component.
        for (int gl = 0; gl < availableGameList.Length; gl++)
        {
            for (int tgb = 0; tgb < totalGameButtonsArray.Count; tgb++)
            {
                if (totalGameButtonsArray[tgb].GetComponent<lobbyGameButton>().gameCode == availableGameList[gl])
                {
                    totalGameButtonsArray[tgb].gameObject.SetActive(true);
                    break;
                }

            }
        }

        lobbyContent.SetActive(true);
    }

    //Events for the ganing buttons
    void AddGameButtonsEvents()
    {
        //adding events to game buttons
        foreach (Button gameBtn in totalGameButtonsArray)
        {
            // foreach gives each iteration its own gameBtn, so each listener passes its own
            // button; Start is the only caller, which keeps it to one listener per button.
            gameBtn.onClick.AddListener(() => {
                OnGameButtonClicked(gameBtn);
            });
        }
    }
    //enable buttons for game selection
    public void EnableGameButtonsEvents()
    {
        foreach (Button gameBtn in totalGameButtonsArray)
        {
            gameBtn.interactable = true;
        }
    }
    //disable buttons for game selection
    public void DisableGameButtonsEvents()
    {
        foreach (Button gameBtn in totalGameButtonsArray)
        {
            gameBtn.interactable = false;
        }
    }

    //Selection of the game
    void OnGameButtonClicked(Button gameBtn)
    {
        AudioManager.Instance.Play_GameSelectionSound();
        // Locks every button before the load starts, so a second click cannot start a second
        // loader.
        DisableGameButtonsEvents(); //To prevent roaming after clicking the button once

        // Chosen by the button GameObject's name, not by its gameCode, so renaming a button in the
        // scene changes which case runs.
        switch (gameBtn.name)
        {
            case "Btn_spin2winPro":
                gameData.gameName = "Spin2WinPro";
            
                Debug.Log("Load Spin2winPro game");
                responseMsgTxt.text = "Loading Spin2winPro";

                // Each case picks one of the two loaders and the G- code it stores in
                // gameData.gameCode; this one uses the smart loader.
                loadSmartGame("G-13");
                break;
                
            case "Btn_tripleFun":
                gameData.gameName = "TripleFun";
            

                Debug.Log("Load Triple Fun game");
                responseMsgTxt.text = "Loading TripleFun";

                loadTakeGame("G-22");

                break;

            case "Btn_funtargetYellow":
               gameData.gameName = "FuntargetYellow";
            

                Debug.Log("Load funtarget Yellow game");
                responseMsgTxt.text = "Loading Funtarget";
                loadTakeGame("G-18");
                break;

            case "Btn_funtargetGreen":
               
                gameData.gameName = "FuntargetGreen";
                
                Debug.Log("Load funtarget Green game");
                responseMsgTxt.text = "Loading Funtarget Green Timer";
                loadTakeGame("G-21");
                break;

            case "Btn_funroulette1":
            
                Debug.Log("Load Funroulette European game");
                gameData.gameName = "FunrouletteEu";

                responseMsgTxt.text = "Loading Funroulette European";
                loadTakeGame("G-20");

                break;

            case "Btn_funroulette2":
                Debug.Log("Load Funroulette American game");
              
                gameData.gameName = "FunrouletteAm";
                
                responseMsgTxt.text = "Loading Funroulette American";
                loadTakeGame("G-19");
                break;

            case "Btn_blueRoulette":
            
                gameData.gameName = "BlueRoulette";
                Debug.Log("Load Blue Roulette game");
                responseMsgTxt.text = "Loading Blue Roulette";
                loadSmartGame("G-16");
                break;

            case "Btn_greenRoulette":
                gameData.gameName = "GreenRoulette";
                Debug.Log("Load Green Roulette game");
                responseMsgTxt.text = "Loading Green Roulette";
                loadSmartGame("G-15");
                break;

            case "Btn_rouletteSpin":
                
                gameData.gameName = "BrownRoulette";
                Debug.Log("Load Roulette Spin game");
                responseMsgTxt.text = "Loading Roulette Spin";
                loadSmartGame("G-25");
                break;

            case "Btn_spin2winTimer":
                
                gameData.gameName = "Spin2WinTimer";
                Debug.Log("Load Spin2WinTimer game");
                responseMsgTxt.text = "Loading Spin2Win Timer";
                loadSmartGame("G-24");
                break;

            case "Btn_doubleChance":
                
                gameData.gameName = "DoubleChanceTimer";
                Debug.Log("Load Double Chance Timer game");
                responseMsgTxt.text = "Loading Double Chance Timer";
                loadSmartGame("G-23");
                break;

            // The card-game names and Btn_triplechance only log; they set no game name or code and
            // start no loader.
            case "Btn_12cards":
                Debug.Log("Load 12 Cards game");
                break;

            case "Btn_16cards":
                Debug.Log("Load 16 Cards game");
                break;

            case "Btn_20cards":
                Debug.Log("Load 20 Cards game");
                break;

            case "Btn_24cards":
                Debug.Log("Load 24 Cards game");
                break;

            case "Btn_52cards":
                Debug.Log("Load 52 Cards game");
                break;

            case "Btn_kheloRashiTimer":
                gameData.gameName = "KheloRashiTimer";
                Debug.Log("Load KheloRashi Timer game");
                responseMsgTxt.text = "Loading KheloRashi Timer";
                // Several timer games share G-24 and differ only in gameData.gameName.
                loadSmartGame("G-24");
                break;

            case "Btn_jeetoRashiTimer":
                gameData.gameName = "JeetoRashiTimer";
                Debug.Log("Load JeetoRashi Timer game");
                responseMsgTxt.text = "Loading JeetoRashi Timer";
                loadSmartGame("G-24");
                break;

            case "Btn_luckyCard1":
                gameData.gameName = "LuckyCard1";
                Debug.Log("Load LuckyCard1 Timer game");
                responseMsgTxt.text = "Loading LuckyCard1 Timer";
                loadSmartGame("G-24");
                break;

            case "Btn_andarBahar":
                gameData.gameName = "AndarBaharTimer"; 
                Debug.Log("Load AndarBahar Timer game");
                responseMsgTxt.text = "Loading AndarBahar Timer";
                loadSmartGame("G-14");
                break;

            case "Btn_triplechance":
                Debug.Log("Load Triple Chance game");
                break;

            case "Btn_titlisorat":
                gameData.gameName = "TitliSorat";           
                Debug.Log("Load Titli Sorat game");
                responseMsgTxt.text = "Loading Titli Sorat";
                loadTakeGame("G-10");
                break;

            case "Btn_duskadam":
                gameData.gameName = "Duskadam";
                Debug.Log("Load duskadam game");
                responseMsgTxt.text = "Loading Duskadam";
                loadTakeGame("G-9");
                break;

            default:
                Debug.Log("No Games Clicked");
                break;
        }
        // Shown after the switch, so for cases that set no text it shows whatever the text already
        // holds.
        responseMsgTxt.gameObject.SetActive(true);
    }

    //game loading methods
    void loadTakeGame(string gameId)
    {
        // The code is written to the shared gameData before the coroutine starts. StartCoroutine
        // runs on this lobby component, so the loader's coroutine stops if this object is disabled
        // or destroyed.
        gameData.gameCode = gameId;
        StartCoroutine(takegameloader.LoadTakeGame());
    }
    void loadSmartGame(string gameId)
    {
        
        // Same order as loadTakeGame, handing the code to the smart loader through gameData.
        gameData.gameCode = gameId;
        StartCoroutine(smartgameloader.LoadSmartGame());
    }
}
