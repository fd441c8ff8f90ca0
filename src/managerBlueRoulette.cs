/*
 * Runs one roulette table screen against a game server. Server JSON messages arrive over a
 * WebSocket and are only handled when Update pumps the queue; SocketData then sends them to the
 * handlers for initial sync, round start, win result and bet confirmation. Timer ticks from
 * TimeManager drive the betting phases: bets are sent at 10 seconds and the wheel spins at 0. When
 * the spin completes, the code plays the result effects and refreshes the balance over HTTP. All
 * round state (credit, stakes, flags, win number, history) lives in the static gameData, which
 * Awake resets before Start connects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using DG.Tweening;
using NativeWebSocket;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene component whose Unity callbacks Awake, Start, Update and OnDestroy frame the connection's
/// lifetime; public methods are the entry points for the table buttons and the wheel.
/// </summary>
public class managerBlueRoulette : MonoBehaviour
{
    public TMP_Text balanceTxt;
    public TMP_Text playerTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text msgTxt;
    /// <summary>
    /// Filled and coloured by DisplayFinalWinNumber, and emptied again by rotateWheel when the next
    /// spin starts.
    /// </summary>
    public TMP_Text finalWinNoTxt;
    /// <summary>
    /// Written only in EnableBetPosClicks, from the game name and gameData.gameCount.
    /// </summary>
    public TMP_Text handIdTxt;
    public BonusPopupAnimator bonusPopup;

    public GameObject Rules;
    /// <summary>
    /// Every bet spot. Index i lines up with gameData.betArray[i] in storeRebetDatas and
    /// PrevButtonClick, and with the order of bet_values sent to the server.
    /// </summary>
    public Button[] BetPosButtons;
    /// <summary>
    /// Indexed by wheel number. SendValues reads entries 0 to 36 and HighLightWinningPos reads the
    /// entry at the win number, so at least 37 entries are required.
    /// </summary>
    public Button[] TablePositions;
    /// <summary>
    /// Only enabled, disabled and unhighlighted here; no stake sum or payload reads them.
    /// </summary>
    public Button[] NeighbourPositions;
    /// <summary>
    /// Entry 8 is handled apart in changeButtonInteractables: it is active only while a stake is on
    /// the table.
    /// </summary>
    public RouletteCoin[] Coins;

    public BlueRouletteWheel wheelSpinner;
    public RouletteCoinSelectionManager coinSelectionManagerClass;
    public RouletteHistoryManager Historymanager;
    public popupMessage Popupmsg;

    public Button RemoveButton;
    public Button DoubleButton;
    public Button RepeatButton;
    public Button ClearButton;
    public Button RulesButton;
    public Button CloseButton;

    public GameObject coinFlyAnim;
    public GameObject networkErrorMsg;

    /// <summary>
    /// blackNo and redNo split 1 to 36 between them, and 0 is in neither. Zero is handled first as
    /// green wherever these are searched (text colour and colour sound).
    /// </summary>
    private int[] blackNo = new int[]
    {
        2, 4, 6, 8, 10, 11, 13, 15, 17, 20,
        22, 24, 26, 28, 29, 31, 33, 35
    };

    private int[] redNo = new int[]
    {
        1, 3, 5, 7, 9, 12, 14, 16, 18, 19,
        21, 23, 25, 27, 30, 32, 34, 36
    };

    [Header("SERVER")]
    public string serverIP = "roulette-server.example";
    public int serverPort = 25009;

    /// <summary>
    /// Created once in SocketConnect. Only sessionExpired and closeThisGame set it back to null,
    /// which also stops Update from pumping it.
    /// </summary>
    private WebSocket socket;
    /// <summary>
    /// Set by sessionExpired or closeThisGame so that leaving runs only once. It also silences
    /// showNetworkError and the close handler during that exit.
    /// </summary>
    private bool isClosingGame = false;
    /// <summary>
    /// Set first thing in OnDestroy; SocketData then drops any message still dispatched.
    /// </summary>
    private bool isDestroyed = false;

    [SerializeField] private TMP_Text timerTxt;
    public Image timerFillImage;
    public GameObject clock;

    /// <summary>
    /// Last whole second reported by the timer event, or TimeManager's RemainingTime at initial
    /// sync. OnTimerSecondChanged compares it against exact values.
    /// </summary>
    private float remainingTime;
    /// <summary>
    /// Denominator of the timer fill. For example, 20 seconds left of 40 gives a fill of 0.5.
    /// </summary>
    public int totalTime = 40;
    /// <summary>
    /// Resets the per-round flags and allocates the arrays before Start connects. betArray holds
    /// 36*4+12 = 156 entries and storeRebetDatas writes one per BetPosButtons entry, so there must
    /// be no more than 156 spots. historyWinNo has 12 slots, and ReadHistory caps its copy at that
    /// length.
    /// </summary>
    void Awake()
    {
        playerTxt.text = gameData.playerName;
        balanceTxt.text = "" + gameData.playerCredit;
        timerTxt.text = "00";
        timerFillImage.fillAmount = 1f;
        clock.SetActive(false);
        coinFlyAnim.SetActive(false);
        networkErrorMsg.SetActive(false);
        msgTxt.text = "";
        finalWinNoTxt.text = "";
        // 2 is also the value changeButtonInteractables restores when the coin value has dropped
        // to 0.
        gameData.coinValue = 2;
        gameData.betSend = false;
        gameData.betAccepted = false;
        gameData.winReceived = false;
        gameData.betArray = new int[36 * 4 + 12];
        gameData.historyWinNo = new int[12];
    }

    /// <summary>
    /// Sets up the table with every betting control locked before connecting, so nothing can be
    /// staked until the server's timing arrives.
    /// </summary>
    async void Start()
    {
        BlueRouletteInitialScene();
        CloseButton.interactable = true;
        await SocketConnect();
    }

    /// <summary>
    /// Subscribed to TimeManager's OnSecondChanged in HandleInitialStart and HandleStartTimer. The
    /// switch matches exact second values, so each phase fires only on the tick that lands on that
    /// value.
    /// </summary>
    private void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = seconds.ToString("00");
        remainingTime = seconds;

        // Clamped so times outside 0 to totalTime still give a valid fill. For example, 50 of 40
        // becomes 1 and a negative value becomes 0.
        timerFillImage.fillAmount = Mathf.Clamp01(remainingTime / totalTime);

        switch (remainingTime)
        {
            // Betting closes here: controls are locked, and the stake is sent once if there is
            // one. betSend stops a second send in the same round; newRoundStart clears it.
            case 10f:
                AudioManager.Instance.Play_RouletteNoMoreBetSound();
                Popupmsg.showMessage("nomorebet");
                if (gameData.totalBet > 0)
                {
                    // Close is blocked only while a stake is committed. PlayWinPosColourSound or
                    // enableBettingConditions turns it back on.
                    CloseButton.interactable = false;
                }
                showInitialInteractables();
                if (gameData.totalBet > 0 && gameData.betSend == false)
                {
                    SendValues();
                }
                break;

            case 5f:

                break;

            // If the result has already arrived, the wheel spins at once. Otherwise there is one
            // more check 2 seconds later, and if the result is still missing the network error is
            // shown.
            case 0f:
                if (gameData.winReceived == false)
                {
                    Invoke("waitAndThenCheckRotate", 2f);
                }
                else if (gameData.winReceived == true)
                {
                    rotateWheel();
                }
                break;
            case 15f:
                AudioManager.Instance.Play_RouletteLastChanceSound();
                Popupmsg.showMessage("lastcall");
                break;
            default:
                break;
        }

        // Color 
        if (remainingTime > 15f)
        {
            timerFillImage.color = new Color32(49, 255, 0, 163);
        }
        if (remainingTime <= 15f && remainingTime > 5f)
        {
            timerFillImage.color = new Color32(244, 250, 0, 163);
        }
        if (remainingTime <= 5f && remainingTime >= 0f)
        {
            timerFillImage.color = new Color32(255, 0, 0, 163);
        }
    }

    /// <summary>
    /// One-shot recheck scheduled by the 0-second tick. It either spins the wheel with the late
    /// result or treats the missing result as a lost connection.
    /// </summary>
    private void waitAndThenCheckRotate()
    {
        CancelInvoke("waitAndThenCheckRotate");
        if (gameData.winReceived == false)
        {
            showNetworkError();
        }
        else
        {
            rotateWheel();
        }
    }

    /// <summary>
    /// The handlers are attached before Connect, so the open event can immediately send the
    /// initial_start message.
    /// </summary>
    private async Task SocketConnect()
    {
        string serverURL = "ws://" + serverIP + ":" + serverPort;
        Debug.Log("Connecting to: " + serverURL);

        socket = new WebSocket(serverURL);

        socket.OnOpen += SocketOnConnect;
        socket.OnMessage += SocketData;
        socket.OnError += SocketIoError;
        socket.OnClose += SocketOnClose;

        await socket.Connect();
    }

    /// <summary>
    /// The first thing sent after opening is the initial_start handshake; the server's reply goes
    /// to HandleInitialStart.
    /// </summary>
    private void SocketOnConnect()
    {
        Debug.Log("WebSocket Connected");
        SendInitialStart();
    }

    /// <summary>
    /// Identifies the session to the server using the game key, player, agent and stock ids from
    /// gameData.
    /// </summary>
    private async void SendInitialStart()
    {
        JSONObject initialData = new JSONObject();
        initialData["purpose"] = "initial_start";
        initialData["game_key"] = gameData.gameKey;
        initialData["player_id"] = gameData.playerId;
        initialData["agent_id"] = gameData.gameAgent;
        initialData["stock_id"] = gameData.gameStockey;

        string json = initialData.ToString();

        Debug.Log("SEND: " + json);
        await socket.SendText(json);
    }

    /// <summary>
    /// Called while Update runs DispatchMessageQueue. It routes on the message's type field, and
    /// values with no case are ignored. Exceptions from parsing or from a handler are logged and
    /// not rethrown, so one bad message does not stop later ones.
    /// </summary>
    private void SocketData(byte[] data)
    {
        if (isDestroyed)
            return;
        string msg = Encoding.UTF8.GetString(data);
        Debug.Log("RECEIVED: " + msg);

        try
        {
            JSONNode response = JSON.Parse(msg);

            if (response == null)
            {
                Debug.Log("Invalid JSON received");
                return;
            }

            // The key is read exactly as written here and must match the server's field name
            // character for character.
            string status = response["messsage"];
            switch (status)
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
                // The confirmation popup is delayed 1.5 seconds. The stakes are copied as repeat
                // data only on this confirmation, so Repeat restores bets the server acknowledged.
                case "bet_placed":
                    Invoke("ShowBetAcceptedMessage", 1.5f);
                    storeRebetDatas();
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
        CancelInvoke("ShowBetAcceptedMessage");
        Popupmsg.showMessage("betok");
    }
    /// <summary>
    /// Syncs the clock and rests the wheel on the last win, or on 0 when win_no is -1. It then
    /// loads history and picks the joining phase from the time left. Traces: 3 seconds gives "wait"
    /// and no timer subscription, so nothing follows until start_timer. 20 gives placebet with
    /// betting on. 13 or 12 gives lastcall with betting on. 15 gives betting on with no popup. 11
    /// matches no branch and stays locked. 7 gives nomorebet.
    /// </summary>
    private void HandleInitialStart(JSONNode response)
    {
        long serverNow = response["currentServerTimeStamp"];
        long nextDraw = response["nextDrawTimeStamp"];
        TimeManager.Instance.SyncClock(serverNow, nextDraw, 0);

        gameData.winNumber = response["win_no"];

        if (gameData.winNumber != -1)
        {
            wheelSpinner.SetWheelPosition(gameData.winNumber);
        }
        else {
            wheelSpinner.SetWheelPosition(0);
        }
        ReadHistory(response);
        showHistory();
        // Read after SyncClock so it reflects the server timestamps just applied.
        remainingTime = TimeManager.Instance.RemainingTime;

        if (remainingTime < 5)
        {
            Popupmsg.showMessage("wait");
            clock.SetActive(false);
        }
        else
        {
            clock.SetActive(true);
            TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

            if (remainingTime >= 12)
            {
                if (remainingTime != 15)
                {
                    if (remainingTime > 16)
                    {
                        AudioManager.Instance.Play_RoulettePlaceYourBetSound();
                        Popupmsg.showMessage("placebet");
                    }
                    if (remainingTime < 15)
                    {

                        AudioManager.Instance.Play_RouletteLastChanceSound();
                        Popupmsg.showMessage("lastcall");
                    }
                }
                enableBettingConditions();
            }
            else if (remainingTime < 10 && remainingTime >= 5)
            {
                AudioManager.Instance.Play_RouletteNoMoreBetSound();
                Popupmsg.showMessage("nomorebet");
            }

        }

    }

    /// <summary>
    /// A new round starts here. The handler is removed before it is added again, so it stays
    /// registered once even if it was already subscribed. newRoundStart then clears the stakes and
    /// reopens betting.
    /// </summary>
    private void HandleStartTimer(JSONNode response)
    {
        Debug.Log("START TIMER RECEIVED");
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }
        clock.SetActive(true);
        long serverNow = response["currentServerTimeStamp"];
        long nextDraw = response["nextDrawTimeStamp"];

        TimeManager.Instance.SyncClock(serverNow, nextDraw, 0);
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;
        ReadHistory(response);
        showHistory();
        newRoundStart();
    }

    /// <summary>
    /// Returns without changes when history is absent. It copies at most 12 entries. If 5 arrive,
    /// slots 0 to 4 are overwritten and slots 5 to 11 keep their earlier values.
    /// </summary>
    private void ReadHistory(JSONNode response)
    {
        JSONNode history = response["history"];
        if (history == null) return;

        int count = Mathf.Min(history.Count, gameData.historyWinNo.Length);

        for (int i = 0; i < count; i++)
            gameData.historyWinNo[i] = history[i].AsInt;
    }

    /// <summary>
    /// Only stores the result; the spin starts from the 0-second tick or its recheck. The win is
    /// not added to credit here but in WheelRotationCompleted. totalBet is replaced by the server's
    /// figure.
    /// </summary>
    private void HandleRollNumber(JSONNode response)
    {
        gameData.winReceived = true;
        int num = response["numb"];
        gameData.winNumber = num;
        gameData.winAmount = response["win_amount"].AsInt;
        gameData.totalBet = response["total_bet"];
        gameData.bonus = response["bonus"];
        Debug.Log("ROLL NUMBER = " + num + " | WIN = " + gameData.winAmount + " | BET = " + gameData.totalBet);
        ReadHistory(response);
    }

    /// <summary>
    /// Sets betSend first so the 10-second tick cannot send twice. It clears winReceived and
    /// winNumber so the 0-second tick waits for this round's result. bet_values holds one stake per
    /// spot in BetPosButtons order. win_values holds, for each number 0 to 36, what the table would
    /// pay if that number won. If the socket is not open, nothing is sent, but betSend stays true.
    /// </summary>
    public async void SendValues()
    {
        try
        {
            gameData.betSend = true;
            gameData.winReceived = false;
            gameData.winNumber = -1;
            JSONObject initialData = new JSONObject();
            initialData["purpose"] = "values";
            initialData["uniqid"] = gameData.gameCount;
            initialData["dev"] = gameData.gameType;

            initialData["total_bet"] = gameData.totalBet;
            initialData["current_balance"] = gameData.playerCredit;

            JSONArray betValuesArray = new JSONArray();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                BlueRouletteBetPos tableBet = BetPosButtons[i].GetComponent<BlueRouletteBetPos>();
                    betValuesArray.Add(tableBet.BetVal);
            }
            initialData["bet_values"] = betValuesArray;

            JSONArray winValuesArray = new JSONArray();
            for (int i = 0; i <= 36; i++)
            {
                // Requires TablePositions entries 0 to 36 to carry a BlueRouletteBetPos.
                winValuesArray[i] = winValueAtPos(TablePositions[i].GetComponent<BlueRouletteBetPos>());
            }
            initialData["win_values"] = winValuesArray;
            initialData["player_id"] = gameData.playerId;
            initialData["agent_id"] = gameData.gameAgent;
            initialData["stock_id"] = gameData.gameStockey;

            if (socket != null && socket.State == WebSocketState.Open)
            {
                string json = initialData.ToString();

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

    /// <summary>
    /// Any socket error goes through the same path as a lost connection, and that path also closes
    /// the socket.
    /// </summary>
    private void SocketIoError(string error)
    {
        Debug.Log("WebSocket IO Error: " + error);
        showNetworkError();
    }

    /// <summary>
    /// A close during an intentional exit is only logged; any other close is treated as a network
    /// failure.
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
    /// Unsubscribes from the timer so no later phase can fire, locks the table, shows the error
    /// panel and closes the socket. Nothing here tries to reconnect.
    /// </summary>
    void showNetworkError()
    {
        if (isClosingGame) return;

        AudioManager.Instance.StopSFX();

        // Stop timer
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        // Lock gameplay UI
        showInitialInteractables();

        // Show error
        if (networkErrorMsg != null)
        {
            networkErrorMsg.SetActive(true);
        }

        CloseSocket();
    }
    /// <summary>
    /// Queued socket events are only delivered here, on the main thread, once per frame.
    /// </summary>
    void Update()
    {
        if (socket != null)
        {
            socket.DispatchMessageQueue();
        }
    }
    /// <summary>
    /// Handlers are removed before Close, so this close does not come back through SocketOnClose
    /// into showNetworkError. The reference is kept, so Update keeps pumping the closed socket.
    /// </summary>
    public async void CloseSocket()
    {
        if (socket == null)
            return;

        try
        {
            // REMOVE EVENT LISTENERS FIRST
            socket.OnOpen -= SocketOnConnect;
            socket.OnMessage -= SocketData;
            socket.OnError -= SocketIoError;
            socket.OnClose -= SocketOnClose;

            // ONLY close if connected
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
    /// isDestroyed is set first so that SocketData ignores anything dispatched while the rest of
    /// the cleanup runs. CancelInvoke drops every pending delayed call, such as the spin recheck or
    /// the server refresh.
    /// </summary>
    private async void OnDestroy()
    {
        isDestroyed = true;

        Debug.Log("managerBlueRoulette OnDestroy");

        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        CancelInvoke();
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
    /// Hides the rules, selects the default coin, clears every spot, draws the totals and locks all
    /// controls until the server reports the timing.
    /// </summary>
    void BlueRouletteInitialScene()
    {
        Rules.SetActive(false);

        // coin selection

        DefaultCoinSelected(gameData.coinValue);

        ResetBetPosValues();

        UpdateScoreBoard();

        showInitialInteractables();
    }
    /// <summary>
    /// Cancels any pending hide so that a new message gets its full 1.5 seconds on screen.
    /// </summary>
    public void ShowMessage(string msg)
    {
        CancelInvoke("HideMessage");
        msgTxt.text = msg;
        msgTxt.gameObject.SetActive(true);
        Invoke("HideMessage", 1.5f);
    }

    void HideMessage()
    {
        msgTxt.text = "";
        msgTxt.gameObject.SetActive(false);
    }

    /// <summary>
    /// With zero or negative credit the spots stay locked, but Rules and Close are still
    /// re-enabled.
    /// </summary>
    void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0)
        {
            ShowMessage("TOP UP YOUR ACCOUNT");
        }
        else
        {
            EnableBetPosClicks();
        }

        RulesButton.enabled = true;
        CloseButton.interactable = true;
    }

    /// <summary>
    /// Through DisableBetPosClicks this also deactivates every coin, disables the Rules button and
    /// hides the rules panel.
    /// </summary>
    void showInitialInteractables()
    {
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        ClearButton.interactable = false;
        RemoveButton.interactable = false;

        DisableBetPosClicks();
    }

    /// <summary>
    /// With a stake, Double, Clear and Remove are on and Repeat is off. Without one, Repeat is on
    /// only if the previous round's total is affordable; for example, a previous total of 50 with
    /// 40 credit leaves Repeat off.
    /// </summary>
    void changeButtonInteractables()
    {
        if (gameData.totalBet > 0)
        {
            DoubleButton.interactable = true;
            RepeatButton.interactable = false;
            ClearButton.interactable = true;
            RemoveButton.interactable = true;

            Coins[8].setActive();
        }
        else
        {
            DoubleButton.interactable = false;
            RepeatButton.interactable = false;
            ClearButton.interactable = false;
            RemoveButton.interactable = false;

            Coins[8].setDeActive();

            if (gameData.coinValue == 0)
            {
                gameData.coinValue = 2;
                DefaultCoinSelected(gameData.coinValue);
            }

            if (gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit)
            {
                RepeatButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Empty text stands in for zero bet and zero win. Win and balance show two decimals.
    /// </summary>
    void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0)
        {
            totalBetTxt.text = "" + gameData.totalBet;
        }
        else
        {
            totalBetTxt.text = "";
        }
        if (gameData.winAmount > 0)
        {
            totalWinTxt.text = "You Won " + gameData.winAmount.ToString("0.00");
        }
        else
        {
            totalWinTxt.text = "";
        }
        balanceTxt.text = "" + gameData.playerCredit.ToString("0.00");
    }

    void ResetBetPosValues()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<BlueRouletteBetPos>().resetValues();
        }
    }
    void showHistory()
    {
        Historymanager.SetHistory(gameData.historyWinNo);
    }
    /// <summary>
    /// Turns off and unhighlights every spot and neighbour, deactivates all coins, and closes the
    /// rules.
    /// </summary>
    void DisableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;

            BetPosButtons[i].GetComponent<BlueRouletteBetPos>().Highlight(false);
        }

        for (int i = 0; i < NeighbourPositions.Length; i++)
        {
            NeighbourPositions[i].interactable = false;

            NeighbourPositions[i].GetComponent<BlueNeighbourBetPos>().Highlight(false);
        }

        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }

        RulesButton.enabled = false;

        hideRules();
    }

    /// <summary>
    /// Sets the hand id for the two known game names, enables spots, neighbours and coins, and then
    /// lets changeButtonInteractables refine the buttons and coin 8.
    /// </summary>
    void EnableBetPosClicks()
    {
        if (gameData.gameName == "BlueRoulette")
        {
            handIdTxt.text = "R16" + gameData.gameCount;
        }
        if (gameData.gameName == "GreenRoulette")
        {
            handIdTxt.text = "R15" + gameData.gameCount;
        }
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = true;
        }

        for (int i = 0; i < NeighbourPositions.Length; i++)
        {
            NeighbourPositions[i].interactable = true;
        }

        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setActive();
        }
        changeButtonInteractables();
        
    }

    /// <summary>
    /// Stores the value and lets the selection manager show its default coin.
    /// </summary>
    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }

    /// <summary>
    /// A positive coin value adds a chip. A coin value of 0 removes the whole stake on that spot
    /// instead. The add needs enough credit, room under the spot's maximum, and a coin at least the
    /// spot's minimum. For example, with max 100 and coin 5, a stake of 95 is accepted but 98 is
    /// rejected, with no message shown.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            BlueRouletteBetPos BetPosClass = betposbutton.GetComponent<BlueRouletteBetPos>();

            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue &&
                   BetPosClass.BetVal + gameData.coinValue <= BetPosClass.MaxBetVal &&
                    gameData.coinValue >= BetPosClass.MinBetVal)
                {
                    AudioManager.Instance.S2WPro_PlayChipPlacingSound();

                    // Credit is taken locally at once; the server sees the reduced balance as
                    // current_balance when the bet is sent.
                    gameData.playerCredit -= gameData.coinValue;

                    gameData.totalBet += gameData.coinValue;

                    addValuesInBetPos(BetPosClass);
                }
                else
                {
                    if (gameData.playerCredit < gameData.coinValue)
                    {
                        ShowMessage("TOP UP YOUR ACCOUNT");
                    }
                    else if (gameData.coinValue < BetPosClass.MinBetVal)
                    {
                        Popupmsg.showMessage("minimum10");
                    }
                }
            }
            else if (BetPosClass.BetVal > 0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                clearValuesInBetPos(betposbutton);
            }

        }
    }

    void addValuesInBetPos(BlueRouletteBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();

    }

    /// <summary>
    /// Refunds the spot's entire stake to credit and removes it from the total.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            BlueRouletteBetPos betpos = betposbutton.GetComponent<BlueRouletteBetPos>();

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
    /// Refunds every spot. It does nothing when the total is 0.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.S2WPro_PlayChipRemovalSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                BlueRouletteBetPos betpos = BetPosButtons[i].GetComponent<BlueRouletteBetPos>();

                gameData.playerCredit += betpos.BetVal;
                gameData.totalBet -= betpos.BetVal;

                betpos.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Removes up to one coin's worth from the spot; the amount is decided in reduceValuesInBetPos.
    /// </summary>
    public void RemoveBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            BlueRouletteBetPos betpos = betposbutton.GetComponent<BlueRouletteBetPos>();

            if (betpos.BetVal > 0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();

                reduceValuesInBetPos(betpos);
            }
        }
    }

    /// <summary>
    /// Removes one coin or whatever is left. For example, with coin 10, a stake of 4 is refunded in
    /// full down to 0, while a stake of 25 is refunded 10 and leaves 15.
    /// </summary>
    void reduceValuesInBetPos(BlueRouletteBetPos betpos)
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
    /// Needs credit of at least the whole current total. Spots above half their maximum are
    /// skipped; for example, with max 100 a stake of 60 stays and a stake of 50 becomes 100.
    /// Skipped spots mean less is deducted.
    /// </summary>
    public void DoubleButtonClick()
    {
        if (gameData.totalBet > 0 && gameData.playerCredit >= gameData.totalBet)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                BlueRouletteBetPos betpos = BetPosButtons[i].GetComponent<BlueRouletteBetPos>();
                if (betpos.BetVal <= (betpos.MaxBetVal / 2) && betpos.BetVal != 0)
                {
                    gameData.playerCredit -= betpos.BetVal;
                    gameData.totalBet += betpos.BetVal;
                    betpos.addValue(betpos.BetVal);
                }
            }
        }
        else if (gameData.playerCredit < gameData.totalBet)
        {
            ShowMessage("TOP UP YOUR ACCOUNT");
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

/// <summary>
/// Adds each related spot's stake times its payout. For example, stakes of 10 and 5 with payouts 36
/// and 2 give 370.
/// </summary>
private int winValueAtPos(BlueRouletteBetPos betpos)
{
    int winValueReturned = 0;

    for (int i = 0; i < betpos.relatives.Length; i++)
    {
        winValueReturned += betpos.relatives[i].BetVal * betpos.relatives[i].payout;
    }

    return winValueReturned;
}
/// <summary>
/// Copies the stake of every spot into betArray by index and remembers the total for Repeat.
/// </summary>
void storeRebetDatas()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BlueRouletteBetPos betpos = BetPosButtons[i].GetComponent<BlueRouletteBetPos>();
            gameData.betArray[i] = betpos.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    /// <summary>
    /// Works only on an empty table with an affordable previous total. It restores each spot from
    /// betArray and then deducts the stored total once.
    /// </summary>
    public void PrevButtonClick()
    {
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                BlueRouletteBetPos betpos = BetPosButtons[i].GetComponent<BlueRouletteBetPos>();

                betpos.setValuesTo(gameData.betArray[i]);
            }
            gameData.playerCredit -= gameData.previousBetAmount;

            gameData.totalBet = gameData.previousBetAmount;

            UpdateScoreBoard();
            changeButtonInteractables();

        }
    }

    /// <summary>
    /// Hides the clock and spins to the stored result; the number text is emptied until
    /// DisplayFinalWinNumber fills it.
    /// </summary>
    public void rotateWheel()
    {
        clock.SetActive(false);

        wheelSpinner.SpinToNumber(gameData.winNumber);

        finalWinNoTxt.text = "";
    }
    /// <summary>
    /// Uses the win number directly as the TablePositions index.
    /// </summary>
    void HighLightWinningPos()
    {
        TablePositions[gameData.winNumber].GetComponent<BlueRouletteBetPos>().showWinmarker();
    }
    /// <summary>
    /// The colour follows the fixed lists: green for 0, white for the black list, red for the red
    /// list.
    /// </summary>
    void DisplayFinalWinNumber()
    {
        finalWinNoTxt.text = "" + gameData.winNumber;
        if (gameData.winNumber == 0)
        {
            finalWinNoTxt.color = Color.green;
        }
        else if (Array.Exists(blackNo, x => x == gameData.winNumber))
        {
            finalWinNoTxt.color = Color.white;
        }
        else if (Array.Exists(redNo, x => x == gameData.winNumber))
        {
            finalWinNoTxt.color = Color.red;
        }
    }
    /// <summary>
    /// Adds the win to credit locally. Balance text is not refreshed here; on a win
    /// delayedCallAfterWin refreshes it, and otherwise it waits for the next UpdateScoreBoard.
    /// </summary>
    public void WheelRotationCompleted()
    {
        gameData.playerCredit += gameData.winAmount;

        HighLightWinningPos();

        DisplayFinalWinNumber();

        showHistory();

        PlayWinPosSound();

        // A win is shown with its effects in delayedCallAfterWin; a loss shows none.
        totalWinTxt.text = "";
    }

    /// <summary>
    /// Announces the number now and its colour 1.5 seconds later.
    /// </summary>
    void PlayWinPosSound()
    {
        AudioManager.Instance.Play_RouletteWinNumberPos(gameData.winNumber);

        Invoke("PlayWinPosColourSound", 1.5f);
    }
    /// <summary>
    /// The colour sound comes first. The bonus popup appears only above 1, the value newRoundStart
    /// resets. Win effects follow after 1.5 seconds, Close is re-enabled, and the server refresh
    /// runs after 2 seconds.
    /// </summary>
    void PlayWinPosColourSound()
    {
        CancelInvoke("PlayWinPosColourSound");
        if (gameData.winNumber == 0)
        {
            AudioManager.Instance.Play_RouletteColour(1);
        }
        else if (Array.Exists(blackNo, x => x == gameData.winNumber))
        {
            AudioManager.Instance.Play_RouletteColour(2);
        }
        else if (Array.Exists(redNo, x => x == gameData.winNumber))
        {
            AudioManager.Instance.Play_RouletteColour(3);
        }
        if (gameData.bonus > 1)
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }
        if (gameData.winAmount > 0)
        {
            Invoke("delayedCallAfterWin", 1.5f);
        }
        CloseButton.interactable = true;
        Invoke("serverDataUpdate", 2f);
    }


    /// <summary>
    /// Plays the win animation, vibration and sound, then redraws the totals, including the
    /// credited balance.
    /// </summary>
    void delayedCallAfterWin()
    {
        coinFlyAnim.SetActive(true);
        CancelInvoke("delayedCallAfterWin");
        AudioManager.Instance.VibratePhone();
        AudioManager.Instance.Play_RouletteYouWinSound();
        UpdateScoreBoard();
    }

    /// <summary>
    /// Runs the HTTP refresh as a coroutine so the waits between retries do not block the frame.
    /// </summary>
    void serverDataUpdate()
    {
        CancelInvoke("serverDataUpdate");
        StartCoroutine(getServerdata());
    }

    /// <summary>
    /// Makes up to three POST attempts, 1 second apart. The first success is parsed and stops the
    /// loop; the third failure closes the game. The auth header name is taken from gameData.
    /// </summary>
    public IEnumerator getServerdata()
    {
        int retries = 3; // number of retry attempts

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
                    break;
                }
                else
                {
                    retries--;

                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning($"Error: {request.error}");
                    Debug.LogWarning($"Response: {request.downloadHandler.text}");

                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(1f); // small delay before retry
                    }
                    else
                    {
                        OnGetServerdataError(request.error);
                    }
                }
            }
        }
    }
    /// <summary>
    /// On success the server's balance replaces the locally computed credit, and play_count becomes
    /// the new game count used for the hand id and uniqid. A refusal with message "expired" returns
    /// to login. Any other refusal, or a parse exception, returns to the lobby.
    /// </summary>
    void OnGetServerdataComplete(string json)
    {
        Debug.Log("server data response.." + json);
        try
        {
            JSONNode response = JSON.Parse(json);
            if (response["success"].AsBool == true)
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
    /// Clears every per-round flag and figure, resets bonus to 1, empties the spots and reopens
    /// betting.
    /// </summary>
    void newRoundStart()
    {
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;
        gameData.winAmount = 0;
        gameData.totalBet = 0;
        gameData.bonus = 1;

        bonusPopup.HideBonus();

        UpdateScoreBoard();
        ResetBetPosValues();
        AudioManager.Instance.Play_RoulettePlaceYourBetSound();

        Popupmsg.showMessage("placebet");

        enableBettingConditions();
    }

    public void showRules()
    {
        Rules.SetActive(true);
    }
    public void hideRules()
    {
        Rules.SetActive(false);
    }

    /// <summary>
    /// Same shutdown as closeThisGame but loads Login. Both share the isClosingGame guard, so
    /// whichever is called first decides the scene.
    /// </summary>
    public async void sessionExpired()
    {
        if (isClosingGame) return;
        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");
        // Say Goodbye to timer
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        // Stop coroutines
        CancelInvoke();
        StopAllCoroutines();

        // Stop sound
        if (AudioManager.Instance != null)
            AudioManager.Instance.StopSFX();

        // Stop connection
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

            // Dropping the reference stops Update from pumping the socket.
            socket = null;
        }

        SceneManager.LoadScene("Login");
    }


    public void exitButton_clicked()
    {
        closeThisGame();
    }
    /// <summary>
    /// Unsubscribes the timer, cancels delayed calls and coroutines, silences sound and closes the
    /// socket before leaving for Lobby.
    /// </summary>
    public async void closeThisGame()
    {
        if (isClosingGame) return;
        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");
        // Say Goodbye to timer
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        // Stop coroutines
        CancelInvoke();
        StopAllCoroutines();

        // Stop sound
        if (AudioManager.Instance != null)
            AudioManager.Instance.StopSFX();

        // Stop connection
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
