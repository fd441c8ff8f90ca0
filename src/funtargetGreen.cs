/*
 * Drives one screen of a wheel betting round. It mirrors the shared gameData state into text, bet
 * position buttons and chips, and lets the player stake credit on positions. It posts the bet to
 * the server, and later posts a claim that returns the new balance, the history and the server
 * clock. A per-second callback from TimeManager runs the round: at set seconds it closes betting,
 * sends an unsent bet, asks ftgWinManagerClass for the result, starts a clock resync and spins the
 * wheel. WheelRotationCompleted then either offers Take or resets the round, and every path that
 * moves credit refreshes the scoreboard and the button states.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;
using NativeWebSocket;
using DG.Tweening;

public class funtargetGreen : MonoBehaviour
{
    public TMP_Text playerNameTxt;
    public TMP_Text balanceTxt, totalBetTxt, totalWinTxt, msgTxt;
    public BonusPopupAnimator bonusPopup;
    public Button[] BetPosButtons;
    public Image[] Chips;
    public WheelSpinner wheelSpinner;
    public winNumberboxController winNumberboxControllerClass;
    public funGreenBonusAnim funGreenBonusAnimClass;
    public funGreenCoinAnim funGreenCoinAnimClass;
    public ftgWinManager ftgWinManagerClass;
    public gameCounterUpdate gameCounterUpdateClass;
    public GameObject[] HistoryBox;
    public Button BetButton;
    public Button PrevButton;
    public Button TakeButton;
    public Button ClearButton;
    public Button DblButton;
    public GameObject BetButtonAnim;
    public GameObject PrevBtnAnim;
    public GameObject TakeButtonAnim;
    public GameObject clockBaseBlink;
    [SerializeField] private TMP_Text timerTxt;
    /// <summary>
    /// Last second reported by TimeManager; GreenFunInitialScene, the claim handler and
    /// WheelRotationCompleted compare it against 5 and 11 to decide whether betting or a result
    /// request applies.
    /// </summary>
    private float remainingTime;
    /// <summary>
    /// Set at the start of each claim attempt, so the success handler measures the round trip of
    /// the attempt that succeeded.
    /// </summary>
    private float requestStartTime;
    /// <summary>
    /// Handle of the Take count-up animation, kept so the claim success handler can stop it before
    /// writing the server values.
    /// </summary>
    private Coroutine takeRoutine;

    void Awake()
    {
        playerNameTxt.text = gameData.playerName;
        balanceTxt.text = gameData.playerCredit + "";
        msgTxt.text = "For Amusement Only";
        timerTxt.text = "";
        // Chip 1 is selected on every scene load, and the round flags are cleared before Start
        // rebuilds the rest of the round from gameData.
        gameData.coinValue = 1;
        gameData.winReceived = false;
        gameData.wheelRotationWait = false;
        gameData.gameCounterUpdated = false;
        // Reading and subscribing in Awake means remainingTime is already set when Start runs the
        // time checks in GreenFunInitialScene.
        remainingTime = TimeManager.Instance.RemainingTime;
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;
    }

    void Start()
    {
        GreenFunInitialScene();
    }

 
    void OnDestroy()
    {
        // Unsubscribe from the event to prevent memory leaks
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }
            CancelInvoke();
            StopAllCoroutines();
    }

    /// <summary>
    /// The switch acts only on exact second values, so each action fires once each time that second
    /// is reported.
    /// </summary>
    private void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = seconds.ToString("00");
        remainingTime = seconds;

        switch (remainingTime)
        {
            // At 0 the wheel spins only if the result has already arrived; otherwise
            // wheelRotationWait is raised instead. SyncClock is then called with zero timestamps
            // and the full game time.
            case 0f:
                if (!gameData.winReceived)
                {
                    gameData.wheelRotationWait = true;
                }
                else
                {
                    rotateWheel();
                }

                TimeManager.Instance.SyncClock(0, gameData.totalGameTime, 0);
                break;
            // At 5 the result is requested only while gameData.winAmount is still zero.
            case 5f:
                if (gameData.winAmount == 0)
                {
                    callWinAccess();
                }
                break;
            // At 10 betting closes: an unsent bet is posted now; otherwise all controls lock, and
            // the message either asks the player to take an unclaimed win or says no more bets are
            // taken.
            case 10f:
            bonusPopup.HideBonus();
                if (gameData.totalBet > 0 && !gameData.betAccepted && !gameData.betSend)
                {
                    callBetSendingCoroutine();
                }
                else
                {
                    showInitialInteractables();

                    if (gameData.totalBet > 0 && gameData.betAccepted && gameData.winAmount > 0)
                    {
                        msgTxt.text = "Take The Winning Points To Make Next Bets";
                        maketakeBtnActive();
                    }
                    else
                    {
                        msgTxt.text = "No More Bet";
                    }
                }

                break;
            // The gameCounterUpdated flag makes second 30 start only one resync request, even if
            // 30 is reported twice in a row; the flag is cleared at any other second.
            case 30f:
                if (!gameData.gameCounterUpdated)
                {
                    gameData.gameCounterUpdated = true;
                    StartCoroutine(gameCounterUpdateClass.UpdateGameCounter());
                }

                break;
            case 60f:
                // The format above writes "60" for this second, so the text is overwritten with
                // "00".
                timerTxt.text = "00";
                break;
        }

        if (remainingTime != 30f)
            gameData.gameCounterUpdated = false;

        // The clock base blinks on seconds 11 through 15.
        if (remainingTime <= 15f && remainingTime > 10f)
        {
            clockBaseBlink.SetActive(true);
        }
        else
        {
            clockBaseBlink.SetActive(false);
        }
        
        // The tick sound plays on seconds 1 through 9.
        if(remainingTime < 10f && remainingTime > 0f)
        {
            //start tic tac sound
            AudioManager.Instance.PlayTicSound();
        }
    }



    /****************** INITIAL FUNCTIONS STARTS HERE ************/

    void GreenFunInitialScene()
    {
        // Rebuilds the screen from gameData when the scene opens, possibly mid-round: wheel,
        // bonus, symbol and history first, then the bet state.
        wheelSpinner.setWheelPosition(gameData.winNumber);
        funGreenBonusAnimClass.showLastBonus(gameData.bonus);
        winNumberboxControllerClass.showCurrentWinSymbol(gameData.winNumber);
        showHistory();
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();

        // With a bet already placed, its positions are redrawn. An unclaimed win shows Take;
        // otherwise the bet counts as accepted, and the result is requested if 5 or fewer seconds
        // remain.
        if (gameData.totalBet > 0)
        {
            setValuesOnBetPos();
            if (gameData.winAmount > 0)
            {
                msgTxt.text = "Take The Winning Points To Make Next Bets";
                maketakeBtnActive();
            }
            else
            {
                msgTxt.text = "Bet Accepted";
                if (remainingTime <= 5)
                {
                    callWinAccess();
                }
            }
        }
        else
        {
            // Without a bet, chips and positions open only when more than 11 seconds remain; at
            // exactly 11 the screen stays locked.
            if (remainingTime > 11)
            {
                enableBettingConditions();
            }

            if (remainingTime <= 5)
            {
                callWinAccess();
            }
        }
    }

    /// <summary>
    /// Hides Bet and Prev entirely and shows an active, animated Take while a win is unclaimed.
    /// </summary>
    void maketakeBtnActive()
    {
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

    /// <summary>
    /// Positions open only with positive credit; at zero or negative credit the player is told to
    /// top up instead.
    /// </summary>
    void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0)
        {
            msgTxt.text = "Please TOPUP to Place Bet!";
        }
        else
        {
            msgTxt.text = "Minimum Bet Is 1";
            EnableBetPosClicks();
        }
    }

    /// <summary>
    /// Locks every control, chip and position. Prev replaces Bet when a previous bet exists and
    /// nothing is staked, but it stays non-interactable here.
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

    /// <summary>
    /// Recomputes the buttons after any change to the stake. With a stake, Bet, Clear and Double
    /// are active, with Double only if credit covers another totalBet, so totalBet 20 with credit
    /// 15 leaves Double off. Without a stake everything is off, and Prev is offered if credit
    /// covers the previous total.
    /// </summary>
    void changeButtonInteractables()
    {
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

            // Coin value 0 is the removal mode used in PlaceBet; once the stake is empty,
            // selection falls back to chip 1.
            if (gameData.coinValue == 0)
            {
                gameData.coinValue = 1;
                DefaultCoinSelected(gameData.coinValue);
            }
 Debug.Log("llllllllllllllllll......" + gameData.previousBetAmount);
            if (gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit )
            {
                PrevButton.interactable = true;
                PrevButton.gameObject.SetActive(true);
                PrevBtnAnim.SetActive(true);
                BetButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Copies gameData.betArray into the positions by index, so betArray needs at least as many
    /// entries as BetPosButtons.
    /// </summary>
    void setValuesOnBetPos()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<funGreenBetPosNo>().setValuesTo(gameData.betArray[i]);
        }
    }

    /// <summary>
    /// A zero bet or win shows blank text instead of 0.00; the balance always shows two decimals.
    /// </summary>
    void UpdateScoreBoard()
    {

        if (gameData.totalBet > 0)
        {
            totalBetTxt.text = "" + gameData.totalBet.ToString("0.00");
        }
        else
        {
            totalBetTxt.text = "";
        }

        if (gameData.winAmount > 0)
        {
            totalWinTxt.text = "" + gameData.winAmount.ToString("0.00");
        }
        else
        {
            totalWinTxt.text = "";
        }

        balanceTxt.text = "" + gameData.playerCredit.ToString("0.00");
    }

    /// <summary>
    /// Clears the stake shown on each position without touching credit; callers adjust gameData
    /// themselves.
    /// </summary>
    void ResetBetPosValues()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<funGreenBetPosNo>().resetValues();
        }
    }

    /// <summary>
    /// Indexes historyWinNo and historyBonus by box index, so both must be at least as long as
    /// HistoryBox; an entry of -1 leaves that box unchanged.
    /// </summary>
    void showHistory()
    {
        for (int i = 0; i < HistoryBox.Length; ++i)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<funGreenHistoryBox>().setHistory(gameData.historyWinNo[i], gameData.historyBonus[i]);
            }
        }
    }

    /// <summary>
    /// Also sets every chip inactive, so chip choice and position taps are locked together.
    /// </summary>
    void DisableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;
        }
        for (int j = 0; j < Chips.Length; j++)
        {
            Chips[j].GetComponent<Chip>().setDeActive();
        }
    }

    /// <summary>
    /// Reverses DisableBetPosClicks for both positions and chips.
    /// </summary>
    void EnableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = true;
        }
        for (int j = 0; j < Chips.Length; j++)
        {
            Chips[j].GetComponent<Chip>().setActive();
        }
    }




    /****************** BET CHIP FUNCTIONS ************/

    public void DefaultCoinSelected(int chipVal)
    {
        // Selects a chip without sound: the glow turns on for every chip whose chipVal matches and
        // off on the rest.
        gameData.coinValue = chipVal;

        for (int i = 0; i < Chips.Length; i++)
        {
            Chip _chipClass = Chips[i].GetComponent<Chip>();

            if (_chipClass.chipVal == chipVal)
            {
                _chipClass.chipGlow.SetActive(true);
            }
            else
            {
                _chipClass.chipGlow.SetActive(false);
            }
        }
    }



    /// <summary>
    /// Same selection as DefaultCoinSelected, but it plays a sound and does nothing when the chip
    /// is already selected.
    /// </summary>
    public void CoinSelected(int chipVal)
    {
        if (gameData.coinValue != chipVal)
        {
            AudioManager.Instance.FunGreen_PlayChipSelection();

            gameData.coinValue = chipVal;
            for (int i = 0; i < Chips.Length; i++)
            {
                Chip _chipClass = Chips[i].GetComponent<Chip>();

                if (_chipClass.chipVal == chipVal)
                {
                    _chipClass.chipGlow.SetActive(true);
                }
                else
                {
                    _chipClass.chipGlow.SetActive(false);
                }
            }
        }
    }



    /****************** BET POS FUNCTIONS ************/
    public void PlaceBet(int index, Button betposbutton)
    {
        // Taps on locked positions are ignored.
        if (betposbutton.interactable)
        {
            funGreenBetPosNo _betpos = betposbutton.GetComponent<funGreenBetPosNo>();

            // A positive coin value is added only if credit covers it and the position stays
            // within MaxBetVal. For example, credit 10, coin 5, BetVal 95 and MaxBetVal 100 move
            // credit to 5 and the position to 100; coin 10 would be refused.
            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue && (_betpos.BetVal + gameData.coinValue) <= _betpos.MaxBetVal)
                {
                    AudioManager.Instance.FunGreen_PlayChipPlace();

                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    
                    addValuesInBetPos(_betpos);
                }
            }
            else
            {
                // Coin value 0 acts as an eraser: tapping a staked position refunds and clears all
                // of it.
                if (_betpos.BetVal > 0)
                {
                    AudioManager.Instance.FunGreen_PlayChipRemove();
                    clearValuesInBetPos(betposbutton);
                }
            }

        }
    }

    /// <summary>
    /// PlaceBet has already moved credit and totalBet; this only updates the position and the UI.
    /// </summary>
    void addValuesInBetPos(funGreenBetPosNo betpos)
    {
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Refunds the full stake of one position and zeroes it.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            funGreenBetPosNo _betpos = betposbutton.GetComponent<funGreenBetPosNo>();
            if (_betpos.BetVal > 0)
            {
                gameData.playerCredit += _betpos.BetVal;
                gameData.totalBet -= _betpos.BetVal;
                _betpos.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    /// <summary>
    /// Refunds each position's stake to credit and subtracts it from totalBet.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {

        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.FunGreen_PlayChipRemove();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                funGreenBetPosNo _betpos = BetPosButtons[i].GetComponent<funGreenBetPosNo>();
                gameData.playerCredit += _betpos.BetVal;
                gameData.totalBet -= _betpos.BetVal;
                _betpos.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Removes up to one coin's worth from a position through reduceValuesInBetPos.
    /// </summary>
    public void RemoveBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            funGreenBetPosNo _betpos = betposbutton.GetComponent<funGreenBetPosNo>();
            if (_betpos.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                reduceValuesInBetPos(_betpos);
            }
        }
    }

    /// <summary>
    /// Refunds the smaller of coin value and stake. Coin 5 on a stake of 3 refunds 3 and empties
    /// the position; coin 5 on a stake of 12 refunds 5 and leaves 7.
    /// </summary>
    void reduceValuesInBetPos(funGreenBetPosNo betpos)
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







    /*********** DOUBLE BUTTON FUNCTIONS ***********/
    public void DoubleButtonClick()
    {
        // Doubling needs credit for the whole current stake. Each nonzero position of at most 2500
        // is doubled and larger ones are skipped. For example, stakes 3 and 7 with credit 10
        // become 6 and 14, with credit 0 and totalBet 20.
        if (gameData.totalBet > 0 && gameData.playerCredit >= gameData.totalBet)
        {
            AudioManager.Instance.FunGreen_PlayChipPlace();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                funGreenBetPosNo _betpos = BetPosButtons[i].GetComponent<funGreenBetPosNo>();
                if (_betpos.BetVal <= 2500 && _betpos.BetVal != 0)
                {
                    gameData.playerCredit -= _betpos.BetVal;
                    gameData.totalBet += _betpos.BetVal;
                    _betpos.addValue(_betpos.BetVal);
                }
            }
        }
        // The scoreboard and buttons refresh even when nothing was doubled.
        UpdateScoreBoard();
        changeButtonInteractables();
    }






    /*********** CHECK BET FUNCTIONS ************/

    public void BetButtonClick()
    {
        // Manual send before second 10; callBetSendingCoroutine repeats the check with betSend, so
        // a bet already in flight is not posted twice.
        if (gameData.totalBet > 0 && !gameData.betAccepted)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            callBetSendingCoroutine();
        }
    }

    /// <summary>
    /// Locks all controls before posting, so the stake cannot change while the request is out.
    /// </summary>
    void callBetSendingCoroutine()
    {
        if (gameData.totalBet > 0 && !gameData.betAccepted && !gameData.betSend)
        {
            showInitialInteractables();

            StartCoroutine(sendBetToServer());
        }
    }

    /// <summary>
    /// Posts the stake with up to three attempts one second apart; the game closes only after the
    /// third failure.
    /// </summary>
    IEnumerator sendBetToServer()
    {
        int retries = 3;
        // Set before the first attempt, which keeps both the second-10 handler and the Bet button
        // from starting another send.
        gameData.betSend = true;
        JSONArray betValues = new JSONArray();
        // Reads the first ten positions, so BetPosButtons needs at least ten entries; their stakes
        // are sent as a JSON array string.
        for (int i = 0; i < 10; i++)
        {
            betValues.Add(BetPosButtons[i].GetComponent<funGreenBetPosNo>().BetVal);
        }

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "bet");
            form.AddField("game_type", gameData.gameType);
            form.AddField("bet_values",(betValues.ToString()));
            form.AddField("player_credit", gameData.playerCredit.ToString());
            form.AddField("total_bet_amount", gameData.totalBet.ToString());

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameBetSendURL, form))
            {
                request.timeout = gameData.requestTimeOut;

                // The header name comes from gameData.roomAuth and carries the game key as a
                // bearer token.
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
                    Debug.LogWarning($"Error: {request.error}");
                    Debug.LogWarning($"Response: {request.downloadHandler.text}");

                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(1);
                    }
                    else
                    {
                        onBetSendingError(request.error);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A true success flag marks the bet accepted and saves it for Prev. A false flag with message
    /// expired goes to Login; any other false flag, or a parse error, leaves for the Lobby.
    /// </summary>
    void onBetSendingSuccess(string json)
    {
        Debug.Log("Bet send response.." + json);
        try
        {
            msgTxt.text = "";
            var jsondata = JSON.Parse(json);
            if (jsondata["success"].AsBool)
            {
                msgTxt.text = "Bet Accepted";
                gameData.betAccepted = true;
                gameData.betSend = true;
                storeRebetDatas();
            }
            else
            {
                if (jsondata["message"] == "expired")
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
            msgTxt.text = "";
            closeThisGame();
        }
    }

    void onBetSendingError(string error)
    {
        Debug.Log("Bet sending error....." + error);
        closeThisGame();
    }



    /// <summary>
    /// Stops pending invokes and coroutines, such as request retries, before loading Login.
    /// </summary>
    public void sessionExpired()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Login");
    }
    /*********** TAKE BUTTON FUNCTIONS ************/
    void callWinAccess()
    {
        // Shows that betting is closed and hands the result lookup to ftgWinManagerClass.
        msgTxt.text = "No More Bet";
        ftgWinManagerClass.AccessWinValue();
    }

    /// <summary>
    /// A claim needs a positive win on an accepted, sent bet; the button is disabled at once, so a
    /// second tap does nothing.
    /// </summary>
    public void takeButtonClicked()
    {
        if (gameData.winAmount > 0 && gameData.betAccepted && gameData.betSend)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            TakeButton.interactable = false;
            TakeButtonAnim.SetActive(false);
            callTakeWinAmountCoroutine();
        }
    }


    /// <summary>
    /// Starts the local count-up and the claim request together; the success handler stops the
    /// animation and writes the server balance.
    /// </summary>
    void callTakeWinAmountCoroutine()
    {// Animate only winAmount -> balance
        AudioManager.Instance.FunGreen_PlayTake();
        float animateFromCurntWinAmt = gameData.winAmount;
        float animateFromCurntBalance = gameData.playerCredit;
        float animateFromWinAmount = gameData.winAmount; ;
        // For example, a win of 40 with credit 100 animates the balance toward 140.
        float animateToBalance = gameData.playerCredit + gameData.winAmount;
        // Call animation first, then backend
        takeRoutine = StartCoroutine(AnimateTake(animateFromCurntWinAmt, animateFromCurntBalance, animateFromWinAmount, animateToBalance));
        StartCoroutine(sendTakeCallToServer());
    }


    /// <summary>
    /// Same three-attempt pattern as the bet post, but with a fixed 5 second timeout; the game
    /// closes on the final failure.
    /// </summary>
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
                request.timeout = 5;
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                // Record request start time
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
                    Debug.LogWarning($"Error: {request.error}");
                    Debug.LogWarning($"Response: {request.downloadHandler.text}");

                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(1);
                    }
                    else
                    {
                        onTakeAmountError(request.error);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the client-side credit with the server balance instead of adding the win, clears
    /// every round flag, and redraws the wheel, symbol and history from the server's last result.
    /// </summary>
    void onTakeAmountSuccess(string json)
    {
        Debug.Log("take call response.." + json);
        try
        {
            msgTxt.text = "Claim Successful";
            var jsondata = JSON.Parse(json);
            if (jsondata["success"].AsBool)
            {
                gameData.playerCredit = jsondata["balance"].AsFloat;
                gameData.gameCount = jsondata["play_count"];
                gameData.winAmount = 0;
                gameData.totalBet = 0;
                gameData.betAccepted = false;
                gameData.winReceived = false;
                gameData.betSend = false;
                gameData.wheelRotationWait = false;

                // History arrays are reallocated to the sizes the server sends; showHistory then
                // reads them by HistoryBox index.
                var historyWin = jsondata["history_number"].AsArray;
                gameData.historyWinNo = new int[historyWin.Count];
                for (int i = 0; i < historyWin.Count; ++i)
                {
                    gameData.historyWinNo[i] = historyWin[i].AsInt;
                }
                var historyBonus = jsondata["history_bonus"].AsArray;
                gameData.historyBonus = new int[historyBonus.Count];
                for (int i = 0; i < historyBonus.Count; ++i)
                {
                    gameData.historyBonus[i] = historyBonus[i].AsInt;
                }

                gameData.winNumber = jsondata["last_win_number"];
                gameData.bonus = jsondata["last_bonus"];
                wheelSpinner.setWheelPosition(gameData.winNumber);
                funGreenBonusAnimClass.showLastBonus(gameData.bonus);
                winNumberboxControllerClass.showCurrentWinSymbol(gameData.winNumber);
                gameData.gameCounter = jsondata["game_counter"].AsInt;
                // rtt covers only the attempt that succeeded, because requestStartTime is reset
                // before each attempt.
                float requestEndTime = Time.realtimeSinceStartup;
                float rtt = requestEndTime - requestStartTime;

                // Sync server time + RTT/2 for latency compensation
                TimeManager.Instance.SyncClock(
                    jsondata["currentServerTimeStamp"].AsLong, 
                    jsondata["nextDrawTimeStamp"].AsLong, 
                    rtt);
                // The animation writes the text every frame, so it is stopped before
                // UpdateScoreBoard; otherwise its next frame would overwrite the server balance.
                if (takeRoutine != null) StopCoroutine(takeRoutine);
                ResetBetPosValues();
                UpdateScoreBoard();
                showHistory();
                // Betting reopens only with 11 or more seconds left, and the result is requested
                // at once with 5 or fewer.
                if (remainingTime >= 11)
                {
                    changeButtonInteractables();
                    enableBettingConditions();
                }

                if (remainingTime <= 5)
                {
                    callWinAccess();
                }

            }
            else
            {
                // Failure handling matches the bet response: expired goes to Login, anything else
                // to the Lobby.
                if (jsondata["message"] == "expired")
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
            msgTxt.text = "";
            closeThisGame();
        }
    }

    /// <summary>
    /// Running out of claim retries closes the game.
    /// </summary>
    void onTakeAmountError(string error)
    {
        Debug.Log("Bet sending error....." + error);
        closeThisGame();
    }


    /// <summary>
    /// Counts the win down to 0 and the balance up to the target over half a second, and Mathf.Lerp
    /// clamps t, so the last frame lands on the targets. Values are rounded to whole numbers before
    /// formatting: a win of 40 and balance 100 show 20.00 and 120.00 at t 0.5.
    /// </summary>
    IEnumerator AnimateTake(float currentWinAmount, float currentBalance, float winAmount, float targetBalance)
    {
        float startWin = winAmount;
        float startBalance = currentBalance;

        float duration = 0.5f; // animation duration
        float timer = 0;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float t = timer / duration;

            // Animate values
            int winUI = Mathf.RoundToInt(Mathf.Lerp(startWin, 0, t));
            int balanceUI = Mathf.RoundToInt(Mathf.Lerp(startBalance, targetBalance, t));
            totalWinTxt.text = "" + winUI.ToString("0.00");
            balanceTxt.text = "" + balanceUI.ToString("0.00");

            yield return null;
        }
    }

    /*********** REBET BUTTON FUNCTIONS *************/
    void storeRebetDatas()
    {
        // Saves the first ten stakes and their total as the Prev bet; it is called after the
        // server accepts the bet.
        for (int i = 0; i < 10; i++)
        {
            gameData.betArray[i] = BetPosButtons[i].GetComponent<funGreenBetPosNo>().BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    /// <summary>
    /// Restores the saved stakes when nothing is staked and credit covers the saved total; credit
    /// drops by previousBetAmount as a whole.
    /// </summary>
    public void PrevButtonClick()
    {
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                BetPosButtons[i].GetComponent<funGreenBetPosNo>().setValuesTo(gameData.betArray[i]);
            }
            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }






    /// <summary>
    /// Stops invokes and coroutines so pending retries do not continue, then loads the Lobby.
    /// </summary>
    public void closeThisGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.FunGreen_PlayButtonClick();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }


    /*********** WHEEL SPIN FUNCTIONS ************/
    public void rotateWheel()
    {
        // Restores the idle message and spins to gameData.winNumber, which must already hold the
        // result.
        msgTxt.text = "For Amusement Only";

        wheelSpinner.SpinToNumber(gameData.winNumber);
    }

    /// <summary>
    /// Uses winNumber as an index, so BetPosButtons must be ordered by win number.
    /// </summary>
    void HighLightWinningPos()
    {
        BetPosButtons[gameData.winNumber].GetComponent<funGreenBetPosNo>().showHighLight();
    }
    /// <summary>
    /// Finishes the round after the spin: it updates the bonus, symbol and history, then either
    /// shows a win with Take, or on a loss clears the stake and round flags and offers Prev.
    /// </summary>
    public void WheelRotationCompleted()
    {
        funGreenBonusAnimClass.stopBonusAnim();
        funGreenBonusAnimClass.showLastBonus(gameData.bonus);
        winNumberboxControllerClass.showCurrentWinSymbol(gameData.winNumber);
        // The popup shows only for a bonus above 1; the coin animation runs only for bonus 2 or 4.
        if (gameData.bonus > 1)
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }
        showHistory();
        // Cleared so the next second 0 waits for a fresh result instead of spinning.
        gameData.winReceived = false;
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.FunGreen_PlayWonSound();
            UpdateScoreBoard();
            HighLightWinningPos();
            msgTxt.text = "Congratulation!!! You Win.";
            maketakeBtnActive();
            if (gameData.bonus == 2 || gameData.bonus == 4)
            {
                funGreenCoinAnimClass.startCoinAnim();
            }
        }
        else
        {
            AudioManager.Instance.FunGreen_PlayLoseSound();
            // A loss ends the round here, while a win stays open until the claim succeeds.
            gameData.betAccepted = false;
            gameData.betSend = false;
            gameData.totalBet = 0;
            ResetBetPosValues();
            UpdateScoreBoard();
            changeButtonInteractables();
            msgTxt.text = "Game Over! Press Prev Bet Button Or Make New Bet.";
            // Betting reopens only when 11 or more seconds remain.
            if (remainingTime >= 11)
            {
                enableBettingConditions();
            }
        }
    }
}
