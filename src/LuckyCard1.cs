/*
 * Runs the client side of a timed wheel-betting round: it opens a WebSocket to the game server and
 * lets incoming messages set up each round, restore history and deliver the result. A TimeManager
 * per-second callback drives the countdown. At 10 seconds it gives a last call, at 5 it closes
 * betting and sends the placed bets, and at 0 it starts the wheel spin. When the wheel reports
 * completion, the win is credited and results are shown on delays, then the balance is refreshed
 * over HTTP. All round values live in gameData. Socket callbacks run only when Update pumps the
 * message queue. Both exit paths unhook every handler before loading another scene.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using NativeWebSocket;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the inspector references for the table; credit, bets, win number and history are read and
/// written through gameData rather than through fields of this class.
/// </summary>
public class LuckyCard1 : MonoBehaviour
{
    [Header("SERVER")]
    public string serverIP = "game-server.example";
    public int serverPort = 25006;
    public int totalTime = 40;


    public TMP_Text balanceTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text playerTxt;
    public TMP_Text handIdTxt;
    public Button[] BetPosButtons;
    /// <summary>
    /// Chip buttons, enabled and disabled together with the bet positions.
    /// </summary>
    public LC1Coin[] Coins;
    public LC1WheelSpinner wheelSpinner;
    public LC1CoinSelectionManager coinSelectionManagerClass;
    /// <summary>
    /// showHistory indexes gameData.historyWinNo by HistoryBox position, so this array must not be
    /// longer than the ten history slots allocated in Awake.
    /// </summary>
    public GameObject[] HistoryBox;
    /// <summary>
    /// Indexed by win number, so it needs one sprite for every number the server can return.
    /// </summary>
    public Sprite[] HistorySprites;
    public Button DoubleButton;
    public Button RepeatButton;
    public Button ClearButton;
    public Button CloseButton;
    public Button InfoButton;
    public GameObject LuckyCardLoadingBg;
    public GameObject CoinFlow;
    public LC1WinPopup WinPopupClass;
    public LC1PopupMessage Popupmsg;
    public LC1Infopage infopage;
    public GameObject networkErrorMsg;
    public GameObject arrow;
    public GameObject arrowDiamond;
    private WebSocket socket;
    /// <summary>
    /// Set once by closeThisGame or sessionExpired; it blocks a second teardown and suppresses the
    /// network error screen while leaving.
    /// </summary>
    private bool isClosingGame;
    private bool isDestroyed;             // guard against callbacks firing after object is gone
    // TIMER
    [SerializeField] private TMP_Text timerTxt;
    public GameObject clock;
    /// <summary>
    /// Whole seconds left, taken from the timer callback or from TimeManager.RemainingTime after a
    /// clock sync.
    /// </summary>
    private float remainingTime;

    /// <summary>
    /// Resets round flags before Start runs; the default chip value of 5 is then passed to
    /// DefaultCoinSelected by LuckyCardInitialScene.
    /// </summary>
    private void Awake()
    {

        playerTxt.text = gameData.playerName;
        balanceTxt.text = gameData.playerCredit.ToString();

        timerTxt.text = "";
        clock.SetActive(false);
        arrow.SetActive(true);
        networkErrorMsg.SetActive(false);
        arrowDiamond.SetActive(false);

        gameData.coinValue = 5;
        gameData.bonus = 1;
        gameData.betSend = false;
        gameData.betAccepted = false;
        gameData.winReceived = false;
        // One entry per bet position. PrevButtonClick restores from these by index.
        gameData.betArray = new int[BetPosButtons.Length];
        // Fixed at ten entries; ReadHistory copies at most this many. New int arrays start at 0,
        // and showHistory skips only -1, so slots the server never filled display as number 0.
        gameData.historyWinNo = new int[10];
        gameData.historyBonus = new int[10];

    }

    /// <summary>
    /// LuckyCardInitialScene shows the loading screen and disables betting before connecting;
    /// betting is enabled only once a server message reports time left in the round.
    /// </summary>
    private async void Start()
    {
        LuckyCardInitialScene();
        
        // Game can be closed anytime before NoMoreBet exposed. But after that can't be closed
        CloseButton.interactable = true;
        await SocketConnect();


    }
    //TIMER CALLBACK
    private void OnTimerSecondChanged(int seconds)
    {
        // Called once per second while subscribed. Case 10 gives the last call. Case 5 closes
        // betting and sends the bets. Case 0 spins the wheel. Colour bands: above 10 white, 6 to
        // 10 yellow, 0 to 5 red; for example, 7 seconds shows yellow.
        timerTxt.text = seconds.ToString("00");
        remainingTime = seconds;
        switch (remainingTime)
        {
            case 0:
                rotateWheel();
                break;

            case 5:
                AudioManager.Instance.Play_RouletteNoMoreBetSound();
                Popupmsg.showMessage("nomorebet");

                if (gameData.totalBet > 0)
                {
                    // Leaving is locked only when chips are on the table; with no bet the player
                    // can still close the game after betting ends.
                    CloseButton.interactable = false;
                }

                // Positions and chips are disabled before SendValues reads them, so the values
                // sent match what stays on the table.
                showInitialInteractables();
                // betSend keeps a bet from being sent twice in one round; it is cleared again in
                // WheelRotationCompleted and newRoundStart.
                if (gameData.totalBet > 0 && !gameData.betSend) { SendValues(); }
                break;

            case 10:
                AudioManager.Instance.Play_RouletteLastChanceSound();
                Popupmsg.showMessage("lastcall");
                break;
        }

        if (remainingTime > 10)
        {
            timerTxt.color = new Color32(255, 255, 255, 255); // Normal
        }
        if (remainingTime <= 10 && remainingTime > 5)
        {
            timerTxt.color = new Color32(244, 250, 0, 255); // Yellow
        }
        if (remainingTime <= 5 && remainingTime >= 0)
        {
            timerTxt.color = new Color32(255, 0, 0, 255); // Red
        }
    }



    #region Socket

    private async Task SocketConnect()
    {
        // Connection uses the unencrypted ws scheme.
        string url = $"ws://{serverIP}:{serverPort}";
        Debug.Log("Connecting to: " + url);

        socket = new WebSocket(url, null);

        // Handlers are attached before Connect so the open event is not missed.
        socket.OnOpen += SocketOnConnect;
        socket.OnMessage += SocketData;
        socket.OnError += SocketIoError;
        socket.OnClose += SocketOnClose;

        await socket.Connect();
    }


    private void SocketOnConnect()
    {
        Debug.Log("WebSocket Connected");
        // The loading screen shown in LuckyCardInitialScene stays up until the connection opens.
        LuckyCardLoadingBg.SetActive(false);
        // The server's reply is routed through SocketData to HandleInitialStart.
        SendInitialStart();
    }

    /// <summary>
    /// Identifies the player, agent, stock and game key so the server can answer with the current
    /// round state.
    /// </summary>
    private async void SendInitialStart()
    {
        var jsonObject = new JSONObject
	    {
		    ["purpose"] = "initial_start",
		    ["game_key"] = gameData.gameKey,
		    ["player_id"] = gameData.playerId,
		    ["agent_id"] = gameData.gameAgent,
		    ["stock_id"] = gameData.gameStockey
	    };

	    string json = jsonObject.ToString();

        Debug.Log("SEND: initial_start");
        await socket.SendText(json);
    }

    /// <summary>
    /// Runs on the main thread through DispatchMessageQueue in Update. It decodes the UTF-8 payload
    /// and routes it by the value of its "messsage" field. Unknown values are ignored, and parse or
    /// handler exceptions are logged, not rethrown.
    /// </summary>
    private void SocketData(byte[] data)
    {
        // Messages dispatched after OnDestroy are dropped here.
        if (isDestroyed) return;
        string jsonString = System.Text.Encoding.UTF8.GetString(data);
        Debug.Log("RECEIVED: " + jsonString);

        try
        {
            JSONNode response = JSON.Parse(jsonString);
            if (response == null)
            {
                Debug.Log("Invalid JSON received");
                return;
            }

            // A message without this key matches no case and is ignored.
            switch ((string)response["messsage"])
            {
                case "initial_start":
                    HandleInitialStart(response);
                    break;

                case "start_timer":
                    HandleStartTimer(response);
                    break;

                case "win_generated":
                    HandleRollNumber(response);
                    break;

                case "bet_placed":
                    // Invoke by method name; the popup appears 1.5 seconds after the
                    // acknowledgement.
                    Invoke("ShowBetAcceptedMessage", 1.5f);
                    // The repeat data is taken from the positions as they stand when the server
                    // acknowledges the bet.
                    storeRebetDatas(); // store the datas for rebetting
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Socket JSON Error: " + e);
        }
    }

    void ShowBetAcceptedMessage()
    {
        // Drops any other pending call, so two acknowledgements close together show the popup only
        // once.
        CancelInvoke("ShowBetAcceptedMessage");
        Popupmsg.showMessage("betok");
    }

    /// <summary>
    /// Handles joining at any point in a round. It syncs the clock to server time and the next
    /// draw, sets the wheel to the last result (-1 means none, shown as 0), and loads history.
    /// Under 1 second left it waits for the next start_timer without subscribing to the timer. From
    /// 7 seconds up, betting opens. For example, joining with 8 seconds left plays the last call
    /// and enables betting. With 3 seconds left it shows no-more-bets, and betting stays disabled
    /// from LuckyCardInitialScene.
    /// </summary>
    private void HandleInitialStart(JSONNode response)
    {
        TimeManager.Instance.SyncClock(response["currentServerTimeStamp"].AsLong, response["nextDrawTimeStamp"].AsLong, 0);
        
        gameData.winNumber = response["win_no"].AsInt;
        if (gameData.winNumber != -1)
        {
            wheelSpinner.setWheelPosition(gameData.winNumber);
        }
        else
        {
            wheelSpinner.setWheelPosition(0);
        }

        ReadHistory(response);
        showHistory();
        remainingTime = TimeManager.Instance.RemainingTime;

        if (remainingTime < 1)
        {
            Popupmsg.showMessage("wait");
            InfoButton.interactable = true;
            clock.SetActive(false);
            arrow.SetActive(true);
            return;
        }

        clock.SetActive(true);
        arrow.SetActive(false);
        // Subscribed only when time remains; HandleStartTimer removes it before adding it again so
        // the callback never runs twice per second.
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

        if (remainingTime >= 7)
        {
            // At exactly 10 or 11 seconds no sound plays here; above 11 gives place-bets and 7 to
            // 9 gives last call.
            if (remainingTime != 10)
            {
                if (remainingTime > 11)
                {
                    AudioManager.Instance.Play_RoulettePlaceYourBetSound();
                    Popupmsg.showMessage("placebet");
                }
                if (remainingTime < 10)
                {
                    AudioManager.Instance.Play_RouletteLastChanceSound();
                    Popupmsg.showMessage("lastcall");
                }
            }

            enableBettingConditions();
        }
        else if (remainingTime < 5 && remainingTime >= 2)
        {
            AudioManager.Instance.Play_RouletteNoMoreBetSound();
            Popupmsg.showMessage("nomorebet");
        }
    }

    /// <summary>
    /// Starts a new round. It removes and re-adds the timer handler, shows the clock, sets the
    /// wheel to the last result, resyncs the clock, redraws history and resets the table through
    /// newRoundStart.
    /// </summary>
    private void HandleStartTimer(JSONNode response)
    {
        Debug.Log("START TIMER RECEIVED");
        if (TimeManager.Instance != null) { TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged; }

        clock.SetActive(true);
        arrow.SetActive(false);

        // Key here is last_win_no, unlike win_no in initial_start. newRoundStart later uses this
        // value to clear the previous highlight.
        gameData.winNumber = response["last_win_no"].AsInt;

        // Update Wheel
        if (gameData.winNumber != -1)
        {
            wheelSpinner.setWheelPosition(gameData.winNumber);
        }
        else
        {
            wheelSpinner.setWheelPosition(0); // for fresh user
        }

        TimeManager.Instance.SyncClock(response["currentServerTimeStamp"].AsLong, response["nextDrawTimeStamp"].AsLong, 0);
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

        ReadHistory(response);
        showHistory();
        newRoundStart();
    }

    /// <summary>
    /// Copies up to min(server count, 10) entries, reading win and bonus arrays at the same index.
    /// For example, 12 entries copy the first 10, while 4 entries overwrite slots 0 to 3 and leave
    /// 4 to 9 as they were. With no history key, nothing changes.
    /// </summary>
    private void ReadHistory(JSONNode response)
    {
        JSONNode historyArr = response["history"];
        JSONNode bonusArr = response["bonusHistory"];

        if (historyArr == null) return;

        int count = Mathf.Min(historyArr.Count,gameData.historyWinNo.Length);

        for (int i = 0; i < count; i++)
        {
            gameData.historyWinNo[i] = historyArr[i].AsInt;
            gameData.historyBonus[i] = bonusArr[i].AsInt;
        }
    }

    /// <summary>
    /// Stores the server's result and passes it to the wheel animation. The win is not added to
    /// credit here; WheelRotationCompleted does that. History is read but is drawn only in the
    /// delayed calls after the wheel stops. A summary row is recorded only for rounds with a bet.
    /// </summary>
    private void HandleRollNumber(JSONNode response)
    {
        gameData.winReceived = true;

        int numb = response["numb"].AsInt;
        gameData.winNumber = numb;
        gameData.bonus = response["bonus"].AsInt;
        gameData.winAmount = response["win_amount"].AsInt;
        // Replaces the locally summed total with the server's figure.
        gameData.totalBet = response["total_bet"].AsInt;

        Debug.Log("ROLL NUMBER = " + numb + " | WIN = " + gameData.winAmount + " | BET = " + gameData.totalBet + " | BON = " + gameData.bonus);

        wheelSpinner.ReceiveServerResult(gameData.winNumber);

        ReadHistory(response);

        if (gameData.totalBet > 0)
        {
            gameData.gameSummaryId.Add(gameData.gameCount);
            gameData.gameSummaryBet.Add(gameData.totalBet);
            gameData.gameSummaryWon.Add(gameData.winAmount);
            gameData.gameSummaryWinNo.Add(gameData.winNumber);
            gameData.gameSummaryBonus.Add(gameData.bonus);
        }
    }

    /// <summary>
    /// Sends one entry per bet position in BetPosButtons order, so index i on the server matches
    /// position i. current_balance is credit after PlaceBet has already deducted the chips.
    /// Exceptions and a closed socket are logged, not raised.
    /// </summary>
    public async void SendValues()
    {
        try
        {
            // Set before any await, so the timer's case 5 cannot start a second send.
            gameData.betSend = true;
            gameData.winReceived = false;
            // -1 marks that no result has arrived; HideHighLightWinningPos skips this value.
            gameData.winNumber = -1; // reset for wheel rotation

            JSONObject jsonObject = new JSONObject();
            jsonObject["purpose"] = "values";
            jsonObject["uniqid"] = gameData.gameCount;
            jsonObject["dev"] = gameData.gameType;
            jsonObject["total_bet"] = gameData.totalBet;
            jsonObject["current_balance"] = gameData.playerCredit;

            JSONArray betArray = new JSONArray();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                LC1BetPos pos = BetPosButtons[i].GetComponent<LC1BetPos>();
                betArray.Add(pos.BetVal);
            }
            jsonObject["bet_values"] = betArray;
            jsonObject["player_id"] = gameData.playerId;
            jsonObject["agent_id"] = gameData.gameAgent;
            jsonObject["stock_id"] = gameData.gameStockey;

            if (socket != null && socket.State == WebSocketState.Open)
            {
                string json = jsonObject.ToString();
                Debug.Log("Sending values:");
                Debug.Log(json);
                await socket.SendText(json);
            }
            else
            {
                Debug.LogWarning("WebSocket is not connected.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("SendValues error: " + e);
        }
    }

    private void SocketIoError(string error)
    {
        Debug.Log("WebSocket IO Error: " + error);
        // Every socket error goes to the same handling as an unexpected close.
        showNetworkError();
    }

    /// <summary>
    /// A close during leaving is ignored; any other close shows the network error.
    /// </summary>
    private void SocketOnClose(WebSocketCloseCode closeCode)
    {
        Debug.Log("WebSocket Closed: " + closeCode);

        if (isClosingGame)
        {
            Debug.Log("Socket closed normally while leaving game.");
            return;
        }

        showNetworkError();
    }

    /// <summary>
    /// Stops the countdown, disables betting, shows the error panel and closes the socket.
    /// </summary>
    private void showNetworkError()
    {
        if (isClosingGame)
            return; // Do nothing while game is closing


        AudioManager.Instance.StopSFX();
        // Stop timer subscription if exists
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        showInitialInteractables();

        if (networkErrorMsg != null)
        {
            networkErrorMsg.SetActive(true);
        }

        // Close the websocket cleanly
        CloseSocket();
    }

    /// <summary>
    /// Without this pump no OnOpen, OnMessage, OnError or OnClose handler runs, because
    /// NativeWebSocket queues its events until DispatchMessageQueue is called.
    /// </summary>
    private void Update()
    {
		// Required for NativeWebSocket
        if (socket != null)
        {
            socket.DispatchMessageQueue();
        }
    }

    /// <summary>
    /// Handlers are removed before Close, so the close itself cannot reach SocketOnClose and call
    /// showNetworkError again.
    /// </summary>
    public async void CloseSocket()
    {
        if (socket == null)
            return;

        try
        {
            // Immediately remove callbacks so no OnDestroy handlers fire later.
            socket.OnOpen -= SocketOnConnect;
            socket.OnMessage -= SocketData;
            socket.OnError -= SocketIoError;
            socket.OnClose -= SocketOnClose;

            if (socket.State == WebSocketState.Open)
            {
                await socket.Close();
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("CloseSocket error: " + e.Message);
        }
    }

    private async void OnDestroy()
    {
        // Set before anything else so SocketData ignores any message dispatched from here on.
        isDestroyed = true;
        Debug.Log("managerBlueRoulette OnDestroy");
        // Unsubscribe timer callbacks first so no Update-tick can fire callbacks
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        // Stop invokes / coroutines
        CancelInvoke();
        StopAllCoroutines();

        if (socket != null)
        {
            socket.OnOpen -= SocketOnConnect;
            socket.OnMessage -= SocketData;
            socket.OnError -= SocketIoError;
            socket.OnClose -= SocketOnClose;

            if (socket.State == WebSocketState.Open)
                await socket.Close();
        }
    }
    #endregion

    #region OTHERS

    /// <summary>
    /// Puts the table in its waiting state: loading screen on, wheel at 0, default chip, empty
    /// positions, zeroed scoreboard and everything disabled.
    /// </summary>
    private void LuckyCardInitialScene()
    {
        LuckyCardLoadingBg.SetActive(true);
        wheelSpinner.setWheelPosition(0);
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
    }

    /// <summary>
    /// With no credit, positions stay disabled and a top-up message shows; Info and Close are
    /// enabled either way.
    /// </summary>
    private void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0) { Popupmsg.showMessage("topup"); }
        else { EnableBetPosClicks(); }

        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    /// <summary>
    /// Also turns off Info and closes the info page through DisableBetPosClicks.
    /// </summary>
    private void showInitialInteractables()
    {
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        ClearButton.interactable = false;
        DisableBetPosClicks();
    }

    /// <summary>
    /// With chips on the table, Double and Clear are on and Repeat is off. With none, Repeat turns
    /// on only if the last accepted bet fits the credit; for example, previous 50 with credit 40
    /// keeps it off.
    /// </summary>
    private void changeButtonInteractables()
    {
        if (gameData.totalBet > 0)
        {
            DoubleButton.interactable = true;
            RepeatButton.interactable = false;
            ClearButton.interactable = true;
        }
        else
        {
            DoubleButton.interactable = false;
            RepeatButton.interactable = false;
            ClearButton.interactable = false;
            if (gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit) { RepeatButton.interactable = true; }
        }
    }

    /// <summary>
    /// Bet and win totals of zero or less show as 0.00; credit is printed as it stands.
    /// </summary>
    private void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0) { totalBetTxt.text = (gameData.totalBet).ToString("0.00"); } else { totalBetTxt.text = "0.00"; }
        if (gameData.winAmount > 0) { totalWinTxt.text = gameData.winAmount.ToString("0.00"); } else { totalWinTxt.text = "0.00"; }
        balanceTxt.text = (gameData.playerCredit).ToString("0.00");
    }

    private void ResetBetPosValues() { for (int i = 0; i < BetPosButtons.Length; i++) { BetPosButtons[i].GetComponent<LC1BetPos>().resetValues(); } }

    /// <summary>
    /// Entries equal to -1 are skipped, leaving that box as it was.
    /// </summary>
    private void showHistory()
    {
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<KheloRashiHistoryItem>().setHistory(HistorySprites[gameData.historyWinNo[i]], gameData.historyWinNo[i], gameData.historyBonus[i]);
            }
        }
    }

    private void DisableBetPosClicks()
    {
        // Each position is passed its own Button.
        for (int i = 0; i < BetPosButtons.Length; i++) { BetPosButtons[i].GetComponent<LC1BetPos>().setDeActive(BetPosButtons[i]); }
        for (int i = 0; i < Coins.Length; i++) { Coins[i].setDeActive(); }
        InfoButton.interactable = false;
        infopage.closeInfoPage();
    }

    private void EnableBetPosClicks()
    {
        // Hand id is a fixed prefix followed by the current gameCount.
        handIdTxt.text = "JR16" + gameData.gameCount;
        for (int i = 0; i < BetPosButtons.Length; i++) { BetPosButtons[i].GetComponent<LC1BetPos>().setActive(BetPosButtons[i]); }
        for (int i = 0; i < Coins.Length; i++) { Coins[i].setActive(); }
        changeButtonInteractables();
        infopage.closeInfoPage();
    }
    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }
    /// <summary>
    /// A chip value of zero or less works as remove mode, clearing the whole position. Otherwise a
    /// chip needs enough credit and must keep the position within MaxBetVal. For example, a
    /// position at 90 with cap 100 rejects a 20 chip without a message but takes a 10 chip, which
    /// lowers credit by 10 and raises totalBet by 10.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            LC1BetPos betpos = betposbutton.GetComponent<LC1BetPos>();

            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue && (betpos.BetVal + gameData.coinValue) <= betpos.MaxBetVal)
                {
                    AudioManager.Instance.S2WPro_PlayChipPlacingSound();
                    // Credit drops as soon as chips are placed; the server is sent the remaining
                    // balance in SendValues.
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(betpos);
                }
                else if (gameData.playerCredit < gameData.coinValue) { Popupmsg.showMessage("topup"); }
            }
            else
            {
                if (betpos.BetVal > 0)
                {
                    AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                    clearValuesInBetPos(betposbutton);
                }
            }
        }
    }
    private void addValuesInBetPos(LC1BetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Returns the whole value of one position to credit.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            LC1BetPos betpos = betposbutton.GetComponent<LC1BetPos>();
            if (betpos.BetVal > 0)
            {
                gameData.playerCredit += betpos.BetVal;
                gameData.totalBet -= betpos.BetVal;
                betpos.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    /// <summary>
    /// Returns every position's value to credit and subtracts it from totalBet.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.S2WPro_PlayChipRemovalSound();

            for(int i=0; i<BetPosButtons.Length; i++)
            {
                LC1BetPos betpos = BetPosButtons[i].GetComponent<LC1BetPos>();
                gameData.playerCredit += betpos.BetVal;
                gameData.totalBet -= betpos.BetVal;
                betpos.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Takes off at most one chip's worth from the position through reduceValuesInBetPos.
    /// </summary>
    public void RemoveBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            LC1BetPos betpos = betposbutton.GetComponent<LC1BetPos>();
            if (betpos.BetVal > 0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                reduceValuesInBetPos(betpos);
            }
        }
    }
    /// <summary>
    /// Removes the smaller of the chip value and the position value. For example, a position at 15
    /// with a 20 chip refunds 15 and empties it, while a position at 50 refunds 20 and leaves 30.
    /// </summary>
    private void reduceValuesInBetPos(LC1BetPos betpos)
    {
        if (gameData.coinValue > betpos.BetVal)
        {
            gameData.playerCredit += betpos.BetVal;
            gameData.totalBet -= betpos.BetVal;
            betpos.reduceValue(betpos.BetVal);
        }
        else
        {
            gameData.playerCredit += gameData.coinValue;
            gameData.totalBet -= gameData.coinValue;
            betpos.reduceValue(gameData.coinValue);
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Needs credit of at least totalBet, enough to double every position. Empty positions and
    /// those above 2500 are skipped. For example, positions 100 and 3000 with credit 5000 double
    /// only the first, leaving credit 4900 and totalBet 3200.
    /// </summary>
    public void DoubleButtonClick()
    {
        if (gameData.totalBet > 0 && gameData.playerCredit >= gameData.totalBet)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                LC1BetPos betpos = BetPosButtons[i].GetComponent<LC1BetPos>();
                if (betpos.BetVal <= 2500 && betpos.BetVal != 0)
                {
                    gameData.playerCredit -= betpos.BetVal;
                    gameData.totalBet += betpos.BetVal;
                    betpos.addValue(betpos.BetVal);
                }
            }
        }
        else if (gameData.playerCredit < gameData.totalBet) { Popupmsg.showMessage("topup"); }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Runs on bet_placed. It saves each position by index into betArray and the total into
    /// previousBetAmount, which Repeat restores.
    /// </summary>
    private void storeRebetDatas()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            LC1BetPos betpos = BetPosButtons[i].GetComponent<LC1BetPos>();
            gameData.betArray[i] = betpos.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    /// <summary>
    /// Works only on an empty table when the saved total fits the credit. Positions are set
    /// directly and credit is charged once. For example, saved [10, 0, 20] with credit 100 gives
    /// totalBet 30 and credit 70.
    /// </summary>
    public void PrevButtonClick()
    {
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                LC1BetPos betpos = BetPosButtons[i].GetComponent<LC1BetPos>();
                betpos.setValuesTo(gameData.betArray[i]);
            }
            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    //ROTATE THE WHEEL
    public void rotateWheel()
    {
        // Starts the animation only; the result number arrives separately through win_generated
        // and ReceiveServerResult.
        clock.SetActive(false);
        arrow.SetActive(true);
        wheelSpinner.StartSpin();
    }

    private void HighLightWinningPos()
    {
        // Win number is used directly as an index into BetPosButtons, so numbers map to positions
        // in array order.
        BetPosButtons[gameData.winNumber].GetComponent<LC1BetPos>().showHighLight();
    }

    private void HideHighLightWinningPos()
    {
        // Returns for -1, set while awaiting a result, and for any number outside the positions.
        if (gameData.winNumber < 0 || gameData.winNumber >= BetPosButtons.Length) return;
        BetPosButtons[gameData.winNumber].GetComponent<LC1BetPos>().hideHighLight();
    }

    /// <summary>
    /// Credits the win exactly once and clears round flags. Two seconds later it shows the result
    /// and history. At 2.5 seconds it refreshes the balance from the server, which overwrites the
    /// locally computed credit.
    /// </summary>
    public void WheelRotationCompleted()
    {
        gameData.playerCredit += gameData.winAmount;
        HighLightWinningPos();
        arrowDiamond.SetActive(true);
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;

        if (gameData.winAmount > 0)
        {
            Invoke("delayedCallWithWin", 2f);
        }
        else
        {
            Invoke("delayedCallWithoutWin", 2f);
        }

        Invoke("serverDataUpdate", 2.5f);
    }
    private void delayedCallWithWin()
    {
        CancelInvoke("delayedCallWithWin");

        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.S2WPro_PlayWinSound();
            WinPopupClass.ShowPopup(gameData.winAmount);
            // Bonus is reset to 1 each round, so the coin animation shows only when the server
            // sends a higher multiplier.
            if (gameData.bonus > 1) { CoinFlow.SetActive(true); }
            UpdateScoreBoard();
            showHistory();
        }

        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    private void delayedCallWithoutWin()
    {
        CancelInvoke("delayedCallWithoutWin");
        UpdateScoreBoard();
        showHistory();
        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    private void serverDataUpdate()
    {
        CancelInvoke("serverDataUpdate");
        StartCoroutine(getServerdata());
    }

    /// <summary>
    /// Makes up to three POST attempts, one second apart, each with its own timeout. The auth
    /// header name comes from gameData.roomAuth, carrying the game key as a bearer token. Success
    /// stops at once; after the third failure the game closes.
    /// </summary>
    public IEnumerator getServerdata()
    {
	    int retries = 3;

	    while (retries > 0)
	    {
		    WWWForm form = new WWWForm();
		    form.AddField("game_code", gameData.gameCode);
		    form.AddField("action", "gameload");

		    using (UnityWebRequest request = UnityWebRequest.Post(gameData.smartGameStartURL, form))
		    {
			    request.timeout = gameData.requestTimeOut;
			    request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

			    yield return request.SendWebRequest();

			    if (request.result == UnityWebRequest.Result.Success)
			    {
				    OnGetServerdataComplete(request.downloadHandler.text);
				    yield break;
			    }

			    retries--;
			    Debug.LogWarning($"Request failed. Retries left: {retries}");
			    Debug.LogWarning("Error: " + request.error);
			    Debug.LogWarning("Response: " + request.downloadHandler.text);

			    if (retries > 0)
				    yield return new WaitForSeconds(1f);
			    else
				    OnGetServerdataError(request.error);
		    }
	    }
    }

    /// <summary>
    /// On success, credit and gameCount take the server's values, and the scoreboard shows them at
    /// its next update. An "expired" message goes to login; any other failure or parse exception
    /// goes to the lobby.
    /// </summary>
    private void OnGetServerdataComplete(string json)
    {
        Debug.Log("server data response.." + json);
        try
        {
            var jsData = JSON.Parse(json);

            if (jsData["success"].AsBool)
            {
                gameData.playerCredit = jsData["balance"].AsFloat;
                gameData.gameCount = jsData["play_count"];
            }
            else if (jsData["message"] == "expired")
            {
                sessionExpired();
            }
            else { closeThisGame(); }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            closeThisGame();
        }
    }

    private void OnGetServerdataError(string error)
    {
        Debug.Log("big error....." + error);
        closeThisGame();
    }

    /// <summary>
    /// winNumber still holds the last result here, so HideHighLightWinningPos clears the previous
    /// round's highlight before totals and positions are reset and betting opens.
    /// </summary>
    private void newRoundStart()
    {
        wheelSpinner.RePositionBonusAndWinPos();
        WinPopupClass.HidePopup();
        HideHighLightWinningPos();
        arrowDiamond.SetActive(false);
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;
        gameData.winAmount = 0;
        gameData.totalBet = 0;
        gameData.bonus = 1;
        UpdateScoreBoard();
        ResetBetPosValues();
        AudioManager.Instance.Play_RoulettePlaceYourBetSound();
        Popupmsg.showMessage("placebet");
        enableBettingConditions();
    }

    /// <summary>
    /// Same teardown as closeThisGame but ends in the Login scene. Both share isClosingGame, so
    /// only the first call of either runs.
    /// </summary>
    public async void sessionExpired()
    {
        if (isClosingGame) return;
        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");

        // Stop timer
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        // Cancel delayed calls
        CancelInvoke();

        // Stop coroutines
        StopAllCoroutines();

        // Stop audio
        if (AudioManager.Instance != null)
            AudioManager.Instance.StopSFX();

        // Close websocket
        if (socket != null)
        {
            try
            {
                socket.OnOpen -= SocketOnConnect;
                socket.OnMessage -= SocketData;
                socket.OnError -= SocketIoError;
                socket.OnClose -= SocketOnClose;

                if (socket.State == WebSocketState.Open)
                {
                    await socket.Close();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Socket close error: " + e.Message);
            }

            // With the field cleared, Update stops pumping messages.
            socket = null;
        }

        // Load login
        SceneManager.LoadScene("Login");
    }
    #endregion

    public void exitButton_clicked()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();

        closeThisGame();
    }
    //CLOSE THE GAME
    public async void closeThisGame()
    {
	    // Tears down in order: timer, invokes, coroutines, audio, then unhook and close the socket
	    // before loading Lobby. Unhooking first keeps the close from reaching SocketOnClose.
	    if (isClosingGame) return;
	    isClosingGame = true;

	    Debug.Log("Closing jeeto rashi Game...");

	    // Stop timer
	    if (TimeManager.Instance != null)
	    {
		    TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
	    }

	    // Cancel delayed calls
	    CancelInvoke();

	    // Stop coroutines
	    StopAllCoroutines();

	    // Stop audio
	    if (AudioManager.Instance != null)
		    AudioManager.Instance.StopSFX();

	    // Close websocket
	    if (socket != null)
	    {
		    try
		    {
			    socket.OnOpen -= SocketOnConnect;
			    socket.OnMessage -= SocketData;
			    socket.OnError -= SocketIoError;
			    socket.OnClose -= SocketOnClose;

			    if (socket.State == WebSocketState.Open)
			    {
				    await socket.Close();
			    }
		    }
		    catch (Exception e)
		    {
			    Debug.LogWarning("Socket close error: " + e.Message);
		    }

		    socket = null;
	    }

	    // Load lobby
	    SceneManager.LoadScene("Lobby");
    }
}
