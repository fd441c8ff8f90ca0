/*
 * Runs a timed wheel-betting round against a WebSocket game server and keeps all round state in
 * the static gameData fields. Server messages sync the TimeManager clock, refresh the wheel and
 * history, and start rounds. The per-second timer callback shows the last call at 10, locks and
 * sends bets at 5, and spins the wheel at 0. Player clicks move money between playerCredit,
 * totalBet and each bet position. Once the wheel stops, the win is credited locally and the
 * balance is then reloaded over HTTP. Leaving unhooks the socket handlers, closes the socket and
 * loads another scene.
 */
using DG.Tweening;
using NativeWebSocket;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class KheloRashiTimer : MonoBehaviour
{
    [Header("SERVER")]
    public string serverIP = "game.example";
    public int serverPort = 25006;

    public TMP_Text balanceTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text playerTxt;
    public TMP_Text handIdTxt;

    public Button[] BetPosButtons;
    /// <summary>
    /// Chip selectors, switched on and off together with the bet positions.
    /// </summary>
    public KheloRashiCoin[] Coins;
    public KheloRashiTimerWheelSpinner wheelSpinner;
    public KheloRashiScreenSet screenSetter;
    public KheloRashiCoinSelectionManager coinSelectionManagerClass;

    /// <summary>
    /// Slot i shows historyWinNo[i], and that array is allocated with 10 entries in Awake, so this
    /// array must not hold more than 10 slots.
    /// </summary>
    public GameObject[] HistoryBox;
    /// <summary>
    /// Indexed by the winning number itself, so it needs an entry for every number the server can
    /// return.
    /// </summary>
    public Sprite[] HistorySprites;

    public Button DoubleButton;
    public Button RepeatButton;
    public Button ClearButton;
    public Button CloseButton;
    public Button InfoButton;

    public GameObject kheloRashiLoadingBg;
    public GameObject CoinFlow;
    public JeetoRashiWinPopup WinPopupClass;
    public JeetoRashiTimerPopupMessage Popupmsg;
    public KheloRashiInfopage infopage;
    public GameObject networkErrorMsg;

    [SerializeField] private TMP_Text timerTxt;
    public Image timerFillImage;
    /// <summary>
    /// Denominator for the fill image; for example 30 seconds left gives 1 - 30/40 = 0.25.
    /// </summary>
    public int totalTime = 40;

    /// <summary>
    /// Holds whole seconds from the timer callback or from TimeManager; the switch and the join
    /// logic compare it against exact values.
    /// </summary>
    private float remainingTime;
    private WebSocket socket;

    /// <summary>
    /// Set by sessionExpired and closeThisGame; it suppresses the network error screen and a second
    /// teardown.
    /// </summary>
    bool isClosingGame = false;
    /// <summary>
    /// Lets SocketData drop messages that are still dispatched after OnDestroy has run.
    /// </summary>
    private bool isDestroyed = false;

    // ---------------- Start ----------------

    void Awake()
    {
        playerTxt.text = gameData.playerName;
        balanceTxt.text = gameData.playerCredit.ToString();
        timerTxt.text = "";
        timerFillImage.fillAmount = 0;
        networkErrorMsg.SetActive(false);

        gameData.coinValue = 5;
        // 1 is the value newRoundStart also restores; only values above 1 show the coin flow after
        // a win.
        gameData.bonus = 1;
        gameData.betSend = false;
        gameData.betAccepted = false;
        gameData.winReceived = false;

        // The snapshot written on bet_placed and read back by PrevButtonClick, one entry per bet
        // position.
        gameData.betArray = new int[BetPosButtons.Length];
        gameData.historyWinNo = new int[10];
        gameData.historyBonus = new int[10];
    }

    /// <summary>
    /// Shows the loading screen with every control off, then waits for the connection;
    /// SocketOnConnect hides the loading screen.
    /// </summary>
    async void Start()
    {

        KheloRashiInitialScene();
        CloseButton.interactable = true;

        await SocketConnect();
    }

    // ---------------- Timer ----------------

    void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = seconds.ToString("00");
        remainingTime = seconds;
        // Fills from 0 toward 1 as time runs out.
        timerFillImage.fillAmount = 1 - (remainingTime / totalTime);

        switch (remainingTime)
        {
            case 0:
                screenSetter.AnimatedRotationCondition();
                rotateWheel();
                break;

            case 5:
                AudioManager.Instance.Play_RouletteNoMoreBetSound();
                Popupmsg.showMessage("nomorebet");

                // Leaving is blocked only when a stake is about to be committed.
                if (gameData.totalBet > 0)
                {
                    CloseButton.interactable = false;
                }

                // Turns off the bet positions, chips, Info and the Double/Repeat/Clear buttons for
                // the rest of the round.
                showInitialInteractables();

                // betSend stops a repeated 5-second tick from sending the same bets twice.
                if (gameData.totalBet > 0 && !gameData.betSend)
                {
                    SendValues();
                }
                break;

            case 10:
                AudioManager.Instance.Play_RouletteLastChanceSound();
                Popupmsg.showMessage("lastcall");
                break;
        }
    }

    /// <summary>
    /// The handlers are attached before Connect so the open event reaches SocketOnConnect.
    /// </summary>
    async Task SocketConnect()
    {
        string url = "ws://" + serverIP + ":" + serverPort;
        UnityEngine.Debug.Log("Connecting to: " + url);

        socket = new WebSocket(url);

        socket.OnOpen += SocketOnConnect;
        socket.OnMessage += SocketData;
        socket.OnError += SocketIoError;
        socket.OnClose += SocketOnClose;

        await socket.Connect();
    }

    void SocketOnConnect()
    {
        UnityEngine.Debug.Log("WebSocket Connected");
        // First point where the loading screen goes away; the controls stay off until
        // HandleInitialStart or HandleStartTimer opens them.
        kheloRashiLoadingBg.SetActive(false);
        SendInitialStart();
    }

    /// <summary>
    /// Sends the player's identity; the server answers with an initial_start message, which
    /// HandleInitialStart handles.
    /// </summary>
    async void SendInitialStart()
    {
        JSONObject enterInfo = new JSONObject();
        enterInfo["purpose"] = "initial_start";
        enterInfo["game_key"] = gameData.gameKey;
        enterInfo["player_id"] = gameData.playerId;
        enterInfo["agent_id"] = gameData.gameAgent;
        enterInfo["stock_id"] = gameData.gameStockey;

        string message = enterInfo.ToString();
        UnityEngine.Debug.Log("SEND: initial_start");

        await socket.SendText(message);
    }

    /// <summary>
    /// Parses each frame as JSON and routes it by its message field. Unknown values are ignored. An
    /// exception is logged and swallowed, so a handler that throws partway keeps whatever it had
    /// already assigned.
    /// </summary>
    void SocketData(byte[] data)
    {
        if (isDestroyed)
            return;

        string message = Encoding.UTF8.GetString(data);
        UnityEngine.Debug.Log("RECEIVED: " + message);

        try
        {
            JSONNode obj = JSON.Parse(message);

            if (obj == null)
            {
                UnityEngine.Debug.Log("Invalid JSON received");
                return;
            }

            // The field is read by exactly this spelling, so the server must send that key.
            string purpose = obj["messsage"];

            switch (purpose)
            {
                case "initial_start":
                    HandleInitialStart(obj);
                    break;

                case "start_timer":
                    HandleStartTimer(obj);
                    break;

                case "win_generated":
                    HandleRollNumber(obj);
                    break;

                case "bet_placed":
                    // The acknowledgement popup appears 1.5 s later, but the repeat snapshot is
                    // taken at once, from the positions as they are now.
                    Invoke("ShowBetAcceptedMessage", 1.5f);
                    storeRebetDatas();
                    break;

            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("Socket JSON Error: " + ex);
        }
    }
    void ShowBetAcceptedMessage()
    { 
        CancelInvoke("ShowBetAcceptedMessage"); 
        Popupmsg.showMessage("betok");
    }

    /// <summary>
    /// Handles joining mid-round. It syncs the clock, then picks the UI from TimeManager's
    /// remaining time. At 12 or more the player sees the place-bet prompt and betting opens. At 11
    /// and at 10 betting opens with no prompt. At 7–9 the last call shows and betting opens. At 5
    /// and 6 betting stays off with no message. At 2–4 the no-more-bets message shows.
    /// </summary>
    void HandleInitialStart(JSONNode response)
    {
        TimeManager.Instance.SyncClock(
        response["currentServerTimeStamp"].AsLong,
        response["nextDrawTimeStamp"].AsLong,0);

        gameData.winNumber = response["win_no"].AsInt;
        // -1 means there is no previous win, so the wheel rests at position 0.
        if (gameData.winNumber != -1)
            wheelSpinner.setWheelPosition(gameData.winNumber);
        else
            wheelSpinner.setWheelPosition(0);

        ReadHistory(response);


        showHistory();

        remainingTime = TimeManager.Instance.RemainingTime;

        // Under one second left, the callback is not subscribed and betting stays off; the next
        // start_timer opens the round.
        if (remainingTime < 1)
        {
            Popupmsg.showMessage("wait");
            InfoButton.interactable = true;
            return;
        }

        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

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

    /// <summary>
    /// Arrives at each round start. It removes the callback before adding it back so the handler
    /// stays registered once across rounds. It then resyncs the clock, history and wheel and resets
    /// the round through newRoundStart.
    /// </summary>
    void HandleStartTimer(JSONNode response)
    {
        UnityEngine.Debug.Log("START TIMER RECEIVED");

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        // The previous round's number positions the wheel, with -1 mapped to 0 as in
        // HandleInitialStart.
        gameData.winNumber = response["last_win_no"].AsInt;

        if (gameData.winNumber != -1)
            wheelSpinner.setWheelPosition(gameData.winNumber);
        else
            wheelSpinner.setWheelPosition(0);
        
        TimeManager.Instance.SyncClock(
            response["currentServerTimeStamp"].AsLong,
            response["nextDrawTimeStamp"].AsLong,0
        );

        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

        ReadHistory(response);
        showHistory();
        newRoundStart();
    }

    /// <summary>
    /// Copies at most as many entries as historyWinNo holds; a 12-entry history fills the first 10.
    /// Without a history field the old values stay. bonusHistory is read at the same indexes, so it
    /// is expected to be at least as long as history.
    /// </summary>
    void ReadHistory(JSONNode response)
    {
        JSONNode history = response["history"];
        JSONNode bonus = response["bonusHistory"];

        if (history == null) return;

        int count = Mathf.Min(history.Count, gameData.historyWinNo.Length);

        for (int i = 0; i < count; i++)
        {
            gameData.historyWinNo[i] = history[i].AsInt;
            gameData.historyBonus[i] = bonus[i].AsInt;

        }
    }

    /// <summary>
    /// Stores the server result and hands the number to the wheel. The win is not added to
    /// playerCredit here; WheelRotationCompleted does that once the spin ends. totalBet is
    /// overwritten with the server's figure.
    /// </summary>
    void HandleRollNumber(JSONNode response)
    {
        gameData.winReceived = true;

        int rollNumber = response["numb"].AsInt;
        gameData.winNumber = rollNumber;
        gameData.bonus = response["bonus"].AsInt;
        gameData.winAmount = response["win_amount"].AsInt;
        gameData.totalBet = response["total_bet"].AsInt;

        UnityEngine.Debug.Log("ROLL NUMBER = " + rollNumber + " | WIN = " + gameData.winAmount + " | BET = " + gameData.totalBet + " | BON = " + gameData.bonus) ;

        wheelSpinner.ReceiveServerResult(gameData.winNumber);
        ReadHistory(response);

        // Only rounds the player bet on enter the summary. The five lists grow together, so one
        // index describes one round.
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
    /// Sets betSend before sending, so the flag stays set even if the socket is down or the send
    /// throws, and the 5-second tick will not try again this round. winNumber is set to -1 until
    /// the result arrives.
    /// </summary>
    public async void SendValues()
    {
        try
        {
            gameData.betSend = true;
            gameData.winReceived = false;
            gameData.winNumber = -1;

            JSONObject spinset = new JSONObject();
            spinset["purpose"] = "values";
            spinset["uniqid"] = gameData.gameCount;
            spinset["dev"] = gameData.gameType;
            spinset["total_bet"] = gameData.totalBet;
            // Stakes are deducted as they are placed, so this is the balance after betting: credit
            // 100 with 20 staked sends total_bet 20 and current_balance 80.
            spinset["current_balance"] = gameData.playerCredit;

            JSONArray betArray = new JSONArray();

            // Values go in BetPosButtons order, the same order betArray and the highlight index
            // use.
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                KhelorashiBetPos pos = BetPosButtons[i].GetComponent<KhelorashiBetPos>();
                betArray.Add(pos.BetVal);
            }

            spinset["bet_values"] = betArray;
            spinset["player_id"] = gameData.playerId;
            spinset["agent_id"] = gameData.gameAgent;
            spinset["stock_id"] = gameData.gameStockey;

            if (socket != null && socket.State == WebSocketState.Open)
            {
                string message = spinset.ToString();
                UnityEngine.Debug.Log("Sending values:");
                UnityEngine.Debug.Log(message);

                await socket.SendText(message);  // Wait for it to send
            }
            else
            {
                UnityEngine.Debug.LogWarning("WebSocket is not connected.");
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("SendValues error: " + ex);
        }
    }

    /// <summary>
    /// Any socket error ends the session view through showNetworkError.
    /// </summary>
    void SocketIoError(string error)
    {
        UnityEngine.Debug.Log("WebSocket IO Error: " + error);
        showNetworkError();
    }

    void SocketOnClose(WebSocketCloseCode closeCode)
    {
        UnityEngine.Debug.Log("WebSocket Closed: " + closeCode);

        // A close caused by leaving the game is expected and shows no error.
        if (isClosingGame)
        {
            UnityEngine.Debug.Log("Socket closed normally while leaving game.");
            return;
        }

        showNetworkError();
    }


    /// <summary>
    /// Stops the timer callback, locks betting, shows the error panel and closes the socket; this
    /// code does not reconnect.
    /// </summary>
    void showNetworkError()
    {
        if (isClosingGame)
            return;

        AudioManager.Instance.StopSFX();
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        showInitialInteractables();
        if (networkErrorMsg != null)
            networkErrorMsg.SetActive(true);

        // CloseSocket removes the handlers first, so the close it causes does not call back into
        // SocketOnClose.
        CloseSocket();
    }

    /// <summary>
    /// NativeWebSocket queues incoming events, and they reach the handlers only when this is
    /// called, so the handlers run on Unity's main thread.
    /// </summary>
    void Update()
    {
        if (socket != null)
            socket.DispatchMessageQueue();
    }

    /// <summary>
    /// Unhooks the handlers and closes an open socket but keeps the field set, unlike the two leave
    /// paths, which also clear it.
    /// </summary>
    public async void CloseSocket()
    {
        if (socket == null)
            return;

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
        catch (Exception ex)
        {
            UnityEngine.Debug.LogWarning("CloseSocket error: " + ex.Message);
        }
    }
    async void OnDestroy()
    {
        // Set first so a message dispatched during teardown is dropped by SocketData.
        isDestroyed = true;

        UnityEngine.Debug.Log("managerBlueRoulette OnDestroy");
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        // Cancels pending delayed popups and the server refresh so they do not run on a destroyed
        // object.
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


    // ---------------- Game Logic ----------------

    void KheloRashiInitialScene()
    {
        kheloRashiLoadingBg.SetActive(true);
        wheelSpinner.setWheelPosition(0);
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
    }

    /// <summary>
    /// Bet positions open only when there is credit; otherwise only the top-up prompt shows. Info
    /// and Close open either way.
    /// </summary>
    void enableBettingConditions()
    {
        if (gameData.playerCredit > 0)
            EnableBetPosClicks();
        else
            Popupmsg.showMessage("topup");

        InfoButton.interactable = true;

        CloseButton.interactable = true;
    }

    void showInitialInteractables()
    {
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        ClearButton.interactable = false;
        DisableBetPosClicks();

    }

    /// <summary>
    /// Double and Clear need a current stake. Repeat needs no current stake and a previous total
    /// the credit can cover; for example, previous 50 with credit 40 leaves Repeat off.
    /// </summary>
    void changeButtonInteractables()
    {
        if (gameData.totalBet > 0)
        {
            DoubleButton.interactable = true; ;
            RepeatButton.interactable = false;
            ClearButton.interactable = true;
        }
        else
        {
            DoubleButton.interactable = false;
            RepeatButton.interactable = false;
            ClearButton.interactable = false;

            if (gameData.previousBetAmount > 0)
                if (gameData.previousBetAmount <= gameData.playerCredit)
                    RepeatButton.interactable = true;
        }            
    }

    /// <summary>
    /// Zero or negative values show as 0.00.
    /// </summary>
    void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0)
            totalBetTxt.text = gameData.totalBet.ToString("0.00");
        else
            totalBetTxt.text ="0.00";

        if (gameData.winAmount > 0)
            totalWinTxt.text = gameData.winAmount.ToString("0.00");
        else
            totalWinTxt.text = "0.00";

        balanceTxt.text = gameData.playerCredit.ToString("0.00");
    }

    void ResetBetPosValues()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<KhelorashiBetPos>().resetValues();
        }
    }

    /// <summary>
    /// Slots whose entry is -1 are skipped and keep their previous display.
    /// </summary>
    void showHistory()
    {
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i]!=-1)
            {
                HistoryBox[i].GetComponent<KheloRashiHistoryItem>().setHistory(HistorySprites[gameData.historyWinNo[i]], gameData.historyWinNo[i], gameData.historyBonus[i]);
            }
        }
    }

    void DisableBetPosClicks()
    {
       for (int i = 0; i < BetPosButtons.Length; i++)
       {
            BetPosButtons[i].GetComponent<KhelorashiBetPos>().setDeActive(BetPosButtons[i]);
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
        // The hand label is rebuilt each time betting opens, from gameCount, which the server
        // refresh updates.
        handIdTxt.text = "KR16" + gameData.gameCount.ToString();
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<KhelorashiBetPos>().setActive(BetPosButtons[i]);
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
    /// Ignored when the position is not clickable. A chip value of 0 works as a remove mode that
    /// clears the whole position. Otherwise the chip must be affordable and must keep the position
    /// within MaxBetVal; for example, chip 10 on 95 with a max of 100 is refused silently, and only
    /// a shortage of credit shows the top-up prompt.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {

        if (betposbutton.interactable)
        {
            KhelorashiBetPos betpos = betposbutton.GetComponent<KhelorashiBetPos>();

            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue && betpos.BetVal + gameData.coinValue <= betpos.MaxBetVal)
                {
                    AudioManager.Instance.S2WPro_PlayChipPlacingSound();

                    // Credit leaves the balance at once, which is why SendValues reports the
                    // reduced balance.
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;

                    addValuesInBetPos(betpos);
                }
                else if (gameData.playerCredit < gameData.coinValue)
                    Popupmsg.showMessage("topup");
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

    void addValuesInBetPos(KhelorashiBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);

        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Refunds the whole position back to credit, not a single chip.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            KhelorashiBetPos betpos = betposbutton.GetComponent<KhelorashiBetPos>();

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
    /// Refunds every position and zeroes the running total together.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.S2WPro_PlayChipRemovalSound();

            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                KhelorashiBetPos betpos = BetPosButtons[i].GetComponent<KhelorashiBetPos>();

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
        if (betposbutton.interactable)
        {
            KhelorashiBetPos betpos = betposbutton.GetComponent<KhelorashiBetPos>();
            if (betpos.BetVal > 0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();

                reduceValuesInBetPos(betpos);
            }
        }
    }

    /// <summary>
    /// Removes one chip, or what is left if that is less: chip 10 on 4 removes 4, and chip 10 on 25
    /// leaves 15.
    /// </summary>
    void reduceValuesInBetPos(KhelorashiBetPos betpos)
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
    /// Needs credit covering the whole current stake. Each nonzero position at or below 2500 is
    /// doubled, and larger ones are left as they are. For example, 10 and 20 with credit 100 become
    /// 20 and 40, with credit 70 and total 60.
    /// </summary>
    public void DoubleButtonClick()
    {
        if (gameData.totalBet > 0 && gameData.playerCredit>= gameData.totalBet)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                KhelorashiBetPos betpos = BetPosButtons[i].GetComponent<KhelorashiBetPos>();
                if (betpos.BetVal <= 2500 && betpos.BetVal != 0)
                {
                    gameData.playerCredit -= betpos.BetVal;
                    gameData.totalBet += betpos.BetVal;

                    betpos.addValue(betpos.BetVal);
                }
            }
        }
        else if (gameData.playerCredit < gameData.totalBet)
            Popupmsg.showMessage("topup");

        UpdateScoreBoard();
        changeButtonInteractables();

    }

    /// <summary>
    /// Runs on bet_placed and records what was accepted, so Repeat can restore it next round.
    /// </summary>
    void storeRebetDatas()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            KhelorashiBetPos betpos = BetPosButtons[i].GetComponent<KhelorashiBetPos>();
            gameData.betArray[i] = betpos.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    /// <summary>
    /// Works only with nothing staked this round. It writes each position directly from the
    /// snapshot and deducts the previous total once.
    /// </summary>
    public void PrevButtonClick()
    {
        if(gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                KhelorashiBetPos betpos = BetPosButtons[i].GetComponent<KhelorashiBetPos>();

                betpos.setValuesTo(gameData.betArray[i]);
            }
            gameData.playerCredit -=   gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    public void rotateWheel()
    {
        wheelSpinner.StartSpin();
    }

    /// <summary>
    /// winNumber is also used as the bet position index.
    /// </summary>
    void HighLightWinningPos()
    {
        

        BetPosButtons[gameData.winNumber].GetComponent<KhelorashiBetPos>().showHighLight();
    }

    void HideHighLightWinningPos()
    {
        // Covers -1, which SendValues sets while waiting for a result, and numbers with no
        // matching position.
        if (gameData.winNumber < 0 || gameData.winNumber >= BetPosButtons.Length)
            return;

        BetPosButtons[gameData.winNumber].GetComponent<KhelorashiBetPos>().hideHighLight();
    }

    /// <summary>
    /// Adds the win to local credit and clears the round flags. After 2 s a popup runs, and after
    /// 2.5 s the balance is reloaded from the server, replacing the local figure.
    /// </summary>
    public void WheelRotationCompleted()
    {
        gameData.playerCredit += gameData.winAmount;

        HighLightWinningPos();

        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;

        if (gameData.winAmount > 0)
            Invoke("delayedCallWithWin", 2f);
        else
            Invoke("delayedCallWithoutWin", 2f);

        Invoke("serverDataUpdate", 2.5f);
    }

    void delayedCallWithWin()
    {
        // Clears any other pending call of this method.
        CancelInvoke("delayedCallWithWin");
        if (gameData.winAmount > 0)
        {

            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.S2WPro_PlayWinSound();

            WinPopupClass.ShowPopup(gameData.winAmount);
            // The coin flow shows only when the bonus is above 1.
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

    void delayedCallWithoutWin()
    {
        CancelInvoke("delayedCallWithoutWin");

        UpdateScoreBoard();
        showHistory();

        InfoButton.interactable = true;

        CloseButton.interactable = true;
    }

    void serverDataUpdate()
    {
        CancelInvoke("serverDataUpdate");
        StartCoroutine(getServerdata());
    }

    /// <summary>
    /// Makes up to 3 attempts, waiting 1 s after each failure. A success stops the loop. The third
    /// failure calls OnGetServerdataError, which leaves the game.
    /// </summary>
    public IEnumerator getServerdata()
    {
        int retries = 3; // Try up to 3 times

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "gameload");

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.smartGameStartURL, form))
            {
                request.timeout = gameData.requestTimeOut;
                // The header name comes from gameData.roomAuth, and the value is the game key as a
                // bearer token.
                request.SetRequestHeader(gameData.roomAuth, $"Bearer {gameData.gameKey}");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    OnGetServerdataComplete(request.downloadHandler.text);
                    break; // Success, exit retry loop
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);
                    

                    if (retries > 0)
                        yield return new WaitForSeconds(1f); // Wait before retry
                    else
                        OnGetServerdataError(request.error); // Final failure
                }
            }
        }
    }
    /// <summary>
    /// On success it takes the balance and the play count, which becomes the next round's uniqid
    /// and hand label. A message of "expired" returns to Login; any other failure or a parse error
    /// returns to Lobby.
    /// </summary>
    void OnGetServerdataComplete(string json)
    {
        Debug.Log("server data response.." + json);
        try
        {
            var response = SimpleJSON.JSON.Parse(json);

            bool isSuccess = response["success"].AsBool;
            if (isSuccess)
            {
                gameData.playerCredit = response["balance"].AsFloat;
                gameData.gameCount = response["play_count"];
            }
            else if (response["message"] == "expired")
            {
                sessionExpired();
            }
            else
            {
                closeThisGame();
            }

        }
        catch (Exception ex)
        {
            Debug.Log(ex);
            closeThisGame();
        }
    }
    void OnGetServerdataError(string error)
    {
        Debug.Log("big error....." + error);
        closeThisGame();
    }

    /// <summary>
    /// Clears the previous result and stakes before opening bets. Positions are reset without
    /// giving their values back to playerCredit.
    /// </summary>
    void newRoundStart()
    {
        wheelSpinner.RePositionBonusAndWinPos();
        WinPopupClass.HidePopup();
        HideHighLightWinningPos();

        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;

        gameData.winAmount = 0;
        gameData.totalBet = 0;
        gameData.bonus = 1;

        UpdateScoreBoard();
        
        ResetBetPosValues();
        screenSetter.AnimatedBetCondition();

        AudioManager.Instance.Play_RoulettePlaceYourBetSound();
        Popupmsg.showMessage("placebet");

        enableBettingConditions(); 
    }

    /// <summary>
    /// Same teardown as closeThisGame but loads Login. Both share isClosingGame, so whichever runs
    /// first is the only one that acts. Clearing socket stops Update from dispatching.
    /// </summary>
    public async void sessionExpired()
    {
        if (isClosingGame)
            return; // Prevent duplicate calls
        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        CancelInvoke();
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
                    await socket.Close(); // Wait for close to complete if needed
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
    /// Stops timers, coroutines and sound, unhooks and closes the socket so no close event reaches
    /// showNetworkError, clears it, and loads Lobby.
    /// </summary>
    public async void closeThisGame()
    {
        if (isClosingGame)
            return; // Prevent duplicate calls
        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        CancelInvoke();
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
                    await socket.Close(); // Wait for close to complete if needed
                }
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
