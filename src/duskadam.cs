/*
 * Runs the betting table for one round after another. It reacts to each second tick from
 * TimeManager, lets the player stack chips on 12 positions, posts the bet and later the claim to
 * the server, and hands the winning number to the wheel animation. Most round state lives in
 * static gameData fields (playerCredit, totalBet, betSend, betAccepted, winAmount, winReceived),
 * which this class and the bet positions read and write. A round runs in this order: bets while
 * more than 10 seconds remain, an automatic send at 10, a result request at 5, the wheel at 0,
 * then WheelRotationCompleted either clears the board or offers Take, whose claim call resyncs the
 * clock and reopens betting. Request failures after retries leave for Lobby, and an "expired"
 * reply goes to Login.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using System;
using TMPro;

public class duskadam : MonoBehaviour
{
    //UI
    public TMP_Text playerNameTxt, balanceTxt, totalBetTxt, totalWinTxt, msgTxt;
    /// <summary>
    /// Indices 0 to 11 are read directly by setValuesOnBetPos, sendBetToServer, storeRebetDatas and
    /// PrevButtonClick, and gameData.winNumber indexes it in HighLightWinningPos. So it needs at
    /// least 12 entries, each carrying a duskadamBetPos.
    /// </summary>
    public Button[] BetPosButtons; //Bet options UI
    public duskadamCoinButton[] Coins; //coin selection options ui
    public duskadamHistoryItem[] HistoryBox;  //list of last 10 game results
    /// <summary>
    /// Indexed directly by a winning number taken from history, so it needs one sprite for every
    /// number the server can return.
    /// </summary>
    public Sprite[] HistorySprites; //sprites for each winning number

    //References
    public gameCounterUpdate gameCounterUpdateClass;
    public duskadamCoinSelectionManager coinSelectionManagerClass;
    public duskadamWinManager duskadamWinManagerClass;
    public duskadamWinAnimationManager winAnimationController; //rotates wheel
    public duskadamBonusAnim duskadamBonusAnimClass;
    public Button BetButton, PrevButton, TakeButton, ClearButton, DblButton;
    public GameObject BetButtonAnim, PrevBtnAnim, TakeButtonAnim, coinfallAnim;
    public GameObject clockBaseBlink;
    public popperEffect popper;

    [SerializeField] private TMP_Text timerTxt;
    /// <summary>
    /// Seconds left, mirrored from each TimeManager tick. Code that runs outside a tick (scene
    /// entry, claim success, wheel end) compares against it to decide whether betting may reopen or
    /// the result must be fetched at once.
    /// </summary>
    private float remainingTime;//Game Timer

    //Timing
    private float requestStartTime; //used for latency compensation
    /// <summary>
    /// Handle to the balance count-up, kept so a successful claim can stop it before the server's
    /// balance is written.
    /// </summary>
    private Coroutine takeRoutine;

    /// <summary>
    /// Runs before Start, so TimeManager.Instance must already exist. The coin is reset to 2 and
    /// the round flags cleared on every scene load, while totalBet, winAmount and betAccepted are
    /// left as they are so Start can restore a round already in progress.
    /// </summary>
    void Awake()
    {
        // Initialize UI
        playerNameTxt.text = gameData.playerName;
        balanceTxt.text = gameData.playerCredit.ToString();
        msgTxt.text = "FOR AMUSEMENT ONLY";
        timerTxt.text = "";

        gameData.coinValue = 2;
        gameData.winReceived = false;
        gameData.wheelRotationWait = false;
        gameData.gameCounterUpdated = false;

        // 🔹 Initialize timer AFTER TimeManager exists
        remainingTime = TimeManager.Instance.RemainingTime;

        // 🔹 Subscribe to TimeManager
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;
    }

    void Start()
    {
        duskadamInitialScene();
    }

    /// <summary>
    /// Removes the tick handler so seconds stop reaching this destroyed object. The null check
    /// covers TimeManager already being gone when the scene unloads.
    /// </summary>
    void OnDestroy()
    {
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        CancelInvoke();
        StopAllCoroutines();
    }

    /// <summary>
    /// Only the exact values 0, 5, 10, 30 and 60 trigger round steps. If a second is never
    /// delivered, that step is skipped for the round.
    /// </summary>
    void OnTimerSecondChanged(int seconds)
    {
        
        // Formats whole seconds as minutes and seconds, for example 75 becomes "01:15".
        timerTxt.text = TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");


        remainingTime = seconds;

        switch (remainingTime)
        {
            // If the win result has already arrived, the wheel spins now. Otherwise
            // wheelRotationWait records that the spin is still owed.
            case 0:
                if (gameData.winReceived)
                {
                    rotateWheel();
                }
                else
                {
                    gameData.wheelRotationWait = true;
                }
                // Restarts the local countdown with a zero timestamp, the full game time and zero
                // latency, independent of any server reply.
                TimeManager.Instance.SyncClock(
                    0,                      // server timestamp
                    gameData.totalGameTime,
                    0f                      // latency ab zero rehti hai
                    );

                break;

            // A stored winAmount above zero skips the request, so an unclaimed win is not fetched
            // again.
            case 5:
                if (gameData.winAmount == 0f)
                {
                    callWinAccess();
                }
                break;

            // Betting closes here. A board with chips that has not been sent is sent now, and the
            // early break leaves the case while callBetSendingCoroutine locks the controls. In
            // every other case everything is locked, and either Take is offered for an unclaimed
            // win or the closed message is shown.
            case 10:
                if (gameData.totalBet > 0 && !gameData.betAccepted && !gameData.betSend)
                {
                    callBetSendingCoroutine();
                    break;
                }
                showInitialInteractables();
                if (gameData.totalBet > 0 && gameData.betAccepted && gameData.winAmount > 0f)
                {
                    msgTxt.text = "TAKE THE WINNING POINTS TO MAKE NEXT BETS";
                    maketakeBtnActive();
                }
                else
                {
                    msgTxt.text = "NO MORE BET";
                }
                break;

            case 30:
                // The flag is set before the coroutine starts, so a repeated 30 tick cannot start
                // a second counter update.
                if (!gameData.gameCounterUpdated)
                {
                    gameData.gameCounterUpdated = true;
                    StartCoroutine(gameCounterUpdateClass.UpdateGameCounter());
                }
                break;

            // TimeSpan.FromSeconds(60) formats as "01:00", so the display is overwritten to show
            // "00:00" instead.
            case 60:
                timerTxt.text = "00:00";
                break;
        }

        // The flag is cleared on every other second, so the 30 step fires again in the next round.
        if (remainingTime != 30) gameData.gameCounterUpdated = false;

        // Clock Blink
        if (remainingTime <= 15 && remainingTime > 10)
            clockBaseBlink.SetActive(true);
        else
            clockBaseBlink.SetActive(false);

        // Tick Sound
        if (remainingTime < 10 && remainingTime > 0)
            AudioManager.Instance.PlayTicSound();
    }

        // --------------------------
    // SYSTEM
    // --------------------------

    //To start with the initial scene
    void duskadamInitialScene()
    {
        // Rebuilds the table from gameData when the scene starts, so a player who returns
        // mid-round sees their chips. Positions are reset before setValuesOnBetPos copies betArray
        // into them.
        duskadamBonusAnimClass.showLastBonus(gameData.bonus);
        showHistory();
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
        // When totalBet is nonzero on entry, the board is restored. Either Take is shown for a
        // stored win, or the accepted message is shown and the result is requested if five or
        // fewer seconds remain, since the 5 tick may already have passed.
        if(gameData.totalBet > 0)
        {
            setValuesOnBetPos();
            if(gameData.winAmount > 0f)
            {
                msgTxt.text = "TAKE THE WINNING POINTS TO MAKE NEXT BETS";
                maketakeBtnActive();
            }
            else
            {
                msgTxt.text = "BET ACCEPTED";
                if(remainingTime <= 5f)
                    callWinAccess();
            }
        }
        else
        {
            // Betting opens only with more than 11 seconds left. For example, entering at 12 opens
            // it, but entering at 11 leaves it locked until the next round.
            if (remainingTime > 11f)
            {
                enableBettingConditions();
            }
            if (remainingTime <= 5f)
            {
                callWinAccess();
            }
        }
    }

    //when winner make the take-button interactable
    void maketakeBtnActive()
    {
        // Hides Bet and Prev with their animations and shows only Take, so claiming is the one
        // action left while a win is unclaimed. Bet positions are not touched here.
        BetButton.interactable = false;
        BetButton.gameObject.SetActive(false);
        BetButtonAnim.SetActive(false);
        PrevButton.interactable = false;
        PrevButton.gameObject.SetActive(false);
        PrevBtnAnim.SetActive(false);
        TakeButton.interactable = true;
        TakeButton.gameObject.SetActive(true);
        TakeButtonAnim.SetActive(true);
    }

    //If result not yet updated for next-round make bets as interactable
    void enableBettingConditions()
    {
        // With zero or negative credit, only the top-up message is shown and the positions and
        // coins stay locked.
        if (gameData.playerCredit <= 0f)
        {
            msgTxt.text = "PLEASE TOPUP TO PLACE BET!";
        }
        else
        {
            msgTxt.text = "MINIMUM BET IS 2";
            EnableBetPosClicks();
        }
    }

    /// <summary>
    /// Locks every action button, every position and every coin at round steps that close betting.
    /// Bet stays visible but disabled, and is swapped for Prev when a previous bet exists and the
    /// board is empty.
    /// </summary>
    void showInitialInteractables()
    {
        BetButton.interactable = false;
        PrevButton.interactable = false;
        TakeButton.interactable = false;
        ClearButton.interactable = false;
        DblButton.interactable = false;

        BetButtonAnim.SetActive(false);
        PrevBtnAnim.SetActive(false);
        TakeButtonAnim.SetActive(false);

        BetButton.gameObject.SetActive(true);
        PrevButton.gameObject.SetActive(false);
        TakeButton.gameObject.SetActive(false);

        if (gameData.previousBetAmount > 0 && gameData.totalBet == 0)
        {
            BetButton.gameObject.SetActive(false);
            PrevButton.gameObject.SetActive(true);
        }

        DisableBetPosClicks();
    }

    //based on the amount in the full board enable-disable Buttons
    void changeButtonInteractables()
    {
        // Called after every change to the board. With chips down, Bet, Clear and Double are
        // enabled. Double is turned off when credit is below totalBet, because doubling costs up
        // to the whole current total; for example, a total of 40 with credit 30 disables it.
        if (gameData.totalBet > 0)
        {
            BetButton.interactable = true;
            PrevButton.interactable = false;
            TakeButton.interactable = false;
            ClearButton.interactable = true;
            DblButton.interactable = true;
            BetButtonAnim.SetActive(true);
            PrevBtnAnim.SetActive(false);
            TakeButtonAnim.SetActive(false);
            BetButton.gameObject.SetActive(true);
            PrevButton.gameObject.SetActive(false);
            TakeButton.gameObject.SetActive(false);

            if (gameData.playerCredit < gameData.totalBet)
            {
                DblButton.interactable = false;
            }
        }
        else
        {
            BetButton.interactable = false;
            PrevButton.interactable = false;
            TakeButton.interactable = false;
            ClearButton.interactable = false;
            DblButton.interactable = false;
            BetButtonAnim.SetActive(false);
            TakeButtonAnim.SetActive(false);
            PrevBtnAnim.SetActive(false);
            BetButton.gameObject.SetActive(true);
            PrevButton.gameObject.SetActive(false);
            TakeButton.gameObject.SetActive(false);

            // A coinValue of zero is the removal mode in PlaceBet. An empty board switches back to
            // the 2 coin.
            if (gameData.coinValue == 0)
            {
                gameData.coinValue = 2;
                DefaultCoinSelected(gameData.coinValue);
            }

            Debug.Log("llllllllllllllllll......" + gameData.previousBetAmount);

            // Prev is offered only when the previous total is affordable. For example, a previous
            // bet of 100 with credit 80 keeps Bet shown instead.
            if (gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit)
            {
                PrevButton.interactable = true;
                PrevButton.gameObject.SetActive(true);
                PrevBtnAnim.SetActive(true);
                BetButton.gameObject.SetActive(false);
            }
        }
    }

    //if existing bets are there set the values on the betpositions
    void setValuesOnBetPos()
    {
        // Copies a fixed 12 entries from gameData.betArray, which storeRebetDatas fills only after
        // a bet is accepted.
        for (int i = 0; i < 12; i++)
        {
            BetPosButtons[i].GetComponent<duskadamBetPos>().setValuesTo(gameData.betArray[i]);
        }
    }

    //BETS
    //Change the values on Score Board alone
    void UpdateScoreBoard()
    {
        // Zero totals are shown as blank text rather than "0".
        if (gameData.totalBet > 0)
        {
            totalBetTxt.text = gameData.totalBet.ToString();
        }
        else
        {
            totalBetTxt.text = "";
        }

        if (gameData.winAmount > 0f)
        {
            totalWinTxt.text = gameData.winAmount.ToString();
        }
        else
        {
            totalWinTxt.text = "";
        }

        balanceTxt.text = gameData.playerCredit.ToString();
    }

    //reset all bet position values
    void ResetBetPosValues()
    {
        // resetValues also removes any win highlight, so this also clears the previous round's
        // highlighted position.
        for (int i = 0; i < (BetPosButtons.Length); i++)
        {
            BetPosButtons[i].GetComponent<duskadamBetPos>().resetValues();
        }
    }

    //sets using from the history arrays
    void showHistory()
    {
        // A -1 in historyWinNo marks an empty slot, and that box is left unchanged. The loop is
        // bounded by HistoryBox.Length, so historyWinNo and historyBonus need at least that many
        // entries; onTakeAmountSuccess resizes them to whatever the server returns.
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].setHistory(gameData.historyWinNo[i], HistorySprites[gameData.historyWinNo[i]], gameData.historyBonus[i]);
            }
        }
    }

    //Enable-Disable bet position and coin clicks based on timer
    void DisableBetPosClicks()
    {
        // Locks the coins as well as the positions, so the chip value cannot change while betting
        // is closed.
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;
        }
        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }
    }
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
    }

    //-----------------
    //COINS
    //-----------------
    //act as button click handled by duskadamCoinButton
    public void DefaultCoinSelected(int chipVal)
    {
        // Also the handler for the coin buttons. The selected value is kept in gameData so it
        // carries across every position.
        gameData.coinValue = chipVal; //update the gamedata chip value
        coinSelectionManagerClass.setDefaultCoin(); //calls class to change the UI
    }

    //-----------------
    //BETS
    //-----------------
    //Click handling
    public void PlaceBet(int index, Button betposbutton)
    {
        // Reached from single clicks and from hold repeats, so it rechecks interactable on each
        // call. A positive coin adds exactly one coin, or nothing: for example, BetVal 4990 with
        // coin 20 and a max of 5000 is refused rather than partly filled. A coin of zero or less
        // clears the whole position.
        if (betposbutton.interactable == true)
        {
            duskadamBetPos CurBet = betposbutton.GetComponent<duskadamBetPos>();
            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue && ((CurBet.BetVal + gameData.coinValue) <= CurBet.MaxBetVal))
                {
                    AudioManager.Instance.FunGreen_PlayChipPlace();
                    // Credit is deducted locally at once. The server sees the new amounts only
                    // when the bet is sent.
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(CurBet);
                }
            }
            else
            {
                if (CurBet.BetVal > 0)
                {
                    AudioManager.Instance.FunGreen_PlayChipRemove();
                    clearValuesInBetPos(betposbutton);
                }
            }
        }
    }

    //if bet accepted and button clicked add coins
    void addValuesInBetPos(duskadamBetPos betpos)
    {
        // Runs the local add(): the position first, then the scoreboard, then the buttons, so the
        // buttons see the updated totalBet.
        add(); //calculation and Update
        //Internal Function
        void add()
        {
            betpos.addValue(gameData.coinValue); //logic and change the ui
            UpdateScoreBoard(); //change the values on board
            changeButtonInteractables(); //change button activities based on the amount
        }
    }


    //-----------------
    //CLEAR
    //-----------------
    //double to click clear all bets
    public void clearValuesInBetPos(Button betposbutton)
    {
        // Refunds the position's full value to credit, then refreshes the board. A locked position
        // is ignored.
        if (betposbutton.interactable == true)
        {
            duskadamBetPos CurBet = betposbutton.GetComponent<duskadamBetPos>();
            if (CurBet.BetVal > 0)
            {
                gameData.playerCredit += CurBet.BetVal;
                gameData.totalBet -= CurBet.BetVal;
                CurBet.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    //click to remove all bets
    public void clearAllBetPos_Clicked()
    {
        // Refunds every position in one pass, including positions that hold zero, which add
        // nothing. The sound plays once for the whole clear.
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.FunGreen_PlayChipRemove();
            for (int i = 0; i < (BetPosButtons.Length); i++)
            {
                duskadamBetPos CurBet = BetPosButtons[i].GetComponent<duskadamBetPos>();
                gameData.playerCredit += CurBet.BetVal;
                gameData.totalBet -= CurBet.BetVal;
                CurBet.resetValues();
            }

            //done
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    //right click to remove a bet
    public void RemoveBet(int index, Button betposbutton)
    {
        // Right-click and hold counterpart of PlaceBet. Ignored on locked or empty positions.
        if (betposbutton.interactable == true)
        {
            duskadamBetPos CurBet = betposbutton.GetComponent<duskadamBetPos>();
            if (CurBet.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                reduceValuesInBetPos(CurBet);
            }
        }
    }

    //button clicked remove coins
    void reduceValuesInBetPos(duskadamBetPos betpos)
    {
        reduce(); //calculation and Update
        //Internal Function
        void reduce()
        {
            // Removes one coin's worth, or whatever is left if that is smaller. For example,
            // BetVal 3 with coin 5 refunds 3 and empties the position; BetVal 12 with coin 5
            // leaves 7.
            if (gameData.coinValue > betpos.BetVal)
            {
                gameData.playerCredit += betpos.BetVal; //logic
                gameData.totalBet -= betpos.BetVal;
                betpos.reduceValue(betpos.BetVal); //update the ui
            }
            else
            {
                gameData.playerCredit += gameData.coinValue; //logic
                gameData.totalBet -= gameData.coinValue;
                betpos.reduceValue(gameData.coinValue); //update the ui
            }

            UpdateScoreBoard(); //change the values on board
            changeButtonInteractables(); //change button activities based on the amount
        }
    }


    //-----------------
    //DOUBLE 
    //-----------------
    //if only the player have credit more than total bets and total bets are Greater-than zero
    public void DoubleButtonClick()
    {
        // The credit check uses the full totalBet, but only nonzero positions of 2500 or less are
        // doubled, so none passes the default 5000 maximum. For example, positions of 10 and 3000
        // (total 3010, credit 3010) double only the 10, costing 10.
        if (gameData.totalBet > 0)
        {
            if (gameData.playerCredit >= gameData.totalBet)
            {
                AudioManager.Instance.FunGreen_PlayChipPlace();
                for (int i = 0; i < BetPosButtons.Length; i++)
                {
                    duskadamBetPos CurBet = BetPosButtons[i].GetComponent<duskadamBetPos>();
                    if (CurBet.BetVal <= 2500 && CurBet.BetVal != 0)
                    {
                        gameData.playerCredit -= CurBet.BetVal;
                        gameData.totalBet += CurBet.BetVal;
                        CurBet.addValue(CurBet.BetVal);
                    }
                }
            }
        }

        //done
        UpdateScoreBoard();
        changeButtonInteractables();
    }



    //-------------
    //BET
    //-------------
    //if bet send and result call not yet sent
    public void BetButtonClick()
    {
        // Manual send. It shares callBetSendingCoroutine with the automatic send at 10 seconds.
        if (gameData.totalBet > 0)
        {
            if (!gameData.betAccepted)
            {
                AudioManager.Instance.FunGreen_PlayButtonClick();
                callBetSendingCoroutine();
            }
        }
    }

    //if betSend not accepted and totalbet is greated-than zero then call the coroutine to send
    void callBetSendingCoroutine()
    {
        // The betSend check stops a second request from starting while one is in flight or after a
        // bet is accepted.
        if (gameData.totalBet > 0 && (!gameData.betAccepted) && (!gameData.betSend))
        {
            showInitialInteractables();
            StartCoroutine(sendBetToServer());
        }
    }

    //Http coroutine
    IEnumerator sendBetToServer()
    {
        // betSend is set before any request, so later ticks and clicks cannot resend. Position
        // values are captured once, so every retry posts the same bets. There are up to three
        // attempts, one second apart, and after the third failure the game leaves for Lobby.
        int retries = 3;
        gameData.betSend = true;

        JSONArray betValues = new JSONArray();
        for (int i = 0; i < 12; i++)
        {
            betValues.Add(BetPosButtons[i].GetComponent<duskadamBetPos>().BetVal);
        }

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "bet");
            form.AddField("game_type", gameData.gameType);
            form.AddField("bet_values", betValues.ToString());
            // Credit and total are the local values, already reduced by the chips placed.
            form.AddField("player_credit", gameData.playerCredit.ToString());
            form.AddField("total_bet_amount", gameData.totalBet.ToString());

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameBetSendURL, form))
            {
                request.timeout = gameData.requestTimeOut;
                // The header name comes from gameData.roomAuth, and the value carries
                // gameData.gameKey as a bearer token.
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onBetSendingSuccess(request.downloadHandler.text);
                    break;
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);
                    if (retries > 0) yield return new WaitForSeconds(1f);
                    else onBetSendingError(request.error);
                }
            }
        }
    }

    //When sending call is success
    //Show all the bet placed UI and handle buttons as interactable and send as false,if error(Session expired)
    void onBetSendingSuccess(string json)
    {
        Debug.Log("Bet send response.." + json);

        try
        {
            msgTxt.text = "";
            JSONNode node = JSON.Parse(json);

            // A successful reply marks the bet accepted and stores it for rebet. The message
            // "expired" sends the player to Login, and any other reply or any exception while
            // handling it goes to Lobby.
            if (node["success"].AsBool)
            {
                msgTxt.text = "BET ACCEPTED";
                gameData.betAccepted = true;
                gameData.betSend = true;
                // Stored only after acceptance, so Prev replays the last bet the server accepted.
                storeRebetDatas();
            }
            else if (node["message"] == "expired")
            {
                sessionExpired();
            }
            else
            {
                closeThisGame();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            msgTxt.text = "";
            closeThisGame();
        }
    }

    //if bet sending is a failure
    void onBetSendingError(string error)
    {
        Debug.Log("Bet sending error....." + error);
        closeThisGame();
    }

    //if any error comes from the server
    public void sessionExpired()
    {
        // Stops pending invokes, coroutines and sounds before loading Login, so no request handler
        // runs on the old scene.
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Login");
    }



    //----------
    //WINNNING
    //----------
    //when time is over and no wins comes
    void callWinAccess()
    {
        // Shows the closed message and hands the result fetch to the win manager.
        msgTxt.text = "NO MORE BET";
        duskadamWinManagerClass.AccessWinValue();
    }


    //take the prizes
    public void takeButtonClicked()
    {
        // Requires a stored win on a bet that was both sent and accepted. Take is disabled at once
        // so a second click cannot start another claim.
        if (gameData.winAmount > 0f)
        {
            if (gameData.betAccepted && gameData.betSend)
            {
                AudioManager.Instance.FunGreen_PlayButtonClick();
                TakeButton.interactable = false;
                TakeButtonAnim.SetActive(false);
                callTakeWinAmountCoroutine();
            }
        }
    }
    void callTakeWinAmountCoroutine()
    {
        AudioManager.Instance.TitliSorat_PlayTakeSound();

        // The cast drops any fraction, for example 12.5 becomes 12. This affects only the
        // animation targets; the real balance comes from the server.
        int currentWinAmount = (int)gameData.winAmount;
        float currentBalance = gameData.playerCredit;

        int winAmount = (int)gameData.winAmount;
        float targetBalance = gameData.playerCredit + winAmount;

        // The count-up and the claim request run side by side. The success handler stops the
        // animation if it is still running, so the animation cannot overwrite the server's
        // balance.
        takeRoutine = StartCoroutine(AnimateTake(currentWinAmount, currentBalance, winAmount, targetBalance));
        StartCoroutine(sendTakeCallToServer());
    }


    IEnumerator sendTakeCallToServer()
    {
        int retries = 3;

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "Claiming");
            using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameClaimURL, form))
            {
                // Uses a fixed 5 second timeout, unlike the bet request, which uses
                // gameData.requestTimeOut.
                request.timeout = 5;
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                // Reset on every attempt, so the latency passed to SyncClock covers only the
                // request that succeeded.
                requestStartTime = Time.realtimeSinceStartup;
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onTakeAmountSuccess(request.downloadHandler.text);
                    break;
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);
                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        onTakeAmountError(request.error);
                    }
                }
            }
        }

    }

    void onTakeAmountSuccess(string json)
    {
        Debug.Log("take call response.." + json);

        try
        {
            msgTxt.text = "CLAIM SUCCESSFUL";
            JSONNode node = JSON.Parse(json);
            // On success the server's balance replaces local credit, and every round flag is
            // cleared so the next round starts empty.
            if (node["success"].AsBool)
            {
                //update amounts
                gameData.playerCredit = node["balance"].AsFloat;
                gameData.gameCount = node["play_count"];
                gameData.winAmount = 0f;
                gameData.totalBet = 0;
                gameData.betAccepted = false;
                gameData.winReceived = false;
                gameData.betSend = false;
                gameData.wheelRotationWait = false;
                //store datas
                JSONArray historyWins = node["history_number"].AsArray;
                // The history arrays take the length the server sends, and showHistory then reads
                // them up to HistoryBox.Length.
                gameData.historyWinNo = new int[historyWins.Count];
                for (int i = 0; i < historyWins.Count; i++)
                {
                    gameData.historyWinNo[i] = historyWins[i].AsInt;
                }
                JSONArray historybonus = node["history_bonus"].AsArray;
                gameData.historyBonus = new int[historybonus.Count];
                for (int i = 0; i < historybonus.Count; i++)
                {
                    gameData.historyBonus[i] = historybonus[i].AsInt;
                }

                gameData.winNumber = node["last_win_number"];
                gameData.bonus = node["last_bonus"];
                duskadamBonusAnimClass.showLastBonus(gameData.bonus);

                gameData.gameCounter = node["game_counter"].AsInt;
                // Time spent waiting for the reply is passed as latency to correct the server
                // timestamps.
                float timeTakenForRequest = Time.realtimeSinceStartup - requestStartTime;
                TimeManager.Instance.SyncClock(
                    node["currentServerTimeStamp"].AsLong,
                    node["nextDrawTimeStamp"].AsLong,
                    timeTakenForRequest
                );

                // The animation is stopped before UpdateScoreBoard writes the final balance and
                // the blank win.
                if (takeRoutine != null) StopCoroutine(takeRoutine);
                ResetBetPosValues();
                UpdateScoreBoard();
                showHistory();

                // Betting reopens at 11 or more seconds here, while scene entry requires more than
                // 11. For example, exactly 11 seconds left reopens betting after a claim but not
                // on entry.
                if (remainingTime >= 11f)
                {
                    changeButtonInteractables();
                    enableBettingConditions();
                }

                // A claim made in the last five seconds fetches the next result immediately, since
                // the 5 tick may already be past.
                if (remainingTime <= 5f)
                {
                    callWinAccess();
                }
            }
            else if (node["message"] == "expired")
            {
                sessionExpired();
            }
            else
            {
                closeThisGame();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            msgTxt.text = "";
            closeThisGame();
        }
    }

    void onTakeAmountError(string error)
    {
        Debug.Log("Bet sending error....." + error);
        closeThisGame();
    }
    // Helper coroutine
    IEnumerator AnimateTake(
    int currentWinAmount,
    float currentBalance,
    int winAmount,
    float targetBalance)
    {
        // Over 0.5 seconds, the displayed win counts down to 0 and the balance counts up to the
        // target. Mathf.Lerp clamps t to 1, so the last frame shows 0 and the target, for example
        // 150 shown as "150.00".
        int startWin = winAmount;
        float startBalance = currentBalance;

        float duration = 0.5f;
        float timer = 0f;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float t = timer / duration;

            int displayedWin =
                Mathf.RoundToInt(Mathf.Lerp(startWin, 0, t));

            int displayedBalance =
                Mathf.RoundToInt(Mathf.Lerp(startBalance, targetBalance, t));

            totalWinTxt.text = displayedWin.ToString();
            balanceTxt.text = displayedBalance.ToString("0.00");

            yield return null;
        }
    }


    void storeRebetDatas()
    {
        // Saves the 12 accepted position values and their total, which Prev and setValuesOnBetPos
        // later read.
        for (int i = 0; i < 12; i++)
        {
            gameData.betArray[i] = BetPosButtons[i].GetComponent<duskadamBetPos>().BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }


    //previous bet
    public void PrevButtonClick()
    {
        // Works only on an empty board with enough credit. It copies betArray into the positions
        // and charges previousBetAmount as one sum.
        if (gameData.previousBetAmount > 0)
        {
            if (gameData.totalBet <= 0)
            {
                if (gameData.previousBetAmount <= gameData.playerCredit)
                {
                    AudioManager.Instance.FunGreen_PlayButtonClick();
                    for (int i = 0; i < 12; i++)
                    {
                        BetPosButtons[i].GetComponent<duskadamBetPos>().setValuesTo(gameData.betArray[i]);
                    }
                    gameData.playerCredit -= gameData.previousBetAmount;
                    gameData.totalBet = gameData.previousBetAmount;


                    //done
                    UpdateScoreBoard();
                    changeButtonInteractables();
                }
            }
        }
    }



    //-----------------
    //CLOSE THIS GAME
    //-----------------
    //To exit through close button
    public void exitButton_clicked()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        closeThisGame();
    }

    /// <summary>
    /// Coroutines are stopped before the scene loads, so a pending request cannot call back into
    /// this object.
    /// </summary>
    public void closeThisGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.FunGreen_PlayButtonClick();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }



    //------------------
    //ANIMATION
    //------------------
    public void rotateWheel()
    {
        // Starts the wheel for gameData.winNumber. WheelRotationCompleted is the follow-up for the
        // round's outcome.
        msgTxt.text = "FOR AMUSEMENT ONLY";
        winAnimationController.PlayWinAnimation(gameData.winNumber);
    }

    void HighLightWinningPos()
    {
        // winNumber is used as a position index here, so it must be in the range 0 to 11.
        BetPosButtons[gameData.winNumber].GetComponent<duskadamBetPos>().Highlight(true);
    }

    /// <summary>
    /// Refreshes bonus and history and clears winReceived for the next round. On a win, totalBet,
    /// betSend and betAccepted are kept so takeButtonClicked's checks pass. On a loss they are
    /// cleared and the board is emptied, while betArray and previousBetAmount remain so Prev can
    /// replay the bet.
    /// </summary>
    public void WheelRotationCompleted()
    {
        duskadamBonusAnimClass.showLastBonus(gameData.bonus);
        showHistory();
        gameData.winReceived = false;

        if (gameData.winAmount > 0f)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.FunGreen_PlayWonSound();

            UpdateScoreBoard();
            HighLightWinningPos();

            msgTxt.text = "CONGRATULATIONS!!! YOU WIN.";
            popper.Play();
            maketakeBtnActive();
            // The coin fall plays only for bonus values 2 and 4.
            if (gameData.bonus == 2 || gameData.bonus == 4)
            {
                coinfallAnim.SetActive(true);
                coinfallAnim.GetComponent<funGreenCoinAnim>().startCoinAnim();
            }

        }
        else
        {
            AudioManager.Instance.FunGreen_PlayLoseSound();
            gameData.betAccepted = false;
            gameData.betSend = false;
            gameData.totalBet = 0;

            //done
            ResetBetPosValues();
            UpdateScoreBoard();
            changeButtonInteractables();

            msgTxt.text = "GAME OVER! PRESS REBET BUTTON OR MAKE NEW BET.";
            if (remainingTime >= 11f)
            {
                enableBettingConditions();
            }
        }
    }

}
