/*
 * Runs the client side of a timed wheel-betting round. It opens a WebSocket to the configured host
 * and port and sends an initial_start request. Each incoming JSON message is routed by its
 * "messsage" field to handlers that sync the shared TimeManager clock, restore the wheel and
 * history, start a new round or take in the result. TimeManager's per-second ticks drive the
 * phases: betting is open before 5, bets are sent at 5, and the wheel spins at 0. Credit, stakes,
 * win and history live in gameData and change here as the player places, removes, doubles or
 * repeats bets; after the spin the win is credited and an HTTP request refreshes balance and play
 * count. Errors and leaving both detach the socket handlers and tick subscription before another
 * scene loads.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Threading.Tasks;
using System;
using SimpleJSON;
using NativeWebSocket;

public class JeetoRashiTimer : MonoBehaviour
{
    [Header("TEXT REFERNECE")]
    public TMP_Text balanceTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text playerTxt;
    public TMP_Text handIdTxt;

    /// <summary>
    /// Last whole-second value, taken from TimeManager.RemainingTime right after a sync or from
    /// each OnSecondChanged tick; the phase checks compare against it.
    /// </summary>
    private float remainingTime;
    [SerializeField] private TMP_Text timerTxt;

    [HeaderAttribute("SERVER")]
    public string serverIP = "spinhub.example";
    public int serverPort = 25006;

    [Header("BUTTONS")]
    public Button[] BetPosButtons;
    public JeetoRashiCoin[] Coins;
    public JeetoRashiTimerWheelSpinner wheelSpinner;
    public JeetoRashiCoinSelectionManager coinSelectionManagerClass;

    [Header("HISTORY")]
    public GameObject[] HistoryBox;
    /// <summary>
    /// Indexed directly by win number in showHistory, so it needs one sprite for every number the
    /// server can send.
    /// </summary>
    public Sprite[] HistorySprites;

    [Header("GAME CONTROLS")]
    public Button DoubleButton;
    public Button RepeatButton;
    public Button ClearButton;
    public Button CloseButton;
    public Button InfoButton;
    public GameObject jeetoRashiLoadingBg;

    [Header("PREFABS")]
    public GameObject CoinFlow;
    public JeetoRashiWinPopup WinPopupClass;
    public JeetoRashiTimerPopupMessage Popupmsg;
    public JeetoRashiInfopage infopage;
    public GameObject networkErrorMsg;
    public GameObject arrow;
    public GameObject arrowDiamond;

    [Header("TIMER")]
    public GameObject clock;
    public int totalTime = 40;

    /// <summary>
    /// Created in SocketConnect and set back to null only by sessionExpired and closeThisGame;
    /// while it is set, Update pumps its message queue every frame.
    /// </summary>
    private WebSocket socket;

    /// <summary>
    /// Set once by sessionExpired or closeThisGame. Later close calls then return at once, and
    /// SocketOnClose and showNetworkError skip the error panel during a deliberate shutdown.
    /// </summary>
    private bool isClosingGame = false;
    /// <summary>
    /// Set in OnDestroy so a message dispatched after teardown is dropped before it touches any UI.
    /// </summary>
    private bool isDestroyed = false;

    /// <summary>
    /// Puts the gameData round flags and arrays into their starting state before Start runs.
    /// betArray gets one slot per bet position, and the two history arrays get 10 entries, which
    /// bounds ReadHistory and showHistory. The default chip value of 5 is what
    /// JeetoRashiInitialScene later passes to DefaultCoinSelected.
    /// </summary>
    void Awake()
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

        gameData.betArray = new int[BetPosButtons.Length];
        gameData.historyWinNo = new int[10];
        gameData.historyBonus = new int[10];
    }

    /// <summary>
    /// Shows the waiting board before awaiting the connection; the loading overlay stays up until
    /// SocketOnConnect hides it.
    /// </summary>
    async void Start()
    {
        JeetoRashiInitialScene();
        CloseButton.interactable = true;

        await SocketConnect();
    }

    /// <summary>
    /// Called once per second by TimeManager while subscribed. The switch acts only on exact
    /// seconds: 10 plays last call, 5 closes betting and sends any unsent stake, and 0 spins the
    /// wheel. The colour bands follow: above 10 is white, 6 to 10 is yellow, and 0 to 5 is red. For
    /// example, a tick of 7 only turns the text yellow.
    /// </summary>
    void OnTimerSecondChanged(int seconds)
    {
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

                // Leaving is blocked only when stake is on the board, because that stake is being
                // sent now.
                if (gameData.totalBet > 0)
                {
                    CloseButton.interactable = false;
                }
                showInitialInteractables();
                // betSend stops a second send in the same round; newRoundStart and
                // WheelRotationCompleted clear it.
                if (gameData.totalBet > 0 && !gameData.betSend)
                {
                    SendValues();
                }
                break;

            case 10:
                AudioManager.Instance.Play_RouletteLastChanceSound();
                Popupmsg.showMessage("lastcall");
                break;

            default:
                break;
        }

        if (remainingTime > 10)
        {
            timerTxt.color = new Color32(255, 255, 255, 255);
        }
        if (remainingTime <= 10 && remainingTime > 5)
        {
            timerTxt.color = new Color32(244, 250, 0, 255);
        }
        if (remainingTime <= 5 && remainingTime >= 0)
        {
            timerTxt.color = new Color32(255, 0, 0, 255);
        }
    }

    private async Task SocketConnect()
    {
        string url = "ws://" + serverIP + ":" + serverPort.ToString();
        Debug.Log("Connecting to: " + url);

        socket = new WebSocket(url);

        // Handlers are attached before Connect is awaited, so the open event and any handshake
        // error reach them.
        socket.OnOpen += SocketOnConnect;
        socket.OnMessage += SocketData;
        socket.OnError += SocketIoError;
        socket.OnClose += SocketOnClose;

        await socket.Connect();
    }

    /// <summary>
    /// Hides the loading overlay and asks for the current round state; the reply comes back as
    /// initial_start and is handled by HandleInitialStart.
    /// </summary>
    void SocketOnConnect()
    {
        Debug.Log("WebSocket Connected");
        jeetoRashiLoadingBg.SetActive(false);
        SendInitialStart();
    }

    /// <summary>
    /// gameKey, playerId, gameAgent and gameStockey must already be set in gameData, because they
    /// identify the player and game to the server.
    /// </summary>
    async void SendInitialStart()
    {
        var msg = new JSONObject
        {
            ["purpose"] = "initial_start",
            ["game_key"] = gameData.gameKey,
            ["player_id"] = gameData.playerId,
            ["agent_id"] = gameData.gameAgent,
            ["stock_id"] = gameData.gameStockey
        };

        string json = msg.ToString();
        Debug.Log("SEND: initial_start");
        await socket.SendText(json);
    }

    /// <summary>
    /// Runs from Update through DispatchMessageQueue. The message type is read from the "messsage"
    /// key exactly as written, and types not in the switch are ignored. Exceptions from parsing or
    /// from any handler are caught and logged here instead of escaping the socket callback.
    /// </summary>
    void SocketData(byte[] data)
    {
        if (isDestroyed) return;

        string response = Encoding.UTF8.GetString(data);
        Debug.Log("RECEIVED: " + response);



        try
        {
            JSONNode json = JSON.Parse(response);

            if (json == null)
            {
                Debug.Log("Invalid JSON received");
                return;
            }

            string message = json["messsage"];

            switch (message)
            {
                case "initial_start":
                    HandleInitialStart(json);
                    break;

                case "start_timer":
                    HandleStartTimer(json);
                    break;


                case "win_generated":
                    HandleRollNumber(json);
                    break;

                case "bet_placed":
                    // The accepted popup waits 1.5 seconds, but storeRebetDatas runs immediately,
                    // so the repeat snapshot holds the positions as they stand when the server
                    // confirms.
                    Invoke("ShowBetAcceptedMessage", 1.5f);
                    storeRebetDatas();
                    break;
            }

        }
        catch (Exception e)
        {
            Debug.Log("Socket JSON Error: " + e.ToString());
        }
    }
    /// <summary>
    /// Cancels pending calls of itself, so if two bet_placed messages arrive within 1.5 seconds the
    /// popup is shown once.
    /// </summary>
    void ShowBetAcceptedMessage()
    {
        CancelInvoke("ShowBetAcceptedMessage");

        Popupmsg.showMessage("betok");
    }
    /// <summary>
    /// Used when joining a round already under way. It syncs the clock from the server timestamps,
    /// sets the wheel to win_no (or 0 when win_no is -1) and loads the history. It then picks the
    /// UI state from the time left: under 1 second the clock stays hidden until the next
    /// start_timer; otherwise it subscribes to ticks and, with 7 or more seconds left, opens
    /// betting.
    /// </summary>
    void HandleInitialStart(JSONNode response)
    {
        TimeManager.Instance.SyncClock(response["currentServerTimeStamp"].AsLong, response["nextDrawTimeStamp"].AsLong);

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

        }
        else
        {
            clock.SetActive(true);
            arrow.SetActive(false);

            // HandleStartTimer removes this handler before adding it again, so a join followed by
            // a new round does not double every tick action.
            TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

            // Worked cases: with 15 left, place-bet plays and betting opens; with 11 left, betting
            // opens silently; with exactly 10, betting opens with no message and the tick's case
            // 10 plays last call; with 8, last call plays and betting opens. With 5 or 6 left
            // nothing shows and betting stays closed, from 2 to 4 no-more-bets shows, and at 1
            // nothing shows.
            if (remainingTime >= 7)
            {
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
    }

    /// <summary>
    /// Starts a fresh round. The tick handler is removed before it is added again so it is never
    /// subscribed twice. The wheel snaps to last_win_no (or 0 for -1), the clock is re-synced and
    /// history refreshed, and newRoundStart clears the last round and opens betting.
    /// </summary>
    void HandleStartTimer(JSONNode response)
    {

        Debug.Log("START TIMER RECEIVED");
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        clock.SetActive(true);
        arrow.SetActive(false);
        gameData.winNumber = response["last_win_no"].AsInt;


        if (gameData.winNumber != -1)
        {
            wheelSpinner.setWheelPosition(gameData.winNumber);
        }
        else
        {
            wheelSpinner.setWheelPosition(0);
        }


        TimeManager.Instance.SyncClock(response["currentServerTimeStamp"].AsLong, response["nextDrawTimeStamp"].AsLong);
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;


        ReadHistory(response);
        showHistory();
        newRoundStart();
    }

    /// <summary>
    /// Copies at most as many entries as historyWinNo holds. For example, 14 server entries copy
    /// the first 10, while 6 entries fill slots 0 to 5 and leave slots 6 to 9 unchanged.
    /// bonusHistory is read at the same indexes. Nothing changes when history is absent.
    /// </summary>
    void ReadHistory(JSONNode response)
    {
        JSONNode historyArray = response["history"];
        JSONNode bonusArray = response["bonusHistory"];

        if (historyArray == null) return;
        int count = Mathf.Min(historyArray.Count, gameData.historyWinNo.Length);

        for (int i = 0; i < count; i++)
        {
            gameData.historyWinNo[i] = historyArray[i].AsInt;
            gameData.historyBonus[i] = bonusArray[i].AsInt;
        }
    }
    /// <summary>
    /// Stores the server's number, bonus, win and total bet, then passes the number to the wheel
    /// spinner. Credit is not touched here; WheelRotationCompleted adds the win once the spin ends.
    /// History is read now but shown only by the delayed calls after the spin. Rounds with stake
    /// add one entry to each of the five summary lists, keeping them aligned by index.
    /// </summary>
    void HandleRollNumber(JSONNode response)
    {
        gameData.winReceived = true;

        int roll = response["numb"].AsInt;
        gameData.winNumber = roll;
        gameData.bonus = response["bonus"].AsInt;
        gameData.winAmount = response["win_amount"].AsInt;
        gameData.totalBet = response["total_bet"].AsInt;

        Debug.Log("ROLL NUMBER = " + roll + " | WIN = " + gameData.winAmount + " | BET = " + gameData.totalBet + " | BON = " + gameData.bonus);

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
    /// The flags are set before the socket check, so they change whether or not the send happens.
    /// Clearing winNumber to -1 also makes HideHighLightWinningPos do nothing until a new result
    /// arrives. bet_values lists every position in BetPosButtons order, zeros included.
    /// current_balance is credit after PlaceBet has already deducted the stake.
    /// </summary>
    public async void SendValues()
    {
        try
        {
            gameData.betSend = true;
            gameData.winReceived = false;
            gameData.winNumber = -1;

            JSONObject msg = new JSONObject();

            msg["purpose"] = "values";
            msg["uniqid"] = gameData.gameCount;
            msg["dev"] = gameData.gameType;
            msg["total_bet"] = gameData.totalBet;
            msg["current_balance"] = gameData.playerCredit;


            // ----- bet values  ------
            JSONArray betArray = new JSONArray();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                JeetoRashiBetPos bp = BetPosButtons[i].GetComponent<JeetoRashiBetPos>();
                betArray.Add(bp.BetVal);
            }

            msg["bet_values"] = betArray;

            // ----- player  ------
            msg["player_id"] = gameData.playerId;
            msg["agent_id"] = gameData.gameAgent;
            msg["stock_id"] = gameData.gameStockey;


            // Sends only on an open socket; otherwise it logs a warning and the stake stays on the
            // board.
            if (socket != null && socket.State == WebSocketState.Open)
            {
                string jsonString = msg.ToString();

                Debug.Log("Sending values:");
                Debug.Log(jsonString);

                await socket.SendText(jsonString);
                
            }
            else
            {
                Debug.LogWarning("WebSocket is not connected.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("SendValues error: " + e.ToString());
        }
    }

    void SocketIoError(string error)
    {
        Debug.Log("WebSocket IO Error: " + error);
        showNetworkError();
    }

    /// <summary>
    /// An unexpected close is handled like an error. A close while leaving is only logged.
    /// </summary>
    void SocketOnClose(WebSocketCloseCode closeCode)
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
    /// Stops ticks, disables betting controls, shows the error panel, then closes the socket.
    /// Nothing here reconnects, so the player stays on the error panel.
    /// </summary>
    void showNetworkError()
    {

        if (isClosingGame) return;

        AudioManager.Instance.StopSFX();

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        showInitialInteractables();

        if (networkErrorMsg != null)
        {
            networkErrorMsg.SetActive(true);
        }

        CloseSocket();
    }
    /// <summary>
    /// NativeWebSocket queues received messages until this call delivers them to the attached
    /// handlers, so SocketData runs here on the main thread.
    /// </summary>
    void Update()
    {
        if (socket != null)
        {
            socket.DispatchMessageQueue();
        }
    }

    /// <summary>
    /// Handlers are detached first so the close itself cannot raise SocketOnClose and show the
    /// network error again. The socket field stays set.
    /// </summary>
    public async void CloseSocket()
    {
        if (socket == null) return;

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
            Debug.LogWarning("CloseSocket error: " + e.Message);
        }
    }

    /// <summary>
    /// Covers any other way the scene ends. It stops ticks, pending Invoke calls and coroutines
    /// that would touch destroyed UI, and closes an open socket with its handlers detached.
    /// </summary>
    async void OnDestroy()
    {
        isDestroyed = true;
        Debug.Log("managerBlueRoulette OnDestroy");
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        CancelInvoke();       // stop all Invoke calls involving UI
        StopAllCoroutines();

        if (socket != null)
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
    }

    /// <summary>
    /// Puts the board in a waiting state before the server replies: loading overlay on, wheel at 0,
    /// default chip, empty positions, scoreboard from gameData, and betting controls off.
    /// </summary>
    void JeetoRashiInitialScene()
    {
        jeetoRashiLoadingBg.SetActive(true);
        wheelSpinner.setWheelPosition(0);
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
    }

    /// <summary>
    /// With credit at 0 or less, only the top-up message shows and the positions stay disabled.
    /// Info and Close are enabled in both cases.
    /// </summary>
    void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0)
        {
            Popupmsg.showMessage("topup");
        }
        else
        {
            EnableBetPosClicks();
        }

        InfoButton.interactable = true;
        CloseButton.interactable = true;


    }

    /// <summary>
    /// Closes betting. DisableBetPosClicks also turns Info off and closes the info page.
    /// </summary>
    void showInitialInteractables()
    {
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        ClearButton.interactable = false;
        DisableBetPosClicks();
    }
    /// <summary>
    /// With stake down, Double and Clear are on and Repeat is off. With none, Repeat turns on only
    /// when a previous confirmed bet exists and current credit covers it; for example, a previous
    /// 200 with credit 150 leaves it off.
    /// </summary>
    void changeButtonInteractables()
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
            


            if (gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit)
            {
                RepeatButton.interactable = true;
            }
        }
    }
    /// <summary>
    /// Totals of zero or less show as "0.00"; the balance always uses two decimals.
    /// </summary>
    void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0)
        {
            totalBetTxt.text = gameData.totalBet.ToString("0.00");
        }
        else
        {
            totalBetTxt.text = "0.00";
        }

        if (gameData.winAmount > 0)
        {
            totalWinTxt.text = gameData.winAmount.ToString("0.00");
        }
        else
        {
            totalWinTxt.text = "0.00";
        }
        balanceTxt.text = gameData.playerCredit.ToString("0.00");
    }
    void ResetBetPosValues()
    {

        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<JeetoRashiBetPos>().resetValues();
        }
    }

    /// <summary>
    /// Slots holding -1 keep whatever they showed before.
    /// </summary>
    void showHistory()
    {

        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<KheloRashiHistoryItem>().setHistory(HistorySprites[gameData.historyWinNo[i]], gameData.historyWinNo[i], gameData.historyBonus[i]);
            }
        }
    }

    void DisableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<JeetoRashiBetPos>().setDeActive(BetPosButtons[i]);
        }
        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }
        InfoButton.interactable = false;
        infopage.closeInfoPage();
    }

    void EnableBetPosClicks()
    {
        // The hand label is a fixed prefix plus gameData.gameCount, which the HTTP refresh after
        // each round updates.
        handIdTxt.text = "JR16" + gameData.gameCount.ToString();
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<JeetoRashiBetPos>().setActive(BetPosButtons[i]);
        }
        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setActive();
        }
        changeButtonInteractables();
        infopage.closeInfoPage();
    }

    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;

        coinSelectionManagerClass.setDefaultCoin();
    }
    /// <summary>
    /// The selected chip decides the action. A positive chip adds its value when credit covers it
    /// and the position stays within MaxBetVal; a chip of 0 clears the whole position. For example,
    /// chip 10 on a position at 95 of max 100 is refused silently (105 &gt; 100), but with credit 5
    /// the top-up message shows instead. Each change moves the same amount between playerCredit and
    /// totalBet.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable == true)
        {

            JeetoRashiBetPos betpos = betposbutton.GetComponent<JeetoRashiBetPos>();
            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue && (betpos.BetVal + gameData.coinValue) <= betpos.MaxBetVal)
                {
                    AudioManager.Instance.S2WPro_PlayChipPlacingSound();
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(betpos);
                }
                else
                {
                    if (gameData.playerCredit < gameData.coinValue)
                    {
                        Popupmsg.showMessage("topup");
                    }
                }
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
    void addValuesInBetPos(JeetoRashiBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);

        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Refunds the position's whole stake to credit in one step.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable == true)
        {
            JeetoRashiBetPos betpos = betposbutton.GetComponent<JeetoRashiBetPos>();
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
    /// Refunds every position in one pass; empty positions add 0.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.S2WPro_PlayChipRemovalSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                JeetoRashiBetPos betpos = BetPosButtons[i].GetComponent<JeetoRashiBetPos>();

                gameData.playerCredit += betpos.BetVal;
                gameData.totalBet -= betpos.BetVal;
                betpos.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }
    public void RemoveBet(int index, Button betposbutton)
    {

        if (betposbutton.interactable == true)
        {

            JeetoRashiBetPos betpos = betposbutton.GetComponent<JeetoRashiBetPos>();
            if (betpos.BetVal > 0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                reduceValuesInBetPos(betpos);
            }
        }
    }
    /// <summary>
    /// Takes back one chip's worth, or the whole stake if it is smaller: chip 10 on 25 leaves 15,
    /// while chip 50 on 25 removes all 25.
    /// </summary>
    void reduceValuesInBetPos(JeetoRashiBetPos betpos)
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
    /// Doubles each non-empty position of 2500 or less, but only when credit covers the full
    /// current total. For example, positions 100 and 3000 (total 3100) with credit 4000 double only
    /// the 100, charging 100; the 3000 position is left as it is.
    /// </summary>
    public void DoubleButtonClick()
    {
        if (gameData.totalBet > 0 && gameData.playerCredit >= gameData.totalBet)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();

            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                JeetoRashiBetPos betpos = BetPosButtons[i].GetComponent<JeetoRashiBetPos>();

                if (betpos.BetVal <= 2500)
                {
                    if (betpos.BetVal != 0)
                    {
                        gameData.playerCredit -= betpos.BetVal;
                        gameData.totalBet += betpos.BetVal;
                        betpos.addValue(betpos.BetVal);
                    }
                }
            }
        }
        else if (gameData.playerCredit < gameData.totalBet)
        {
            Popupmsg.showMessage("topup");
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Snapshot taken when the server confirms a bet. PrevButtonClick restores it, and
    /// changeButtonInteractables uses previousBetAmount to enable Repeat.
    /// </summary>
    void storeRebetDatas()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            JeetoRashiBetPos betpos = BetPosButtons[i].GetComponent<JeetoRashiBetPos>();
            gameData.betArray[i] = betpos.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    /// <summary>
    /// Works only on an empty board when credit covers the saved total. Positions are set to the
    /// saved values and the saved total is deducted in one step.
    /// </summary>
    public void PrevButtonClick()
    {
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();

            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                JeetoRashiBetPos betpos = BetPosButtons[i].GetComponent<JeetoRashiBetPos>();
                betpos.setValuesTo(gameData.betArray[i]);
            }
            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;

            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Hides the last highlight while winNumber still holds the previous result, which
    /// HandleStartTimer has just set from last_win_no. Stake and win are then zeroed, the bonus
    /// goes back to 1, the positions are emptied and betting opens.
    /// </summary>
    void newRoundStart()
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
    /// Called at tick 0. It swaps the clock for the pointer arrow and starts the spin; the result
    /// number reaches the spinner separately through HandleRollNumber.
    /// </summary>
    public void rotateWheel()
    {
        clock.SetActive(false);
        arrow.SetActive(true);
        wheelSpinner.StartSpin();
    }
    void HighLightWinningPos()
    {

        // Indexes BetPosButtons by the received win number.
        BetPosButtons[gameData.winNumber].GetComponent<JeetoRashiBetPos>().showHighLight();

    }

    void HideHighLightWinningPos()
    {
        if (gameData.winNumber < 0 || gameData.winNumber >= BetPosButtons.Length) return;

        BetPosButtons[gameData.winNumber].GetComponent<JeetoRashiBetPos>().hideHighLight();
    }

    /// <summary>
    /// Adds the win to credit and marks the winning position. After 2 seconds the win or no-win
    /// follow-up runs; after 2.5 seconds the HTTP refresh replaces credit with the server's
    /// balance, so the refresh must come after the popups that show the local value.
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
            Invoke("delayedCallWithWin", 2);
        }
        else
        {
            Invoke("delayedCallWithoutWin", 2);
        }
        Invoke("serverDataUpdate", 2.5f);
    }
    /// <summary>
    /// The coin animation plays only for a bonus above 1; the win popup plays for any positive win.
    /// </summary>
    void delayedCallWithWin()
    {
        CancelInvoke("delayedCallWithWin");
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.S2WPro_PlayWinSound();
            WinPopupClass.ShowPopup(gameData.winAmount);
            if (gameData.bonus > 1)
            {
                CoinFlow.SetActive(true);
            }
            UpdateScoreBoard();
            showHistory();
        }
        // ---  enable buttons after short delay ---
        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }
    void delayedCallWithoutWin()
    {
        CancelInvoke("delayedCallWithoutWin");


        UpdateScoreBoard();
        showHistory();

        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }
    /// <summary>
    /// Cancels pending calls of itself, then starts the refresh coroutine.
    /// </summary>
    void serverDataUpdate()
    {
        CancelInvoke("serverDataUpdate");

        StartCoroutine(getServerdata());
    }
    /// <summary>
    /// Tries up to 3 times, one second apart, building a new form and request on each attempt. The
    /// first success parses the reply and stops. After the third failure the error path closes the
    /// game. For example, fail, fail, success means two one-second waits, then a parse.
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

                // The header name comes from gameData.roomAuth, and its value is the bearer form
                // of gameKey.
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    OnGetServerdataComplete(request.downloadHandler.text);
                    yield break;
                }
                else
                {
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
    }

    /// <summary>
    /// On success, balance and play_count replace the local credit and game count. A "message" of
    /// expired returns to Login; any other failure, or a parse exception, returns to Lobby.
    /// </summary>
    void OnGetServerdataComplete(string json)
    {
        Debug.Log("server data response.." + json);

        try
        {
            SimpleJSON.JSONNode response = SimpleJSON.JSON.Parse(json);

            if (response["success"].AsBool)
            {
                gameData.playerCredit = response["balance"].AsFloat;
                gameData.gameCount = response["play_count"];
            }
            else
            {
                if (response["message"] == "expired")
                {
                    sessionExpired();
                }
                else
                {
                    closeThisGame();
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            closeThisGame();
        }
    }
    void OnGetServerdataError(string error)
    {

        Debug.Log("big error....." + error);
        closeThisGame();

    }


    /// <summary>
    /// Same teardown as closeThisGame, but it loads Login. isClosingGame is set first, so repeat
    /// calls and the close event are ignored. Handlers are detached before closing, and socket is
    /// set to null so Update stops pumping.
    /// </summary>
    public async void sessionExpired()
    {
        if (isClosingGame) return;
        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");

 
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        CancelInvoke();
        StopAllCoroutines();

        if (AudioManager.Instance != null)
            AudioManager.Instance.StopSFX();

 
        if (socket != null)
        {
            try
            {
                socket.OnOpen -= SocketOnConnect;
                socket.OnMessage -= SocketData;
                socket.OnError -= SocketIoError;
                socket.OnClose -= SocketOnClose;

                if (socket.State == WebSocketState.Open)
                    await socket.Close();
            }
            catch (Exception e)
            {
                Debug.LogWarning("Socket close error: " + e.Message);
            }
            socket = null;
        }

        SceneManager.LoadScene("Login");
    }
    public void exitButton_clicked()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        closeThisGame();
    }
    /// <summary>
    /// Unsubscribes ticks, cancels Invoke calls and coroutines, stops sound and closes the socket
    /// with its handlers detached before loading Lobby. The isClosingGame check lets only the first
    /// call run.
    /// </summary>
    public async void closeThisGame()
    {
        if (isClosingGame) return;
        isClosingGame = true;

        Debug.Log("Closing jeeto rashi Game...");

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        CancelInvoke();
        StopAllCoroutines();

        if (AudioManager.Instance != null)
            AudioManager.Instance.StopSFX();

        if (socket != null)
        {
            try
            {
                socket.OnOpen -= SocketOnConnect;
                socket.OnMessage -= SocketData;
                socket.OnError -= SocketIoError;
                socket.OnClose -= SocketOnClose;

                if (socket.State == WebSocketState.Open)
                    await socket.Close();
            }
            catch (Exception e)
            {
                Debug.LogWarning("Socket close error: " + e.Message);
            }
            socket = null;
        }

        SceneManager.LoadScene("Lobby");
    }


}
