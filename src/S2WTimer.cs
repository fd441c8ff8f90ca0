/*
 * Runs the client side of a timed ten-position wheel betting round. It connects to the game server
 * over a WebSocket, reads the server's JSON messages and keeps round state in the shared gameData.
 * The "initial_start" and "start_timer" messages sync TimeManager's clock and subscribe
 * OnTimerSecondChanged. That handler plays the last-call cue at ten seconds, closes betting and
 * sends the stake at five, and spins the wheel at zero. Bet controls move credit from playerCredit
 * into totalBet and into each position's BetVal. The win message feeds the spinner;
 * WheelRotationCompleted then pays out, shows popups and refreshes the balance over HTTP. Leaving
 * or an expired session unhooks socket and timer, then loads another scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using NativeWebSocket;
using System.Threading.Tasks;
using System.Text;
using TMPro;
using SimpleJSON;
using DG.Tweening;
using System.Collections;
using UnityEngine.Networking;

public class S2WTimer : MonoBehaviour
{
    public TMP_Text balanceTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    /// <summary>
    /// Each button carries an S2WTimerBetPos component. A button's index is also the wheel number:
    /// HighLightWinningPos indexes this array by winNumber, and the odd/even shortcuts pick buttons
    /// by index parity.
    /// </summary>
    public Button[] BetPosButtons;
    /// <summary>
    /// Chips for choosing the stake unit; DisableBetPosClicks and EnableBetPosClicks switch them
    /// with the bet positions.
    /// </summary>
    public S2WProCoin[] Coins;

    public S2WTimerWheelSpinner wheelSpinner;
    public S2WProCoinSelectionManager coinSelectionManagerClass;

    /// <summary>
    /// Slot i shows gameData.historyWinNo[i], so this array can have no more entries than that
    /// ten-element array. HistorySprites is indexed by the winning number itself.
    /// </summary>
    public GameObject[] HistoryBox;
    public Sprite[] HistorySprites;

    public Button OddButton;
    public Button EvenButton;
    public Button DoubleButton;
    public Button RepeatButton;
    public Button ClearButton;
    public Button CloseButton;
    public Button InfoButton;

    public GameObject wheelBlackHighlight;
    public GameObject wheelRingLight;
    public GameObject s2wloadingBg;
    public GameObject CoinFlow;

    public S2WProWinPopup WinPopupClass;
    public S2WPopupMessage Popupmsg;
    public S2WInfopage infopage;

    public GameObject networkErrorMsg;

    /// <summary>
    /// Null until SocketConnect runs, and set back to null by sessionExpired and closeThisGame.
    /// </summary>
    private WebSocket socket;

    /// <summary>
    /// Set once by sessionExpired or closeThisGame. Later calls to either, and to showNetworkError,
    /// then return at once, and an OnClose is treated as an expected exit.
    /// </summary>
    private bool isClosingGame;
    /// <summary>
    /// Set in OnDestroy so SocketData ignores messages that arrive after the object is gone.
    /// </summary>
    private bool isDestroyed;

    [SerializeField]
    private TMP_Text timerTxt;
    public Image timerFillImage;
    /// <summary>
    /// Seconds left in the current round, as last reported by TimeManager or by
    /// OnTimerSecondChanged.
    /// </summary>
    private float remainingTime;


    //   ------------------------------------------------      SERVER            -----------------------------------------


    [Header("SERVER")]
    public string serverIP = "game-server.example";
    public int serverPort = 25007;
    /// <summary>
    /// Round length in seconds, used only for the timer fill. For example, 30 seconds left gives 1
    /// - 30/40 = 0.25.
    /// </summary>
    public int totalTime = 40;


    /// <summary>
    /// Resets shared round state before Start connects. A historyWinNo entry of -1 marks an empty
    /// slot that showHistory skips; betArray holds one rebet value per position.
    /// </summary>
    void Awake()
    {
        balanceTxt.text = gameData.playerCredit.ToString();
        timerTxt.text = "";
        timerFillImage.fillAmount = 0f;

        networkErrorMsg.SetActive(false);

        gameData.coinValue = 5;
        gameData.bonus = 1;
        gameData.betSend = false;
        gameData.betAccepted = false;
        gameData.winReceived = false;
        gameData.betArray = new int[10];
        gameData.historyWinNo = new int[10];
        Array.Fill(gameData.historyWinNo, -1);
        gameData.historyBonus = new int[10];
    }

    //  -----------------------------------------------   SERVER CONNECTION   -------------------------------------------

    async void Start()
    {
        // Puts the scene into its loading, betting-disabled state before connecting. The loading
        // background is hidden again in SocketOnConnect.
        S2WTimerInitialScene();
        CloseButton.interactable = true;
        await SocketConnect();
    }

    /// <summary>
    /// Subscribed to TimeManager.OnSecondChanged, so it runs once per second while a round is
    /// timed.
    /// </summary>
    void OnTimerSecondChanged(int seconds)
    {
        // The custom format fills digits right to left around the literal colon, so 7 shows as
        // "00:07" and 40 as "00:40".
        timerTxt.text = seconds.ToString("00:00");
        remainingTime = seconds;
        timerFillImage.fillAmount = 1 - (remainingTime / totalTime);

        // ONLY CHECK EXACT SECOND VALUES (0, 5, 10)
        switch (remainingTime)
        {
            case 0: rotateWheel();
                break;
            // Five seconds left closes betting. CloseButton stays locked if a stake is on the
            // table, and the stake is sent only once: betSend is set inside SendValues, so a stake
            // already sent is not sent again.
            case 5:
            {
                AudioManager.Instance.Play_RouletteNoMoreBetSound();
                Popupmsg.showMessage("nomorebet");
                if (gameData.totalBet > 0)
                {
                    CloseButton.interactable = false;
                }
                showInitialInteractables();

                if (gameData.totalBet > 0 && !gameData.betSend)
                {
                    SendValues();
                }
                break;
            }
            case 10:
                AudioManager.Instance.Play_RouletteLastChanceSound();
                Popupmsg.showMessage("lastcall");
                break;
        }
    }

    /// <summary>
    /// Handlers are attached before Connect so that the open event and the first messages reach
    /// them.
    /// </summary>
    async Task SocketConnect()
    {
        string url = $"ws://{serverIP}:{serverPort}";
        Debug.Log("Connecting to: " + url);

        socket = new WebSocket(url);

        socket.OnOpen += SocketOnConnect;
        socket.OnMessage += SocketData;
        socket.OnError += SocketIoError;
        socket.OnClose += SocketOnClose;

        await socket.Connect();
    }

    /// <summary>
    /// First step of the handshake. The server's reply, also tagged "initial_start", is routed by
    /// SocketData to HandleInitialStart.
    /// </summary>
    void SocketOnConnect()
    {
        Debug.Log("WebSocket Connected");
        s2wloadingBg.SetActive(false);
        SendInitialStart();
    }

    async void SendInitialStart()
    {
        JSONObject Jvalue = new JSONObject
        {
            ["purpose"] = "initial_start",
            ["game_key"] = gameData.gameKey,
            ["player_id"] = gameData.playerId,
            ["agent_id"] = gameData.gameAgent,
            ["stock_id"] = gameData.gameStockey
        };

        string msg = Jvalue.ToString();
        Debug.Log("SEND: initial_start");

        await socket.SendText(msg);
    }

    /// <summary>
    /// NativeWebSocket queues incoming frames, and this runs when Update calls
    /// DispatchMessageQueue, so it can touch Unity objects.
    /// </summary>
    void SocketData(byte[] data)
    {
        if (isDestroyed) return;

        string message = System.Text.Encoding.UTF8.GetString(data);
        Debug.Log("RECEIVED: " + message);

        try
        {
            JSONNode response = JSON.Parse(message);
            if (response == null)
            {
                Debug.Log("Invalid JSON received");
                return;
            }

            // The message type is read from the "messsage" key exactly as spelled here. Types not
            // listed in the switch are ignored.
            string messagetype = response["messsage"];

            switch (messagetype)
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

                // The confirmation popup appears after 1.5 seconds. Meanwhile the accepted stake
                // is saved so Repeat can restore it next round.
                case "bet_placed":
                    this.Invoke("ShowBetAcceptedMessage", 1.5f);
                    storeRebetDatas();
                    break;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Socket JSON Error: " + e);
        }
    }

    /// <summary>
    /// Cancelling pending invokes makes sure a queued repeat does not show the popup twice.
    /// </summary>
    void ShowBetAcceptedMessage()
    {
        this.CancelInvoke("ShowBetAcceptedMessage");
        Popupmsg.showMessage("betok");
    }

    /// <summary>
    /// Handles joining mid-round. A win_no of -1 means no result yet, so the wheel rests at 0. With
    /// under one second left it only says "wait" and does not subscribe; the next start_timer does
    /// that. At 7 seconds or more betting opens: over 11 plays "placebet", under 10 plays
    /// "lastcall", so 8 seconds left gives only the last call. From 5 up to 7, or from 1 up to 2,
    /// nothing is shown and betting stays disabled.
    /// </summary>
    void HandleInitialStart(JSONNode response)
    {
        TimeManager.Instance.SyncClock(response["currentServerTimeStamp"].AsLong, response["nextDrawTimeStamp"].AsLong, 0f);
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
        }
        else
        {
            TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;
            if (remainingTime >= 7)  // Betting window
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
                enableBettingConditions();
            }
            else if (remainingTime < 5 && remainingTime >= 2)   // Betting closed
            {
                AudioManager.Instance.Play_RouletteNoMoreBetSound();
                Popupmsg.showMessage("nomorebet");
            }
        }
    }

    /// <summary>
    /// Marks the start of a new round. The handler is removed before it is added again, so repeated
    /// start_timer messages never stack several subscriptions that would each fire every second.
    /// </summary>
    void HandleStartTimer(JSONNode response)
    {
        Debug.Log("START TIMER RECEIVED");

        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }
        gameData.winNumber = response["last_win_no"].AsInt;
        if (gameData.winNumber != -1)
        {
            wheelSpinner.setWheelPosition(gameData.winNumber);
        }
        else
        {
            wheelSpinner.setWheelPosition(0);
        }
        TimeManager.Instance.SyncClock(response["currentServerTimeStamp"].AsLong, response["nextDrawTimeStamp"].AsLong, 0f);
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

        ReadHistory(response);
        showHistory();
        newRoundStart();
    }

    /// <summary>
    /// Copies at most ten entries, by position, into the shared arrays. If "history" is absent,
    /// nothing changes; if it is shorter, later slots keep their old values.
    /// </summary>
    void ReadHistory(JSONNode response)
    {
        JSONNode history = response["history"];
        JSONNode bonusHistory = response["bonusHistory"];
        if (history == null) return;

        int count = Mathf.Min(history.Count, gameData.historyWinNo.Length);

        for (int i = 0; i < count; i++)
        {
            gameData.historyWinNo[i] = history[i].AsInt;
            gameData.historyBonus[i] = bonusHistory[i].AsInt;
        }
    }

    /// <summary>
    /// Stores the server's result and overwrites totalBet with the server's figure. Credit is not
    /// paid here; WheelRotationCompleted adds winAmount after the spin. Summary lists grow only for
    /// rounds with a stake, keyed by gameCount.
    /// </summary>
    void HandleRollNumber(JSONNode response)
    {
        gameData.winReceived = true;
        int winNo = response["numb"].AsInt;
        gameData.winNumber = winNo;
        gameData.bonus = response["bonus"].AsInt;
        gameData.winAmount = response["win_amount"].AsInt;
        gameData.totalBet = response["total_bet"].AsInt;
        Debug.Log("ROLL NUMBER = " + winNo +
                  " | WIN = " + gameData.winAmount +
                  " | BET = " + gameData.totalBet +
                  " | BON = " + gameData.bonus);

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

    //-----------------------------------------------             Send bet values           -----------------------------

    public async void SendValues()
    {
        try
        {
            gameData.betSend = true;
            gameData.winReceived = false;
            gameData.winNumber = -1;

            JSONObject Jvalue = new JSONObject
            {
                ["purpose"] = "values",
                ["uniqid"] = gameData.gameCount,
                ["dev"] = gameData.gameType,
                ["total_bet"] = gameData.totalBet,
                ["current_balance"] = gameData.playerCredit
            };

            // One value per button, in button order, so the server reads index i as wheel number
            // i.
            JSONArray betArray = new JSONArray();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                S2WTimerBetPos betpos = BetPosButtons[i].GetComponent<S2WTimerBetPos>();
                betArray.Add(betpos.BetVal);
            }

            Jvalue["bet_values"] = betArray;
            Jvalue["player_id"] = gameData.playerId;
            Jvalue["agent_id"] = gameData.gameAgent;
            Jvalue["stock_id"] = gameData.gameStockey;

            if (socket != null && socket.State == WebSocketState.Open)
            {
                string message = Jvalue.ToString();
                Debug.Log("Sending values:");
                Debug.Log(message);

                await socket.SendText(message);
            }
            else
            {
                Debug.LogWarning("WebSocket is not connected.");
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("SendValues error: " + e);
        }
    }

    /// <summary>
    /// Every socket error ends the session view through showNetworkError; no reconnect is
    /// attempted.
    /// </summary>
    void SocketIoError(string error)
    {
        Debug.Log("WebSocket IO Error: " + error);
        showNetworkError();
    }

    /// <summary>
    /// A close that arrives after isClosingGame is set is expected. Any other close shows the
    /// network error.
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
    /// Stops the round timer, disables all betting and shows the error panel before closing the
    /// socket. The socket field is left set, so Update keeps dispatching on it.
    /// </summary>
    void showNetworkError()
    {
        if (isClosingGame)
            return;

        AudioManager.Instance.StopSFX();
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }
        showInitialInteractables();

        if (networkErrorMsg != null)
            networkErrorMsg.SetActive(true);

        CloseSocket();
    }

    // Ensure messages are processed
    void Update()
    {
        if (socket != null)
            socket.DispatchMessageQueue();
    }

    /// <summary>
    /// Handlers are removed before closing, so this close does not come back through SocketOnClose
    /// into showNetworkError. Close is awaited only when the socket is open; errors are logged, not
    /// rethrown.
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
                await socket.Close(NativeWebSocket.WebSocketCloseCode.Normal);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("CloseSocket error: " + e.Message);
        }
    }

    /// <summary>
    /// Same unhooking as CloseSocket. In addition, invokes and coroutines are cancelled and the
    /// timer handler is removed, so nothing calls back into a destroyed object.
    /// </summary>
    async void OnDestroy()
    {
        isDestroyed = true;

        Debug.Log("managerBlueRoulette OnDestroy");

        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        this.CancelInvoke();
        StopAllCoroutines();

        if (socket != null)
        {
            socket.OnOpen -= SocketOnConnect;
            socket.OnMessage -= SocketData;
            socket.OnError -= SocketIoError;
            socket.OnClose -= SocketOnClose;

            if (socket.State == WebSocketState.Open)
            {
                await socket.Close(NativeWebSocket.WebSocketCloseCode.Normal);
            }
        }
    }


    //------------------------------------------------------      SERVER CONNECTION LOGIC END...   --------------------------------------

    //---------------------------------------         GAME PLAY LOGIC ------------------------------------------

    //-----------------------------------------           INITIAL UPDATER    -----------------------------------------

    void S2WTimerInitialScene()
    {
        s2wloadingBg.SetActive(true);
        wheelSpinner.setWheelPosition(0);
        wheelBlackHighlight.SetActive(false);
        wheelRingLight.SetActive(false);
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
    }

    /// <summary>
    /// With zero or negative credit, only the "topup" message appears and positions stay disabled;
    /// Info and Close are enabled either way.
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
    /// Disables every bet control. DisableBetPosClicks also deactivates the chips and closes the
    /// info page.
    /// </summary>
    void showInitialInteractables()
    {
        OddButton.interactable = false;
        EvenButton.interactable = false;
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        ClearButton.interactable = false;
        DisableBetPosClicks();
    }

    /// <summary>
    /// Odd and Even are always enabled here. Double and Clear need a stake on the table. Repeat
    /// needs an empty table and a saved previous stake the credit can still cover, for example
    /// previous stake 50 with credit 40 keeps it off.
    /// </summary>
    void changeButtonInteractables()
    {
        if (gameData.totalBet > 0)
        {
            OddButton.interactable = true;
            EvenButton.interactable = true;
            DoubleButton.interactable = true;
            RepeatButton.interactable = false;
            ClearButton.interactable = true;
        }
        else
        {
            OddButton.interactable = true;
            EvenButton.interactable = true;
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
    /// Two-decimal display, for example 25 shows as "25.00". Zero or negative totals show "0.00".
    /// </summary>
    void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0)
        {
            totalBetTxt.text = String.Format("{0:0.00}", gameData.totalBet);
        }
        else
        {
            totalBetTxt.text = "0.00";
        }
        if (gameData.winAmount > 0)
        {
            totalWinTxt.text = String.Format("{0:0.00}", gameData.winAmount);
        }
        else
        {
            totalWinTxt.text = "0.00";
        }
        balanceTxt.text = String.Format("{0:0.00}", gameData.playerCredit);
    }

    void ResetBetPosValues()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<S2WTimerBetPos>().resetValues();
        }
    }

    /// <summary>
    /// Empty slots (-1) are skipped and keep their old display.
    /// </summary>
    void showHistory()
    {
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<S2WProHistoryItem>().setHistory(HistorySprites[gameData.historyWinNo[i]], gameData.historyWinNo[i], gameData.historyBonus[i]);
            }
        }
    }

    void DisableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;
        }
        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }
        InfoButton.interactable = false;
        infopage.closeInfoPage();
    }

    /// <summary>
    /// Enables positions and chips, then sets the action buttons from the current stake.
    /// </summary>
    void EnableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = true;
        }
        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setActive();
        }
        changeButtonInteractables();
        infopage.closeInfoPage();
    }

    /// <summary>
    /// Stores the chip value in gameData before the selection manager applies its default chip.
    /// </summary>
    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }

    /// <summary>
    /// Places one chip on each odd index (1, 3, 5, 7, 9). A position that would pass its MaxBetVal
    /// is skipped. Running short of credit stops the loop with "topup": with credit 12 and chip 5,
    /// positions 1 and 3 get 5 each, then position 5 triggers the message.
    /// </summary>
    public void ODDButton_Clicked()
    {
        AudioManager.Instance.S2WPro_PlayChipPlacingSound();
        for (int i = 1; i < BetPosButtons.Length; i += 2)
        {
            S2WTimerBetPos betpos = BetPosButtons[i].GetComponent<S2WTimerBetPos>();
            if (((gameData.playerCredit) >= (gameData.coinValue)) && ((betpos.BetVal + gameData.coinValue) <= betpos.MaxBetVal))
            {
                gameData.playerCredit -= gameData.coinValue;
                gameData.totalBet += gameData.coinValue;
                betpos.addValue(gameData.coinValue);
            }
            else if ((gameData.playerCredit) < (gameData.coinValue))
            {
                Popupmsg.showMessage("topup");
                break;
            }
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Same rule as ODDButton_Clicked for even indexes 0, 2, 4, 6, 8.
    /// </summary>
    public void EVENButton_Clicked()
    {
        AudioManager.Instance.S2WPro_PlayChipPlacingSound();
        for (int i = 0; i < BetPosButtons.Length; i += 2)
        {
            S2WTimerBetPos betpos = BetPosButtons[i].GetComponent<S2WTimerBetPos>();
            if (((gameData.playerCredit) >= (gameData.coinValue)) && ((betpos.BetVal + gameData.coinValue) <= betpos.MaxBetVal))
            {
                gameData.playerCredit -= gameData.coinValue;
                gameData.totalBet += gameData.coinValue;
                betpos.addValue(gameData.coinValue);
            }
            else if ((gameData.playerCredit) < (gameData.coinValue))
            {
                Popupmsg.showMessage("topup");
                break;
            }
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// A chip value of 0 works as removal mode: clicking clears the whole position instead of
    /// adding. Otherwise a chip is added only if credit covers it and the position stays within
    /// MaxBetVal.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            S2WTimerBetPos betpos = betposbutton.GetComponent<S2WTimerBetPos>();
            if (gameData.coinValue > 0)
            {
                if (((gameData.playerCredit) >= (gameData.coinValue)) && ((betpos.BetVal + gameData.coinValue) <= betpos.MaxBetVal))
                {
                    AudioManager.Instance.S2WPro_PlayChipPlacingSound();
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(betpos);
                }
                else if ((gameData.playerCredit) < (gameData.coinValue))
                {
                    Popupmsg.showMessage("topup");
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

    /// <summary>
    /// The caller has already moved the chip from credit to totalBet, so this only updates the
    /// position and the UI.
    /// </summary>
    void addValuesInBetPos(S2WTimerBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Refunds the position's whole stake to credit and takes it out of totalBet.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            S2WTimerBetPos betpos = betposbutton.GetComponent<S2WTimerBetPos>();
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
    /// Refunds every position and resets it. Does nothing when totalBet is zero or less.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.S2WPro_PlayChipRemovalSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                S2WTimerBetPos betpos = BetPosButtons[i].GetComponent<S2WTimerBetPos>();
                gameData.playerCredit += betpos.BetVal;
                gameData.totalBet -= betpos.BetVal;
                betpos.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Removes one chip's worth from the position, or less if less is there, through
    /// reduceValuesInBetPos.
    /// </summary>
    public void RemoveBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            S2WTimerBetPos betpos = betposbutton.GetComponent<S2WTimerBetPos>();
            if (betpos.BetVal > 0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                reduceValuesInBetPos(betpos);
            }
        }
    }

    /// <summary>
    /// Refunds one chip, or the remainder if it is smaller. With chip 10 and BetVal 4, 4 is
    /// refunded and the position empties; with chip 5 and BetVal 12, 5 is refunded and 7 stays.
    /// </summary>
    void reduceValuesInBetPos(S2WTimerBetPos betpos)
    {
        if ((gameData.coinValue) > (betpos.BetVal))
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
    /// Needs credit covering the whole current stake. It then doubles each non-empty position whose
    /// value is at most 2500; larger ones are left unchanged. Example: stakes 10 and 3000 with
    /// credit 5000 become 20 and 3000, leaving credit 4990. With credit below the stake, only
    /// "topup" is shown.
    /// </summary>
    public void DoubleButtonClick()
    {
        if (gameData.totalBet > 0 && gameData.playerCredit >= gameData.totalBet)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                S2WTimerBetPos betpos = BetPosButtons[i].GetComponent<S2WTimerBetPos>();
                if (betpos.BetVal <= 2500 && betpos.BetVal != 0)
                {
                    gameData.playerCredit -= betpos.BetVal;
                    gameData.totalBet += betpos.BetVal;
                    betpos.addValue(betpos.BetVal);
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
    /// Saves the first ten positions and the total once the server confirms the bet;
    /// PrevButtonClick restores them.
    /// </summary>
    void storeRebetDatas()
    {
        for (int i = 0; i < 10; i++)
        {
            S2WTimerBetPos betpos = BetPosButtons[i].GetComponent<S2WTimerBetPos>();
            gameData.betArray[i] = betpos.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    /// <summary>
    /// Works only on an empty table when the saved total is still affordable. It restores each
    /// position's saved value and charges the saved total in one step.
    /// </summary>
    public void PrevButtonClick()
    {
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0)
        {
            if (gameData.previousBetAmount <= gameData.playerCredit)
            {
                AudioManager.Instance.S2WPro_PlayChipPlacingSound();
                for (int i = 0; i < BetPosButtons.Length; i++)
                {
                    S2WTimerBetPos betpos = BetPosButtons[i].GetComponent<S2WTimerBetPos>();
                    betpos.setValuesTo(gameData.betArray[i]);
                }
                gameData.playerCredit -= gameData.previousBetAmount;
                gameData.totalBet = gameData.previousBetAmount;

                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    public void rotateWheel()
    {
        wheelSpinner.StartSpin();
    }

    /// <summary>
    /// winNumber is used directly as the button index.
    /// </summary>
    void HighLightWinningPos()
    {
        BetPosButtons[gameData.winNumber].GetComponent<S2WTimerBetPos>().showHighLight(true);
    }

    /// <summary>
    /// Returns early for -1, the value set by SendValues before a result arrives, and for any
    /// number outside the button range.
    /// </summary>
    void HideHighLightWinningPos()
    {
        if (gameData.winNumber < 0 || gameData.winNumber >= BetPosButtons.Length)
            return;
        BetPosButtons[gameData.winNumber].GetComponent<S2WTimerBetPos>().showHighLight(false);
    }

    /// <summary>
    /// Adds the win to credit as soon as the spin ends and clears the round flags. The win or
    /// no-win popups follow after 2 seconds, and the server refresh at 2.5 seconds replaces the
    /// locally computed balance.
    /// </summary>
    public void WheelRotationCompleted()
    {
        gameData.playerCredit += gameData.winAmount;
        HighLightWinningPos();
        wheelBlackHighlight.SetActive(true);
        wheelRingLight.SetActive(true);
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;

        if (gameData.winAmount > 0)
        {
            this.Invoke("delayedCallWithWin", 2f);
        }
        else
        {
            this.Invoke("delayedCallWithoutWin", 2f);
        }
        this.Invoke("serverDataUpdate", 2.5f);
    }

    /// <summary>
    /// Shows the coin flow only when the bonus multiplier is above 1. Info and Close are re-enabled
    /// after the popup.
    /// </summary>
    void delayedCallWithWin()
    {
        this.CancelInvoke("delayedCallWithWin");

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
        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    /// <summary>
    /// Shows the settled scoreboard and history after a losing or empty round, then re-enables Info
    /// and Close.
    /// </summary>
    void delayedCallWithoutWin()
    {
        this.CancelInvoke("delayedCallWithoutWin");
        UpdateScoreBoard();
        showHistory();
        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    void serverDataUpdate()
    {
        this.CancelInvoke("serverDataUpdate");
        StartCoroutine(getServerdata());
    }

    /// <summary>
    /// Makes up to three POST attempts, one second apart. After three failures (retries 2, 1, then
    /// 0), OnGetServerdataError closes the game.
    /// </summary>
    public IEnumerator getServerdata()
    {
        int retries = 3;

        while (retries > 0)
        {
            WWWForm fm = new WWWForm();
            fm.AddField("game_code", gameData.gameCode);
            fm.AddField("action", "gameload");

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.smartGameStartURL, fm))
            {
                request.timeout = gameData.requestTimeOut;
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                {
                    OnGetServerdataComplete(request.downloadHandler.text);  // IF SUCCESSFULL CALLBACK
                    break;  // success/ aana
                }
                else
                {
                    retries--; // retry ku dcrease pandrom check until try0.

                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning($"Error: {request.error}");
                    Debug.LogWarning($"Response: {request.downloadHandler.text}");

                    // wait before next attempt
                    if (retries > 0)
                        yield return new WaitForSeconds(1f);
                    else
                        OnGetServerdataError(request.error);
                }
            }
        }
    }

    /// <summary>
    /// On success, balance and play_count are taken from the server; the count is sent as "uniqid"
    /// with the next stake. An "expired" message returns to Login, and any other failure or parse
    /// error returns to the Lobby.
    /// </summary>
    void OnGetServerdataComplete(string json)
    {
        Debug.Log("server data response.." + json);
        try
        {
            JSONNode parsedJson = JSON.Parse(json);
            if (parsedJson["success"].AsBool == true)
            {
                gameData.playerCredit = parsedJson["balance"].AsFloat;
                gameData.gameCount = parsedJson["play_count"];
            }
            else
            {
                if (parsedJson["message"] == "expired")
                {
                    sessionExpired();
                }
                else
                {
                    closeThisGame();
                }
            }
        }
        catch (System.Exception e)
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
    /// Clears the last round's highlights, popup, flags, totals and position values before
    /// reopening betting. The order matters, because enableBettingConditions reads the freshly
    /// reset totalBet.
    /// </summary>
    void newRoundStart()
    {
        wheelSpinner.RePositionBonusAndWinPos();
        WinPopupClass.HidePopup();
        HideHighLightWinningPos();
        wheelBlackHighlight.SetActive(false);
        wheelRingLight.SetActive(false);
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
    /// Same teardown as closeThisGame but loads the Login scene. Both share isClosingGame, so only
    /// the first of them to run does anything.
    /// </summary>
    public async void sessionExpired()
    {
        if (isClosingGame)
            return;

        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");

        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        this.CancelInvoke();
        StopAllCoroutines();

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopSFX();
        }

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
                    await socket.Close(NativeWebSocket.WebSocketCloseCode.Normal);
                }
            }
            catch (System.Exception e)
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
    /// Removes the timer handler, invokes, coroutines and sound, then unhooks and closes the socket
    /// before loading the Lobby. Because handlers are removed first, the close is not reported back
    /// as a network error.
    /// </summary>
    public async void closeThisGame()
    {
        if (isClosingGame)
            return;

        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");

        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        this.CancelInvoke();
        StopAllCoroutines();

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopSFX();
        }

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
                    await socket.Close(NativeWebSocket.WebSocketCloseCode.Normal);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Socket close error: " + e.Message);
            }
            socket = null;
        }
        SceneManager.LoadScene("Lobby");
    }
}
