/*
 * Runs one table of the American fun roulette game in a Unity scene. It keeps the bet spots,
 * buttons, scoreboard, history boxes and wheel in step with the round state held in shared
 * gameData fields. TimeManager second ticks drive the round: betting closes at 10 seconds left and
 * any unsent stake is sent, the win is requested at 5, and the wheel spins at 0.
 * WheelRotationCompleted then shows a win or a loss. A win stays on screen until the Take claim
 * succeeds, and that claim resets the round from the server response. Awake must subscribe to the
 * timer before Start restores a round that may already be in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;

public class AmericanFunRlt : MonoBehaviour
{

    public TMP_Text balanceTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text msgTxt;
    public BonusPopupAnimator bonusPopup;
    /// <summary>
    /// Bet spots whose array index lines up with gameData.betArray in setValuesOnBetPos,
    /// storeRebetDatas and PrevButtonClick, so their order has to match the order of the stored
    /// stakes.
    /// </summary>
    public Button[] BetPosButtons;
    /// <summary>
    /// Indexed by the win number in HighLightWinningPos and WinMarkerOff, and read at indexes 0
    /// through 37 when win values are built, so it must hold at least 38 entries.
    /// </summary>
    public Button[] TablePositions;
    public AmericanFunRltCoinButton[] Coins;

    public RouletteControllerAmerican wheelSpinner;
    public AmericanFunRltCoinSelectionManager coinSelectionManagerClass;
    public AmericanFunRltWinManager WinManagerClass;
    public gameCounterUpdate gameCounterUpdateClass;

    public GameObject[] HistoryBox;

    public Button BetButton;
    public Button PrevButton;
    public Button TakeButton;
    public Button CancelBetButton;
    public Button CancelSpecificBetButton;
    public GameObject BetButtonAnim;
    public GameObject PrevBtnAnim;
    public GameObject TakeButtonAnim;
    public GameObject CancelBetButtonAnim;
    public GameObject CancelSpecificBetButtonAnim;

    public GameObject clockBaseBlink;
    /// <summary>
    /// When true, placing a chip or rebetting zooms the bet layout. zoomButtonClicked toggles it.
    /// </summary>
    private bool zoomFlag = true;
    /// <summary>
    /// Last spot touched by add, reduce, clear or Prev. cancelSpecificBetButton_Clicked refunds
    /// this spot's whole stake.
    /// </summary>
    private AmericanFunRltBetPos lastBetedPos;
    /// <summary>
    /// Turned off by rotateWheel and back on by WheelRotationCompleted, so the tick sound is silent
    /// while the wheel spins.
    /// </summary>
    private bool clockSoundOn = true;
    public BetLayoutController BetLayoutControllerClass;
    public Button ZoomButton;
    /// <summary>
    /// Tracks whether the winning spot's marker is shown, so it is hidden before the next bet or at
    /// 10 seconds left.
    /// </summary>
    private bool winMarkerOn = false;

    private void Awake()
    {
        // Resets the per-scene flags and sets the chip to 1 before Start reads them. Round data
        // such as totalBet and winAmount is left as it is, so a round in progress can be restored.
        balanceTxt.text = gameData.playerCredit.ToString();
        msgTxt.text = "For Amusement Only";
        timerTxt.text = "";
        gameData.coinValue = 1;
        gameData.winReceived = false;
        gameData.wheelRotationWait = false;
        gameData.gameCounterUpdated = false;
        // Seeded here so that AmericanFunRltInitialScene in Start can check the time left before
        // the first tick arrives.
        remainingTime = TimeManager.Instance.RemainingTime;

        // Unsubscribed in OnDestroy, so ticks stop reaching this object after the scene unloads.
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;
    }

    [SerializeField] private TMP_Text timerTxt;
    /// <summary>
    /// Seconds left in the current round, taken from TimeManager. Compared against 11, 10 and 5 to
    /// decide whether betting is open and whether the win should be requested.
    /// </summary>
    private float remainingTime;
    /// <summary>
    /// Set before each claim attempt, so onTakeAmountSuccess can pass the request latency to the
    /// clock sync.
    /// </summary>
    private float requestStartTime;
    /// <summary>
    /// Kept so the claim response can stop the balance animation early.
    /// </summary>
    private Coroutine takeAnimRoutine;

    private void Start()
    {
        // Runs after Awake, so remainingTime and the reset flags are already set.
        AmericanFunRltInitialScene();
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when the TimeManager instance is already gone.
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }
        // Stops any running request or animation coroutine, so none of them calls back into a
        // destroyed scene.
        CancelInvoke();
        StopAllCoroutines();
    }

    private void OnTimerSecondChanged(int seconds)
    {
        // For example, 75 seconds shows as "01:15".
        timerTxt.text = System.TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");

        remainingTime = seconds;
        switch (remainingTime)
        {
            // At 0 the wheel spins only if the win result has already arrived. Otherwise
            // wheelRotationWait records that the spin is still owed. The clock then restarts for a
            // full round.
            case 0:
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

            // A winAmount of 0 means no win value is held yet, so it is requested here.
            case 5:
                if (gameData.winAmount == 0)
                {
                    callWinAccess();
                }
                break;

            // Closing point for bets: the layout is restored, any bonus or win marker is cleared,
            // and a stake that has not been sent yet is sent automatically.
            case 10:
                BetLayoutControllerClass.RestoreLayout();
                bonusPopup.HideBonus();
                if (winMarkerOn)
                {
                    WinMarkerOff();
                }
                // Sends only a stake that was neither accepted nor already in flight, so the
                // player's earlier Bet click and this tick cannot send twice.
                if (gameData.totalBet > 0 && gameData.betAccepted == false && gameData.betSend == false)
                {
                    callBetSendingCoroutine();
                }
                else
                {
                    showInitialInteractables();
                    // An accepted bet with an unclaimed win keeps Take usable even after betting
                    // has closed.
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

            // The counter update starts once per pass through second 30. Any other second clears
            // the flag below, so it can fire again in the next round.
            case 30:
                if (!gameData.gameCounterUpdated)
                {
                    gameData.gameCounterUpdated = true;
                    StartCoroutine(gameCounterUpdateClass.UpdateGameCounter());
                }
                break;
            // The timer text is forced to "00:00" at 60 instead of the formatted "01:00".
            case 60:
                timerTxt.text = "00:00";
                break;
        }

        // Clears the once-only guard for the second-30 update on every other tick.
        if (remainingTime != 30)
        {
            gameData.gameCounterUpdated = false;
        }

        // The clock base blinks from 15 down to 11 seconds left, the last seconds before betting
        // closes at 10.
        if (remainingTime <= 15 && remainingTime > 10)
        {
            clockBaseBlink.SetActive(true);
        }
        else
        {
            clockBaseBlink.SetActive(false);
        }

        if (clockSoundOn == true)
        {
            AudioManager.Instance.PlayTicSound();
        }
    }


    /// <summary>
    /// Rebuilds the screen when the scene loads, possibly in the middle of a round, using only
    /// gameData and remainingTime.
    /// </summary>
    private void AmericanFunRltInitialScene()
    {
        wheelSpinner.SetWheelPosition(gameData.winNumber);
        showHistory();
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
        // A stake already in gameData means the bet was placed before this load, so the spots are
        // refilled from betArray instead of opening betting.
        if (gameData.totalBet > 0)
        {
            setValuesOnBetPos();
            if (gameData.winAmount > 0)
            {
                msgTxt.text = "Take The Winning Points To Make Next Bets";
                maketakeBtnActive();
                return;
            }
            else
            {
                msgTxt.text = "Bet Accepted";
                // Within the last 5 seconds the second-5 tick has already passed, so the win is
                // requested at once.
                if (remainingTime <= 5)
                {
                    callWinAccess();
                }
            }
        }
        else
        {
            // Betting opens only with more than 11 seconds left. With exactly 11 left, bets stay
            // closed here.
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
    /// Leaves Take as the only usable control: Bet is visible but disabled and Prev is hidden, so
    /// the win must be claimed first.
    /// </summary>
    private void maketakeBtnActive()
    {
        //Button
        BetButton.interactable = false;
        BetButton.gameObject.SetActive(true);
        BetButtonAnim.SetActive(false);
        PrevButton.interactable = false;
        PrevButton.gameObject.SetActive(false);
        PrevBtnAnim.SetActive(false);
        TakeButton.interactable = true;
        TakeButtonAnim.SetActive(true);
        CancelBetButton.interactable = false;
        CancelBetButtonAnim.SetActive(false);
        CancelSpecificBetButton.interactable = false;
        CancelSpecificBetButtonAnim.SetActive(false);
    }

    /// <summary>
    /// With zero or negative credit, the spots stay disabled and only the top-up message shows.
    /// </summary>
    private void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0)
        {
            msgTxt.text = "Please TOPUP to Place Bet!";
            return;
        }
        msgTxt.text = "Please Bet to Start Game . Minimum Bet = 1";
        EnableBetPosClicks();
    }

    /// <summary>
    /// Locks every button and bet spot. The spots stay locked until enableBettingConditions opens
    /// them again.
    /// </summary>
    private void showInitialInteractables()
    {
        BetButton.interactable = false;
        PrevButton.interactable = false;
        TakeButton.interactable = false;
        CancelBetButton.interactable = false;
        CancelSpecificBetButton.interactable = false;
        ZoomButton.interactable = false;
        BetButtonAnim.SetActive(false);
        PrevBtnAnim.SetActive(false);
        TakeButtonAnim.SetActive(false);
        CancelBetButtonAnim.SetActive(false);
        CancelSpecificBetButtonAnim.SetActive(false);
        BetButton.gameObject.SetActive(true);
        PrevButton.gameObject.SetActive(false);
        // With nothing staked but a stored previous bet, Prev takes Bet's place, although both
        // stay non-interactable here.
        if (gameData.previousBetAmount > 0 && gameData.totalBet == 0)
        {
            BetButton.gameObject.SetActive(false);
            PrevButton.gameObject.SetActive(true);
        }
        DisableBetPosClicks();
    }

    /// <summary>
    /// Recomputes the button set after any change to the stake. A positive totalBet enables Bet and
    /// both cancel buttons, while zero turns them all off.
    /// </summary>
    private void changeButtonInteractables()
    {
        if (gameData.totalBet > 0)
        {
            //Button
            BetButton.interactable = true;
            PrevButton.interactable = false;
            TakeButton.interactable = false;
            CancelBetButton.interactable = true;
            CancelSpecificBetButton.interactable = true;
            //Anim
            BetButtonAnim.SetActive(true);
            PrevBtnAnim.SetActive(false);
            TakeButtonAnim.SetActive(false);
            CancelBetButtonAnim.SetActive(true);
            CancelSpecificBetButtonAnim.SetActive(true);
            //gameObj
            BetButton.gameObject.SetActive(true);
            PrevButton.gameObject.SetActive(false);
        }
        else
        {
            //Buttons
            BetButton.interactable = false;
            PrevButton.interactable = false;
            TakeButton.interactable = false;
            CancelBetButton.interactable = false;
            CancelSpecificBetButton.interactable = false;
            //Anim
            BetButtonAnim.SetActive(false);
            TakeButtonAnim.SetActive(false);
            PrevBtnAnim.SetActive(false);
            CancelBetButtonAnim.SetActive(false);
            CancelSpecificBetButtonAnim.SetActive(false);
            //gameObj
            BetButton.gameObject.SetActive(true);
            PrevButton.gameObject.SetActive(false);
            // A coin value of 0 puts PlaceBet into remove mode. Once the table is empty, the
            // default chip of 1 is restored.
            if (gameData.coinValue == 0)
            {
                gameData.coinValue = 1;
                DefaultCoinSelected(gameData.coinValue);
            }
            // Prev is offered only when the stored previous bet fits the current credit. For
            // example, a previous bet of 50 with a credit of 40 leaves the disabled Bet button
            // showing.
            if (gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit)
            {
                PrevButton.interactable = true;
                PrevButton.gameObject.SetActive(true);
                PrevBtnAnim.SetActive(true);
                BetButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Restores each spot's stake from betArray by the same index that storeRebetDatas used to save
    /// it.
    /// </summary>
    private void setValuesOnBetPos()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<AmericanFunRltBetPos>().setValuesTo(gameData.betArray[i]);
        }
    }

    /// <summary>
    /// Writes totals from gameData, so it must run after every credit or stake change for the
    /// screen to match.
    /// </summary>
    private void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0)
        {
            totalBetTxt.text = gameData.totalBet.ToString();
        }
        else
        {
            totalBetTxt.text = "0";
        }
        if (gameData.winAmount > 0)
        {
            totalWinTxt.text = gameData.winAmount.ToString();
        }
        else
        {
            totalWinTxt.text = "0";
        }
        // The balance always shows two decimals. For example, a credit of 120 shows as "120.00".
        balanceTxt.text = gameData.playerCredit.ToString("0.00");
    }

    /// <summary>
    /// Clears the stake on every spot. It does not refund credit, so callers refund first when that
    /// is needed.
    /// </summary>
    private void ResetBetPosValues()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<AmericanFunRltBetPos>().resetValues();
        }

    }

    /// <summary>
    /// Fills each history box from gameData.historyWinNo and historyBonus by the same index.
    /// Entries of -1 are skipped and leave that box as it was.
    /// </summary>
    private void showHistory()
    {
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<AmericanFunRltHistoryBox>().setHistory(gameData.historyWinNo[i], gameData.historyBonus[i]);
            }
        }
    }

    /// <summary>
    /// Also turns off the spot highlights and disables every coin, so the chip choice is locked
    /// along with the table.
    /// </summary>
    private void DisableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;
            BetPosButtons[i].GetComponent<AmericanFunRltBetPos>().Highlight(false);
        }
        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }
    }

    /// <summary>
    /// Re-enables the spots, the coins and the zoom toggle. Highlights are left to the spots
    /// themselves.
    /// </summary>
    private void EnableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = true;
        }
        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setActive();
        }
        ZoomButton.interactable = true;
    }

    /// <summary>
    /// Records the chip value first, then lets the selection manager mark the default coin.
    /// </summary>
    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }

    /// <summary>
    /// With a positive chip, it adds that chip to the spot. With a chip of 0, it clears the spot's
    /// whole stake instead.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            if (zoomFlag)
            {
                BetLayoutControllerClass.ZoomLayout();
            }
            if (winMarkerOn)
            {
                WinMarkerOff();
            }
            AmericanFunRltBetPos thisBetPos = betposbutton.GetComponent<AmericanFunRltBetPos>();
            if (gameData.coinValue > 0)
            {
                // The chip is refused without any message if the credit is short or the spot would
                // exceed its limit. For example, with a chip of 5 and a limit of 100, a stake of
                // 95 can grow to 100, but a stake of 96 stays at 96.
                if (gameData.playerCredit >= gameData.coinValue && (thisBetPos.BetVal + gameData.coinValue) <= thisBetPos.MaxBetVal)
                {
                    AudioManager.Instance.FunGreen_PlayChipPlace();
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(thisBetPos);

                }
            }
            else
            {
                // In remove mode the whole stake on the spot is refunded through
                // clearValuesInBetPos.
                if (thisBetPos.BetVal > 0)
                {
                    AudioManager.Instance.FunGreen_PlayChipRemove();
                    clearValuesInBetPos(betposbutton);
                }
            }
        }
    }

    /// <summary>
    /// Credit and totalBet were already moved by the caller, so only the spot value, the last-spot
    /// record and the display change here.
    /// </summary>
    private void addValuesInBetPos(AmericanFunRltBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        lastBetedPos = betpos;
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Refunds the entire stake of the last touched spot, not just one chip, then disables this
    /// button until the next stake change re-enables it.
    /// </summary>
    public void cancelSpecificBetButton_Clicked()
    {
        if (lastBetedPos.BetVal > 0)
        {
            AudioManager.Instance.FunGreen_PlayChipRemove();
            gameData.playerCredit += lastBetedPos.BetVal;
            gameData.totalBet -= lastBetedPos.BetVal;
            lastBetedPos.resetValues();
            UpdateScoreBoard();
            changeButtonInteractables();
        }
        CancelSpecificBetButton.interactable = false;
        CancelSpecificBetButtonAnim.SetActive(false);
    }

    /// <summary>
    /// Rechecks interactable because it is also public and can be reached directly. Refunds the
    /// spot's full stake to credit.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            AmericanFunRltBetPos thisBetPos = betposbutton.GetComponent<AmericanFunRltBetPos>();
            if (thisBetPos.BetVal > 0)
            {
                gameData.playerCredit += thisBetPos.BetVal;
                gameData.totalBet -= thisBetPos.BetVal;
                lastBetedPos = thisBetPos;
                thisBetPos.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    /// <summary>
    /// Refunds every spot's stake one by one, so totalBet goes back to 0 if it matched the sum of
    /// the spots.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.FunGreen_PlayChipRemove();
            for (int bp = 0; bp < BetPosButtons.Length; bp++)
            {
                AmericanFunRltBetPos thisBetPos = BetPosButtons[bp].GetComponent<AmericanFunRltBetPos>();
                gameData.playerCredit += thisBetPos.BetVal;
                gameData.totalBet -= thisBetPos.BetVal;
                thisBetPos.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Removes at most one chip's worth from the spot, through reduceValuesInBetPos.
    /// </summary>
    public void RemoveBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            AmericanFunRltBetPos thisBetPos = betposbutton.GetComponent<AmericanFunRltBetPos>();
            if (thisBetPos.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                reduceValuesInBetPos(thisBetPos);
            }
        }
    }

    private void reduceValuesInBetPos(AmericanFunRltBetPos betpos)
    {

        // Removes the smaller of the chip value and the stake. For example, a chip of 10 on a
        // stake of 4 removes 4, while a chip of 5 on a stake of 12 removes 5 and leaves 7.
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
        lastBetedPos = betpos;
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Manual send. Ignored once the bet is accepted, and callBetSendingCoroutine also ignores it
    /// while a send is in flight.
    /// </summary>
    public void BetButtonClick()
    {
        if (gameData.totalBet > 0 && gameData.betAccepted == false)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            callBetSendingCoroutine();
        }
    }

    private void callBetSendingCoroutine()
    {
        // The betSend check stops a second send while the first is still in flight.
        if (gameData.totalBet > 0 && gameData.betAccepted == false && gameData.betSend == false)
        {
            BetLayoutControllerClass.RestoreLayout();
            showInitialInteractables();
            StartCoroutine(sendBetToServer());
        }
    }

    IEnumerator sendBetToServer()
    {
        int retries = 3; // Number of total attempts (initial + retries)
        // Set before the first request, so a Bet click and the second-10 tick cannot both start a
        // send.
        gameData.betSend = true;
        //generate betValues
        JSONArray betValues = new JSONArray();
        JSONArray winValues = new JSONArray();
        // Stakes are listed in BetPosButtons order, the same order storeRebetDatas and Prev use.
        for (int bp = 0; bp < BetPosButtons.Length; bp++)
        {
            AmericanFunRltBetPos thisBetPos = BetPosButtons[bp].GetComponent<AmericanFunRltBetPos>();
            betValues.Add(thisBetPos.BetVal);
        }
        //generate winValues based on possible wins in bet positions
        for (int i = 0; i <= 37; i++)
        {
            // Entry i is what each table position would pay if it wins, summed from its related
            // bets by winValueAtPos.
            winValues[i] = winValueAtPos(TablePositions[i].GetComponent<AmericanFunRltBetPos>());
        }
        // Makes up to three attempts one second apart. After the third failure the game returns to
        // the lobby.
        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "bet");
            form.AddField("game_type", gameData.gameType);
            form.AddField("bet_values", betValues.ToString());
            form.AddField("win_values", winValues.ToString());
            form.AddField("player_credit", gameData.playerCredit.ToString());
            form.AddField("total_bet_amount", gameData.totalBet.ToString());
            using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.
                    Post(gameData.takeGameBetSendURL, form))
            {
                request.timeout = gameData.requestTimeOut;
                // The header name comes from gameData.roomAuth and carries the game key as a
                // bearer token.
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                yield return request.SendWebRequest();
                if (request.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
                {
                    onBetSendingSuccess(request.downloadHandler.text);
                    yield break; // success, stop loop
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);
                    // The wait only happens between attempts. The last failure goes straight to
                    // onBetSendingError.
                    if (retries > 0)
                        yield return new WaitForSeconds(1f); // wait before retry
                    else
                        onBetSendingError(request.error);
                }
            }
        }
    }

    //SimpleJson onBetAccept
    private void onBetSendingSuccess(string json)
    {
        // A true "success" marks the bet as accepted and saves it for rebet. An "expired" message
        // goes to the login scene. Any other reply or a parse error closes the game.
        Debug.Log("Bet send response.." + json);
        try
        {
            msgTxt.text = "";
            JSONNode parsedResponse = JSON.Parse(json);
            if (parsedResponse["success"].AsBool)
            {
                msgTxt.text = "Bet Accepted";
                gameData.betAccepted = true;
                gameData.betSend = true;
                // Saves the stake only after the server accepts it, so Prev can only replay an
                // accepted bet.
                storeRebetDatas();
            }
            else if (parsedResponse["message"] == "expired")
            {
                sessionExpired();
            }
            else
            {
                closeThisGame();
            }
        }
        catch (System.Exception e)
        {
            // A malformed reply is treated like a rejected bet and the game closes.
            Debug.Log(e);
            msgTxt.text = "";
            closeThisGame();
        }
    }

    //onBetAccptError
    private void onBetSendingError(string error)
    {
        // Reached only after all three attempts have failed.
        Debug.Log("Bet sending error....." + error);
        closeThisGame();
    }

    /// <summary>
    /// Adds up stake times payout over the position's related bets. For example, stakes of 2 at
    /// payout 36 and 5 at payout 2 give 72 + 10 = 82.
    /// </summary>
    private int winValueAtPos(AmericanFunRltBetPos betpos)
    {
        int winAmt = 0;
        for (int r = 0; r < betpos.relatives.Length; r++)
        {
            winAmt += betpos.relatives[r].BetVal * betpos.relatives[r].payout;
        }
        return winAmt;
    }

    /// <summary>
    /// Betting closes on screen first, then the win manager is asked for the result.
    /// </summary>
    private void callWinAccess()
    {
        msgTxt.text = "No More Bet";
        WinManagerClass.AccessWinValue();
    }

    public void takeButtonClicked()
    {
        // Requires an accepted, sent bet with a positive win, so repeat clicks after the button is
        // disabled do nothing.
        if (gameData.winAmount > 0 && gameData.betAccepted && gameData.betSend)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            TakeButton.interactable = false;
            TakeButtonAnim.SetActive(false);
            callTakeWinAmountCoroutine();
        }
    }

    private void callTakeWinAmountCoroutine()
    {

        AudioManager.Instance.FunGreen_PlayTake();

        // Values are captured before the claim starts, because the claim response overwrites
        // playerCredit and winAmount. The animation is visual only. The claim response stops it
        // and UpdateScoreBoard shows the server balance.
        int currWinAmount = (int)gameData.winAmount;
        float currBalance = gameData.playerCredit;

        // For example, a win of 50 with a credit of 100 animates the win from 50 to 0 and the
        // balance from 100 to 150.
        int winAmount = (int)gameData.winAmount;
        float targetBalance = gameData.playerCredit + winAmount;

        takeAnimRoutine = StartCoroutine(AnimateTake(currWinAmount, currBalance, winAmount, targetBalance));

        StartCoroutine(sendTakeCallToServer());
    }
    /// <summary>
    /// Claims the win with the same three-attempt, one-second retry pattern as the bet send, but
    /// with a fixed 5-second timeout.
    /// </summary>
    IEnumerator sendTakeCallToServer()
    {
        int retries = 3; // Number of total attempts (initial + retries)
        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "Claiming");
            using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.
                    Post(gameData.takeGameClaimURL, form))
            {
                request.timeout = 5;
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
                // Reset on each attempt, so the latency covers only the request that succeeded.
                requestStartTime = Time.realtimeSinceStartup;
                yield return request.SendWebRequest();
                if (request.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
                {
                    onTakeAmountSuccess(request.downloadHandler.text);
                    yield break; // success, stop loop
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);
                    if (retries > 0)
                        yield return new WaitForSeconds(1f); // wait before retry
                    else
                        onTakeAmountError(request.error);
                }
            }
        }
    }

    //SimpleJson onTakeAmountAccpt
    private void onTakeAmountSuccess(string json)
    {
        // On success it replaces credit, history and the last result with server values and clears
        // every round flag, so the next round starts clean.
        Debug.Log("take call response.." + json);
        try
        {
            msgTxt.text = "Claim Successful";

            JSONNode parsedResponse = JSON.Parse(json);

            if (parsedResponse["success"].AsBool)
            {
                // The server balance overrides the balance the local animation was heading toward.
                gameData.playerCredit = parsedResponse["balance"].AsFloat;
                gameData.gameCount = parsedResponse["play_count"];
                gameData.winAmount = 0;
                gameData.totalBet = 0;
                gameData.betAccepted = false;
                gameData.winReceived = false;
                gameData.betSend = false;
                gameData.wheelRotationWait = false;
                //winList
                JSONArray arrayValue = parsedResponse["history_number"].AsArray;
                gameData.historyWinNo = new int[arrayValue.Count];
                for (int i = 0; i < arrayValue.Count; i++)
                {
                    gameData.historyWinNo[i] = arrayValue[i].AsInt;
                }
                //bonusList
                JSONArray bonusValue = parsedResponse["history_bonus"].AsArray;
                // Sized to match the win-number count. Missing bonus entries stay 0, and extra
                // ones are ignored.
                gameData.historyBonus = new int[arrayValue.Count];
                for (int i = 0; i < bonusValue.Count && i < arrayValue.Count; i++)
                {
                    gameData.historyBonus[i] = bonusValue[i].AsInt;
                }
                gameData.winNumber = parsedResponse["last_win_number"];
                gameData.bonus = parsedResponse["last_bonus"];
                wheelSpinner.SetWheelPosition(gameData.winNumber);
                gameData.gameCounter = parsedResponse["game_counter"].AsInt;

                // Passes the round-trip time so TimeManager can adjust the server timestamps for
                // the delay.
                float latency = Time.realtimeSinceStartup - requestStartTime;
                TimeManager.Instance.SyncClock(parsedResponse["currentServerTimeStamp"].AsLong, parsedResponse["nextDrawTimeStamp"].AsLong, latency);

                ResetBetPosValues();
                // Stops the take animation before UpdateScoreBoard, so the animation cannot
                // overwrite the server balance on a later frame.
                if (takeAnimRoutine != null) StopCoroutine(takeAnimRoutine);
                UpdateScoreBoard();
                showHistory();
                // Betting reopens only with 11 or more seconds left. Within the last 5 seconds the
                // win is requested immediately.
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
            else if (parsedResponse["message"] == "expired")
            {
                sessionExpired();
            }
            else
            {
                closeThisGame();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            msgTxt.text = "";
            closeThisGame();
        }
    }

    //onTakeAmountError
    private void onTakeAmountError(string error)
    {
        // Reached after all three claim attempts have failed, and the game closes.
        Debug.Log("Bet sending error....." + error);
        closeThisGame();
    }

    /// <summary>
    /// Runs for 0.5 seconds, moving the win text from winAmount to 0 and the balance text from
    /// currentBalance to targetBalance one frame at a time.
    /// </summary>
    IEnumerator AnimateTake(int currentWinAmount, float currentBalance, int winAmount, float targetBalance)
    {
        int startWin = winAmount;
        float startBalance = currentBalance;
        float duration = 0.5f; // animation duration in seconds
        float timer = 0f;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float t = timer / duration;

            // Interpolate win amount
            int displayedWin = Mathf.RoundToInt(Mathf.Lerp(startWin, 0, t));
            // Interpolate balance
            int displayedBalance = Mathf.RoundToInt(Mathf.Lerp(startBalance, targetBalance, t));

            // Update UI
            totalWinTxt.text = displayedWin.ToString();
            // The balance is rounded to a whole number before formatting, so it shows .00 during
            // the animation.
            balanceTxt.text = displayedBalance.ToString("0.00");

            yield return null;
        }
    }

    /// <summary>
    /// Copies each spot's stake into betArray by index and stores the total, which later drives
    /// Prev.
    /// </summary>
    private void storeRebetDatas()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            AmericanFunRltBetPos thisBetPos = BetPosButtons[i].GetComponent<AmericanFunRltBetPos>();
            gameData.betArray[i] = thisBetPos.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    public void PrevButtonClick()
    {
        // Rebet is allowed only on an empty table and only when the stored total fits the credit.
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            if (zoomFlag)
            {
                BetLayoutControllerClass.ZoomLayout();
            }
            if (winMarkerOn)
            {
                WinMarkerOff();
            }
            AudioManager.Instance.FunGreen_PlayButtonClick();
            // lastBetedPos ends up as the last spot, in array order, that has a positive stored
            // stake.
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                AmericanFunRltBetPos thisBetPos = BetPosButtons[i].GetComponent<AmericanFunRltBetPos>();
                thisBetPos.setValuesTo(gameData.betArray[i]);
                if (gameData.betArray[i] > 0)
                {
                    lastBetedPos = thisBetPos;
                }
            }
            // The stored total is charged in one step instead of chip by chip, and spot limits are
            // not checked again.
            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Uses winNumber as a TablePositions index to show that spot's marker.
    /// </summary>
    private void HighLightWinningPos()
    {
        TablePositions[gameData.winNumber].GetComponent<AmericanFunRltBetPos>().showWinmarker();
        winMarkerOn = true;
    }
    /// <summary>
    /// Must run before winNumber changes, or the marker on the old spot stays visible.
    /// </summary>
    private void WinMarkerOff()
    {
        TablePositions[gameData.winNumber].GetComponent<AmericanFunRltBetPos>().hideWinmarker();
        winMarkerOn = false;
    }

    /// <summary>
    /// Called when the wheel animation ends. It shows the result and then either waits for Take or
    /// resets the round for a new bet.
    /// </summary>
    public void WheelRotationCompleted()
    {
        //Wheel Zoom out
        BetLayoutControllerClass.ZoomOutWheel();
        //Highlight winloss pos
        HighLightWinningPos();
        showHistory();
        gameData.winReceived = false;
        //bonusPopup
        if (gameData.bonus > 1)
        {
            // A popup appears only for bonus values above 1.
            bonusPopup.ShowBonus(gameData.bonus);
        }
        // A win keeps the stake and the accepted flags until Take succeeds.
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.Funroulette_PlayWinSound();
            UpdateScoreBoard();
            msgTxt.text = "Congratulation!!! You Win.";
            maketakeBtnActive();
        }
        else
        {
            // A loss clears the round flags and the stake locally, without a server call, so the
            // next bet can be sent.
            AudioManager.Instance.Funroulette_PlayLoseSound();
            gameData.betAccepted = false;
            gameData.betSend = false;
            gameData.totalBet = 0;
            ResetBetPosValues();
            UpdateScoreBoard();
            changeButtonInteractables();
            msgTxt.text = "Game Over! Press Prev Bet Button Or Make New Bet.";
            if (remainingTime >= 11)
            {
                enableBettingConditions();
            }
        }
        clockSoundOn = true;
    }

    /// <summary>
    /// The spin result is already stored in winNumber. The message depends only on whether anything
    /// was staked.
    /// </summary>
    public void rotateWheel()
    {
        if (gameData.totalBet <= 0)
        {
            msgTxt.text = "For Amusement Only";
        }
        else
        {
            msgTxt.text = "Real Game";
        }
        // Silences the ticks until WheelRotationCompleted turns them back on.
        clockSoundOn = false;
        BetLayoutControllerClass.ZoomInWheel();
        wheelSpinner.SpinToNumber(gameData.winNumber);
    }

    /// <summary>
    /// Stops all coroutines before leaving, so no pending request calls back into the unloaded
    /// scene.
    /// </summary>
    public void sessionExpired()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Login");
    }

    /// <summary>
    /// Same teardown as closeThisGame, but without the click sound.
    /// </summary>
    public void exitButton_clicked()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Used for every failed or rejected server call. It always returns to the lobby.
    /// </summary>
    public void closeThisGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.FunGreen_PlayButtonClick();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Turning zoom off restores the layout right away. Turning it on only affects the next chip
    /// placed or the next rebet.
    /// </summary>
    public void zoomButtonClicked()
    {
        if (zoomFlag)
        {
            zoomFlag = false;
            ZoomButton.GetComponentInChildren<TMP_Text>().text = "Wheel Zoom: OFF";
            BetLayoutControllerClass.RestoreLayout();
        }
        else
        {
            zoomFlag = true;
            ZoomButton.GetComponentInChildren<TMP_Text>().text = "Wheel Zoom: ON";
        }
    }
}
