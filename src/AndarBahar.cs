/*
 * Runs the client side of an Andar Bahar round over a WebSocket. Start connects and sends
 * initial_start, and each incoming JSON message is routed by its "messsage" field to handlers that
 * sync the shared TimeManager clock, read the win history and store the round's result. Per-second
 * timer callbacks drive the betting window: at 10 seconds a last-call prompt plays; at 5, betting
 * locks and the bets plus 104 precomputed payouts are sent; at 0, the card show starts. Bet state
 * is kept both in the shared gameData and in the ABBetPos on each bet button, and chip placing,
 * removal, doubling and repeat update the two together. After the deal completes, the win is
 * credited, popups run one second later, and balance and play count are refreshed over HTTP;
 * leaving unhooks timer and socket handlers once, guarded by isClosingGame, before another scene
 * loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using NativeWebSocket;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AndarBahar : MonoBehaviour
{
    public TMP_Text balanceTxt, totalBetTxt, totalWinTxt;
    /// <summary>
    /// Slot meaning comes from position, as winValueAtPos and SendValues read it: 0–12 single
    /// ranks, 13 ranks 1–6, 14 rank 7, 15 ranks 8–13, 16–19 one suit each, 20 Hearts or Diamond, 21
    /// Spade or Clubs, 22 Andar, 23 Bahar; each button carries an ABBetPos.
    /// </summary>
    public Button[] BetPosButtons;
    public ABCoin[] Coins;
    public BonusPopupAnimator bonusPopup;
    public ABCoinSelectionManager coinSelectionManagerClass;
    public GameObject[] HistoryBox;
    public Sprite[] HistorySprites;
    public Sprite[] HistorySideSprites;
    public Button DoubleButton, RepeatButton, ClearButton, CloseButton, InfoButton;
    public GameObject AndarBaharLoadingBg;
    public ABWinPopup WinPopupClass;
    public ABPopupMessage Popupmsg;
    public ABDialogues Dialogue;
    public ABWinShow cardShowManager;
    public ABInfopage infopage;
    public GameObject networkErrorMsg;
    /// <summary>
    /// One connection per scene; it is created in SocketConnect and set to null only by the two
    /// exit paths, which is why Update and CloseSocket test it for null.
    /// </summary>
    WebSocket socket;
    /// <summary>
    /// Set once by closeThisGame or sessionExpired; later close requests then return at once, and
    /// error and close callbacks stop showing the network panel while the scene is being left.
    /// </summary>
    bool isClosingGame = false;
    /// <summary>
    /// Set in OnDestroy so SocketData drops any message that is still dispatched after teardown has
    /// begun.
    /// </summary>
    bool isDestroyed = false;

    /// <summary>
    /// Card numbers dealt this round as received in win_generated; it is cleared on Awake, at each
    /// new round and before each refill, then handed to the card show.
    /// </summary>
    List<int> DistributingCardList = new List<int>();

    [Header("SERVER")]
    public string serverIP = "game-server.example";
    public int serverPort = 3005;
    public int totalTime = 60;

    /// <summary>
    /// Resets per-session gameData before Start runs: default chip of 5, no bet sent, accepted or
    /// won yet, and fresh arrays sized for 24 bet slots and 5 history entries.
    /// </summary>
    void Awake()
    {
        balanceTxt.text = gameData.playerCredit.ToString();
        timerTxt.text = "";
        networkErrorMsg.SetActive(false);
        gameData.coinValue = 5;
        gameData.betSend = false;
        gameData.betAccepted = false;
        gameData.winReceived = false;
        gameData.betArray = new int[24];
        gameData.historyWinNo = new int[5];
        gameData.historySide = new int[5];
        DistributingCardList.Clear();
    }

    /// <summary>
    /// Builds the idle, locked scene first so no bet can be placed before the server reports a
    /// betting window; the rest of setup continues from SocketOnConnect.
    /// </summary>
    async void Start()
    {
        ABInitialScene();
        CloseButton.interactable = true;
        await SocketConnect();
    }

    [SerializeField] TMP_Text timerTxt;
    float remainingTime;
    /// <summary>
    /// Receives the whole seconds left from TimeManager; only 10, 5 and 0 trigger actions, and
    /// every other value only updates the label.
    /// </summary>
    void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = seconds.ToString();
        remainingTime = seconds;
        switch (remainingTime)
        {
            // At zero the card show needs the win; if win_generated has not arrived yet, one check
            // is scheduled two seconds later instead of starting the show without data.
            case 0f:
                if (!gameData.winReceived)
                {
                    Invoke("waitAndThenStartCardShows", 2f);
                }
                else
                {
                    startCardShows();
                }
                break;

            // Betting closes at five seconds: every bet input is locked, Close is locked only when
            // chips are down, and the bets are sent unless SendValues already ran this round.
            case 5f:
                AudioManager.Instance.Play_RouletteNoMoreBetSound();
                Popupmsg.showMessage("nomorebet");
                Dialogue.showMessage("nomorebet");
                if (gameData.totalBet > 0)
                {
                    CloseButton.interactable = false;
                }
                showInitialInteractables();
                // betSend stops a repeated 5 tick within the same round from sending the bets
                // twice; it is cleared again in cardDistributionCompleted and newRoundStart.
                if (gameData.totalBet > 0 && !gameData.betSend)
                {
                    SendValues();
                }
                break;

            case 10f:
                AudioManager.Instance.Play_RouletteLastChanceSound();
                Popupmsg.showMessage("lastcall");
                break;
        }
    }

    /// <summary>
    /// Second chance for the zero tick: if the win is still missing after the two-second wait, the
    /// round is abandoned through the network error path.
    /// </summary>
    void waitAndThenStartCardShows()
    {
        CancelInvoke("waitAndThenStartCardShows");
        if (!gameData.winReceived)
        {
            showNetworkError();
            return;
        }
        startCardShows();
    }

    async Task SocketConnect()
    {
        string url = "ws://" + serverIP + ":" + serverPort;
        Debug.Log("Connecting to: " + url);

        socket = new WebSocket(url);

        socket.OnOpen += SocketOnConnect;
        socket.OnMessage += SocketData;
        socket.OnError += SocketIoError;
        socket.OnClose += SocketOnClose;

        await socket.Connect();
    }

    /// <summary>
    /// Hides the loading backdrop and asks for the game state; the reply comes back as an
    /// initial_start message handled in HandleInitialStart.
    /// </summary>
    void SocketOnConnect()
    {
        Debug.Log("WebSocket Connected");
        AndarBaharLoadingBg.SetActive(false);
        SendInitialStart();
    }




    /// <summary>
    /// Identifies the game key, player, agent and stock to the server; it is sent once per
    /// successful connection.
    /// </summary>
    async void SendInitialStart()
    {
        JSONObject obj = new JSONObject();
        obj["purpose"] = "initial_start";
        obj["game_key"] = gameData.gameKey;
        obj["player_id"] = gameData.playerId;
        obj["agent_id"] = gameData.gameAgent;
        obj["stock_id"] = gameData.gameStockey;

        string json = obj.ToString();
        Debug.Log("SEND: initial_start");

        await socket.SendText(json);
    }


    /// <summary>
    /// Called from Update through DispatchMessageQueue, so handlers run on the main thread and may
    /// change UI directly.
    /// </summary>
    void SocketData(byte[] data)
    {
        if (isDestroyed) return;

        string msgString = System.Text.Encoding.UTF8.GetString(data);
        Debug.Log("RECEIVED: " + msgString);

        try
        {
            SimpleJSON.JSONNode response = SimpleJSON.JSON.Parse(msgString);
            if (response == null)
            {
                Debug.Log("Invalid JSON received");
                return;
            }

            // The key is read as "messsage" exactly as written; messages with any other value, or
            // with none, fall through the switch and are ignored.
            string message = response["messsage"];

            switch (message)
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
                    // On acceptance the current bets are saved for Repeat immediately, while the
                    // acceptance dialogue is delayed by 1.5 seconds.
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

    void ShowBetAcceptedMessage()
    {
        CancelInvoke("ShowBetAcceptedMessage");
        Dialogue.showMessage("betok");
    }

    /// <summary>
    /// Joins a round already in progress: syncs the clock to the server timestamps, shows history,
    /// then decides from the seconds left what the player may do.
    /// </summary>
    void HandleInitialStart(SimpleJSON.JSONNode response)
    {
        TimeManager.Instance.SyncClock(
            response["currentServerTimeStamp"].AsLong,
            response["nextDrawTimeStamp"].AsLong,
            0f
        );

        gameData.winNumber = response["win_no"].AsInt;

        ReadHistory(response);
        showHistory();

        remainingTime = TimeManager.Instance.RemainingTime;

        // With under two seconds left the player only waits; no tick handler is subscribed here,
        // so this client stays idle until start_timer subscribes it for the next round.
        if (remainingTime < 2f)
        {
            Popupmsg.showMessage("wait");
            InfoButton.interactable = true;
            return;
        }

        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

        // Seven or more seconds opens betting. Above 11 plays the place-bet prompt, below 10 the
        // last-call prompt, and values from 10 to 11 play neither, since the 10 tick itself plays
        // last call.
        if (remainingTime >= 7f)
        {
            if (remainingTime == 10f) { }
            else if (remainingTime > 11f)
            {
                AudioManager.Instance.Play_RoulettePlaceYourBetSound();
                Dialogue.showMessage("placebet");
            }
            else if (remainingTime < 10f)
            {
                AudioManager.Instance.Play_RouletteLastChanceSound();
                Popupmsg.showMessage("lastcall");
            }
            enableBettingConditions();
        }
        else if (remainingTime < 5f && remainingTime >= 2f)
        {
            AudioManager.Instance.Play_RouletteNoMoreBetSound();
            Popupmsg.showMessage("nomorebet");
            Dialogue.showMessage("nomorebet");
        }
    }

    /// <summary>
    /// Starts a new round; unsubscribing before subscribing keeps exactly one tick handler attached
    /// even when start_timer follows initial_start or repeats.
    /// </summary>
    void HandleStartTimer(SimpleJSON.JSONNode response)
    {
        Debug.Log("START TIMER RECEIVED");

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        gameData.winNumber = response["last_win_no"].AsInt;

        TimeManager.Instance.SyncClock(
            response["currentServerTimeStamp"].AsLong,
            response["nextDrawTimeStamp"].AsLong,
            0f
        );

        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

        ReadHistory(response);
        showHistory();

        newRoundStart();
    }

    /// <summary>
    /// Copies entries into the shared history arrays, capped at their length of five; sideHistory
    /// is indexed in step with history, and entries beyond the payload count keep old values.
    /// </summary>
    void ReadHistory(SimpleJSON.JSONNode response)
    {
        var winHist = response["history"];
        var sideHist = response["sideHistory"];
        if (winHist == null) return;
        int count = Mathf.Min(winHist.Count, gameData.historyWinNo.Length);
        for (int i = 0; i < count; i++)
        {
            gameData.historyWinNo[i] = winHist[i].AsInt;
            gameData.historySide[i] = sideHist[i].AsInt;
        }
    }

    /// <summary>
    /// Stores the result ahead of the zero tick; the server's total_bet replaces the local total,
    /// and the game summary lists gain one entry only when the player had a bet.
    /// </summary>
    void HandleRollNumber(SimpleJSON.JSONNode response)
    {
        gameData.winReceived = true;

        int winNo = response["numb"].AsInt;
        gameData.winNumber = winNo;
        gameData.winAmount = response["win_amount"].AsFloat;
        gameData.totalBet = response["total_bet"].AsInt;
        gameData.bonus = response["bonus"].AsInt;

        Debug.Log("WIN NUMBER = " + winNo + " | WIN = " + gameData.winAmount + " | BET = " + gameData.totalBet + " | BON = " + gameData.bonus);

        // Cleared before filling so a repeated win_generated replaces the deal instead of
        // appending to it.
        DistributingCardList.Clear();
        var distributingCards = response["distributing_cards"].AsArray;
        for (int i = 0; i < distributingCards.Count; i++)
        {
            DistributingCardList.Add(distributingCards[i].AsInt);
        }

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
    /// Marks the round as sent and clears any earlier win first, so the zero tick waits for a fresh
    /// win_generated; the request carries every slot in button order plus the payout for each
    /// possible result.
    /// </summary>
    public async void SendValues()
    {
        try
        {
            gameData.betSend = true;
            gameData.winReceived = false;
            gameData.winNumber = -1;
            JSONObject request = new JSONObject();
            request["purpose"] = "values";
            request["uniqid"] = gameData.gameCount;
            request["dev"] = gameData.gameType;
            request["total_bet"] = gameData.totalBet;
            request["current_balance"] = gameData.playerCredit;

            // One value per button in BetPosButtons order; the receiver can only tell slots apart
            // by position.
            JSONArray betValues = new JSONArray();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                var betPos = BetPosButtons[i].GetComponent<ABBetPos>();
                betValues.Add(betPos.BetVal);
            }
            request["bet_values"] = betValues;

            request["player_id"] = gameData.playerId;
            request["agent_id"] = gameData.gameAgent;
            request["stock_id"] = gameData.gameStockey;

            // Slots 22 and 23 hold the Andar and Bahar bets; their 1.95 multiple is added on top
            // of each card-based payout below.
            double Andar = BetPosButtons[22].GetComponent<ABBetPos>().BetVal,
                   Bahar = BetPosButtons[23].GetComponent<ABBetPos>().BetVal;

            // 104 entries: win numbers 1 to 52 with Andar winning, then 1 to 52 with Bahar.
            // Example: 10 on slot 22 and nothing else gives 19.5 in each of the first 52 entries
            // and 0 in the last 52.
            JSONArray winValues = new JSONArray();

            for (int win_no = 1; win_no <= 52; win_no++)
                winValues.Add(winValueAtPos(win_no) + Andar * 1.95);

            for (int win_no = 1; win_no <= 52; win_no++)
                winValues.Add(winValueAtPos(win_no) + Bahar * 1.95);

            request["win_values"] = winValues;
            request["agent_id"] = gameData.gameAgent;
            request["stock_id"] = gameData.gameStockey;

            // The request goes out only on an open socket; otherwise it is just logged, with
            // betSend still set.
            if (socket != null && socket.State == WebSocketState.Open)
            {
                string json = request.ToString();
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
            Debug.Log("SendValues error: " + e.ToString());
        }
    }
    /// <summary>
    /// Sums what the current bets would pay if card win_no (1–52) came up, apart from Andar or
    /// Bahar: one suit slot at 3.75, one suit-pair slot at 1.95, the rank slot at 12, and one range
    /// slot at 2 or 12.
    /// </summary>
    double winValueAtPos(int win_no)
    {
        string Side = "Hearts";
        double win_value = 0.0;

        // 1–13 Hearts, 14–26 Diamond, 27–39 Spade, 40–52 Clubs; a number outside 1–52 keeps the
        // Hearts default.
        if (win_no > 0 && win_no <= 13) Side = "Hearts";
        else if (win_no >= 14 && win_no <= 26) Side = "Diamond";
        else if (win_no >= 27 && win_no <= 39) Side = "Spade";
        else if (win_no >= 40 && win_no <= 52) Side = "Clubs";

        switch (Side)
        {
            case "Spade":
                win_value += BetPosButtons[18].GetComponent<ABBetPos>().BetVal * 3.75;
                win_value += BetPosButtons[21].GetComponent<ABBetPos>().BetVal * 1.95;
                break;
            case "Clubs":
                win_value += BetPosButtons[19].GetComponent<ABBetPos>().BetVal * 3.75;
                win_value += BetPosButtons[21].GetComponent<ABBetPos>().BetVal * 1.95;
                break;
            case "Hearts":
                win_value += BetPosButtons[16].GetComponent<ABBetPos>().BetVal * 3.75;
                win_value += BetPosButtons[20].GetComponent<ABBetPos>().BetVal * 1.95;
                break;
            case "Diamond":
                win_value += BetPosButtons[17].GetComponent<ABBetPos>().BetVal * 3.75;
                win_value += BetPosButtons[20].GetComponent<ABBetPos>().BetVal * 1.95;
                break;
        }
        // Rank is win_no mod 13 with 0 mapped to 13, so 13, 26, 39 and 52 are rank 13. Example:
        // win_no 20 is Diamond, 20 % 13 = 7, so slot 6 pays 12x and slot 14 pays 12x.
        var card = win_no % 13;
        if (card == 0) card = 13;
        int cardPos = card - 1;

        win_value += (BetPosButtons[cardPos].GetComponent<ABBetPos>().BetVal * 12);

        // Exactly one range applies per rank. Example: 10 on slot 16, 5 on slot 0, win_no 1:
        // Hearts gives 37.5, rank 1 gives 60 from slot 0 plus slot 13 at 2x, total 97.5 if the
        // rest are empty.
        if (card > 0 && card < 7) win_value += ((BetPosButtons[13].GetComponent<ABBetPos>().BetVal) * 2);
        if (card == 7) win_value += ((BetPosButtons[14].GetComponent<ABBetPos>().BetVal) * 12);
        if (card > 7 && card <= 13) win_value += ((BetPosButtons[15].GetComponent<ABBetPos>().BetVal) * 2);

        return win_value;
    }

    /// <summary>
    /// Any socket error ends play on this screen: the error panel is shown and the socket closed.
    /// </summary>
    void SocketIoError(string error)
    {
        Debug.Log("WebSocket IO Error: " + error);
        showNetworkError();
    }

    /// <summary>
    /// A close during closeThisGame or sessionExpired is expected; any other close is handled as a
    /// network failure.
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
    /// Stops round activity: the tick handler is removed so no timed step fires, betting is locked,
    /// the panel is shown and the socket closed; nothing happens once closing has begun.
    /// </summary>
    void showNetworkError()
    {
        if (isClosingGame) return;
        AudioManager.Instance.StopSFX();
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        showInitialInteractables();
        if (networkErrorMsg != null)
            networkErrorMsg.SetActive(true);
        CloseSocket();
    }

    /// <summary>
    /// Drains the socket's queued events every frame; without this call no message, open, error or
    /// close callback would run.
    /// </summary>
    void Update()
    {
        if (socket != null)
            socket.DispatchMessageQueue();
    }

    /// <summary>
    /// Handlers are removed before Close so the close it causes cannot re-enter SocketOnClose and
    /// showNetworkError; unlike the exit paths, the socket reference is kept.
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
                await socket.Close();
        }
        catch (Exception ex)
        {
            Debug.LogWarning("CloseSocket error: " + ex.Message);
        }
    }

    /// <summary>
    /// Releases timer, invokes, coroutines and socket handlers when the object goes away;
    /// isDestroyed is set first so messages dispatched during teardown are ignored.
    /// </summary>
    async void OnDestroy()
    {
        isDestroyed = true;
        Debug.Log("managerBlueRoulette OnDestroy");

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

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

    #region Game Logic

    /// <summary>
    /// Idle state before connecting: loading backdrop on, default chip reapplied, every slot
    /// emptied, totals shown and all bet controls locked.
    /// </summary>
    void ABInitialScene()
    {
        AndarBaharLoadingBg.SetActive(true);
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
    }

    /// <summary>
    /// Opens bet slots and chips only with positive credit, otherwise prompts a top-up; Info and
    /// Close become usable either way.
    /// </summary>
    void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0)
        {
            Popupmsg.showMessage("topup");
            Dialogue.showMessage("topup");
        }
        else
        {
            EnableBetPosClicks();
        }
        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    /// <summary>
    /// Locks Double, Repeat, Clear, every bet slot and chip, and closes the info page.
    /// </summary>
    void showInitialInteractables()
    {
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        ClearButton.interactable = false;
        DisableBetPosClicks();
    }

    /// <summary>
    /// With chips down, Double and Clear are on and Repeat off; with none, Repeat turns on only
    /// when a previous bet exists and current credit covers it.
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
            if ((gameData.previousBetAmount > 0) && (gameData.previousBetAmount <= gameData.playerCredit))
            {
                RepeatButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Bet and win values of zero or less show as 0.00, while the balance is printed as it is with
    /// two decimals.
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
            var betPos = BetPosButtons[i].GetComponent<ABBetPos>();
            betPos.resetValues();
        }
    }

    /// <summary>
    /// Fills one box per history slot and skips slots holding -1; the win number and side value
    /// index the sprite arrays directly, so they must lie inside them.
    /// </summary>
    void showHistory()
    {
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<ABHistoryBox>().setHistory(HistorySprites[gameData.historyWinNo[i]], HistorySideSprites[gameData.historySide[i]]);
            }
        }
    }

    /// <summary>
    /// Locks every slot and chip and also Info, closing the info page if it was open.
    /// </summary>
    void DisableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            var betPos = BetPosButtons[i].GetComponent<ABBetPos>();
            betPos.setDeActive(BetPosButtons[i]);
        }

        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }
        InfoButton.interactable = false;
        infopage.closeInfoPage();
    }

    /// <summary>
    /// Unlocks slots and chips, then sets Double, Repeat and Clear from the current total.
    /// </summary>
    void EnableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            var betPos = BetPosButtons[i].GetComponent<ABBetPos>();
            betPos.setActive(BetPosButtons[i]);
        }

        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setActive();
        }
        changeButtonInteractables();
        infopage.closeInfoPage();
    }

    /// <summary>
    /// Sets the active chip value in gameData and lets the selection manager show its default chip.
    /// </summary>
    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }

    /// <summary>
    /// A non-positive chip value means remove: a click then empties the slot. Otherwise the chip is
    /// added only if credit covers it and the slot stays within MaxBetVal. Example: credit 20, chip
    /// 5, slot 95 of max 100 gives credit 15 and slot 100.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            ABBetPos betpos = betposbutton.GetComponent<ABBetPos>();

            if (gameData.coinValue > 0)
            {
                if ((gameData.playerCredit >= gameData.coinValue) && ((betpos.BetVal + gameData.coinValue) <= betpos.MaxBetVal))
                {
                    AudioManager.Instance.S2WPro_PlayChipPlacingSound();

                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(betpos);
                }
                else if (gameData.playerCredit < gameData.coinValue)
                {
                    Popupmsg.showMessage("topup");
                    Dialogue.showMessage("topup");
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
    /// Adds the chip to the slot after credit and total were already adjusted by the caller, then
    /// refreshes totals and buttons.
    /// </summary>
    void addValuesInBetPos(ABBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Refunds the slot's whole amount to credit and takes it off the total, so credit plus total
    /// bet stays unchanged.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            ABBetPos betpos = betposbutton.GetComponent<ABBetPos>();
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
    /// Refunds every slot in turn; totalBet ends at 0 when it matched the sum of the slots.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.S2WPro_PlayChipRemovalSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                var betpos = BetPosButtons[i].GetComponent<ABBetPos>();
                gameData.playerCredit += betpos.BetVal;
                gameData.totalBet -= betpos.BetVal;

                betpos.resetValues();

            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Takes one chip's worth off a slot, or whatever is left if less remains.
    /// </summary>
    public void RemoveBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            ABBetPos betpos = betposbutton.GetComponent<ABBetPos>();
            if (betpos.BetVal > 0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();

                reduceValuesInBetPos(betpos);
            }
        }
    }

    /// <summary>
    /// Example: chip 10 on a slot holding 4 refunds 4 and empties it; chip 10 on a slot holding 25
    /// refunds 10 and leaves 15.
    /// </summary>
    void reduceValuesInBetPos(ABBetPos betpos)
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
    /// Doubles each non-empty slot of at most 2500 when credit covers the whole current total.
    /// Example: slots 100 and 3000, credit 5000: only the 100 slot doubles, credit becomes 4900 and
    /// the total 3200.
    /// </summary>
    public void DoubleButtonClick()
    {
        if (gameData.totalBet > 0 && (gameData.playerCredit >= gameData.totalBet))
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                var betpos = BetPosButtons[i].GetComponent<ABBetPos>();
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
            Dialogue.showMessage("topup");
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Snapshot for Repeat taken when the server accepts the bets: copies as many slots as betArray
    /// holds (24) and records the total.
    /// </summary>
    void storeRebetDatas()
    {
        for (int i = 0; i < gameData.betArray.Length; i++)
        {
            ABBetPos betpos = BetPosButtons[i].GetComponent<ABBetPos>();
            gameData.betArray[i] = betpos.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    /// <summary>
    /// Restores the last accepted bets only on an empty table and when credit covers the whole
    /// previous total; slots are set, not added, so exactly previousBetAmount is charged.
    /// </summary>
    public void PrevButtonClick()
    {
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && (gameData.previousBetAmount <= gameData.playerCredit))
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                BetPosButtons[i].GetComponent<ABBetPos>().setValuesTo(gameData.betArray[i]);
            }
            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;

            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Hands the dealt cards and the win number to the card show.
    /// </summary>
    void startCardShows()
    {
        cardShowManager.startShow(DistributingCardList, gameData.winNumber);
    }

    /// <summary>
    /// Only "Andar" and "Bahar" highlight a slot; any other value leaves both unchanged.
    /// </summary>
    void HighLightWinningPos(string Side)
    {
        if (Side == "Andar")
            BetPosButtons[22].GetComponent<ABBetPos>().showHighLight(true, false);
        if (Side == "Bahar")
            BetPosButtons[23].GetComponent<ABBetPos>().showHighLight(true, false);
    }

    /// <summary>
    /// Ends the round after dealing: credits the win, clears the round flags so the next 5 tick may
    /// send again, then schedules the result screens and the balance refresh one second later.
    /// </summary>
    public void cardDistributionCompleted(string Side)
    {
        gameData.playerCredit += gameData.winAmount;
        HighLightWinningPos(Side);
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;

        // A bonus above 1 gets its popup; newRoundStart resets bonus to 1.
        if (gameData.bonus > 1)
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }

        if (gameData.winAmount > 0)
        {
            Invoke("delayedCallWithWin", 1f);
        }
        else
        {
            Invoke("delayedCallWithoutWin", 1f);
        }
        // Runs alongside the result popup and overwrites playerCredit with the server's balance
        // once the request succeeds.
        Invoke("serverDataUpdate", 1f);
    }

    /// <summary>
    /// Plays the win feedback and popup, refreshes totals and history, and reopens Info and Close
    /// for the wait before the next round.
    /// </summary>
    void delayedCallWithWin()
    {
        CancelInvoke("delayedCallWithWin");
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.S2WPro_PlayWinSound();
            WinPopupClass.ShowPopup(gameData.winAmount);
            UpdateScoreBoard();
            showHistory();
        }
        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    /// <summary>
    /// No-win path: refreshes totals and history, shows the wait prompt and reopens Info and Close.
    /// </summary>
    void delayedCallWithoutWin()
    {
        CancelInvoke("delayedCallWithoutWin");
        UpdateScoreBoard();
        showHistory();
        Popupmsg.showMessage("wait");
        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    /// <summary>
    /// Starts the balance refresh; it is stopped by StopAllCoroutines if the game closes first.
    /// </summary>
    void serverDataUpdate()
    {
        CancelInvoke("serverDataUpdate");
        StartCoroutine(getServerdata());
    }

    /// <summary>
    /// Posts a gameload request with a bearer header whose name comes from gameData.roomAuth; up to
    /// three attempts, one second apart, and the third failure closes the game.
    /// </summary>
    public IEnumerator getServerdata()
    {
        int retries = 3;

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "gameload");

            using (UnityWebRequest req = UnityWebRequest.Post(gameData.smartGameStartURL, form))
            {
                req.timeout = gameData.requestTimeOut;
                req.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                yield return req.SendWebRequest();

                if (req.result == UnityWebRequest.Result.Success)
                {
                    OnGetServerdataComplete(req.downloadHandler.text);
                    break;
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + req.error);
                    Debug.LogWarning("Response: " + req.downloadHandler.text);

                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        OnGetServerdataError(req.error);
                    }
                }
            }
        }
    }

    /// <summary>
    /// On success the server balance replaces local credit and play_count becomes the round id sent
    /// as uniqid; an expired session goes to Login, while any other refusal or a parse error goes
    /// to the Lobby.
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
        catch (Exception ex)
        {
            Debug.Log(ex);
            closeThisGame();
        }
    }

    /// <summary>
    /// A refresh that failed all attempts ends the game and returns to the Lobby.
    /// </summary>
    void OnGetServerdataError(string error)
    {
        Debug.Log("big error....." + error);
        closeThisGame();
    }

    /// <summary>
    /// Clears the previous round's popups, cards, flags and totals before betting opens; bonus
    /// returns to 1, not 0.
    /// </summary>
    void newRoundStart()
    {
        WinPopupClass.HidePopup();
        Popupmsg.hideMessage();
        bonusPopup.HideBonus();
        cardShowManager.ResetCardHolders();
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;
        gameData.winAmount = 0;
        gameData.totalBet = 0;
        gameData.bonus = 1;
        DistributingCardList.Clear();
        UpdateScoreBoard();
        ResetBetPosValues();
        AudioManager.Instance.Play_RoulettePlaceYourBetSound();
        Dialogue.showMessage("placebet");
        enableBettingConditions();
    }

    /// <summary>
    /// Same teardown as closeThisGame but ends in the Login scene; the shared isClosingGame flag
    /// lets only the first of the two run.
    /// </summary>
    public async void sessionExpired()
    {
        if (isClosingGame)
            return;

        isClosingGame = true;
        Debug.Log("Closing Roulette Game...");

        // -------- Cancel Timer --------
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        // -------- Cancel Invokes --------
        CancelInvoke();
        StopAllCoroutines();

        // -------- Stop Audio --------
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopSFX();
        }

        // -------- Close Socket --------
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
            catch (Exception ex)
            {
                Debug.LogWarning("Socket close error: " + ex.Message);
            }
            socket = null;
        }

        // -------- Load Login --------
        SceneManager.LoadScene("Login");
    }

    /// <summary>
    /// Exit button: plays a click, then runs the normal close path to the Lobby.
    /// </summary>
    public void exitButton_clicked()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        closeThisGame();
    }

    /// <summary>
    /// Releases the timer, invokes, coroutines, audio and socket before loading the Lobby; handlers
    /// are removed before Close so the close event cannot bring up the network panel.
    /// </summary>
    public async void closeThisGame()
    {
        if (isClosingGame)
            return;

        isClosingGame = true;
        Debug.Log("Closing Andar Bahar Game...");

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
            catch (Exception ex)
            {
                Debug.LogWarning("Socket close error: " + ex.Message);
            }
            socket = null;
        }

        SceneManager.LoadScene("Lobby");
    }
    #endregion
}
