/*
 * Runs one round of a three-digit wheel betting game on the client. A per-second timer callback
 * moves the round through its phases: betting closes at 10 seconds and any unsent stake is posted,
 * the win value is requested at 5, and the wheels spin at 0 if the win has arrived. Between those
 * phases the player stakes coins on single, double and triple positions, cancels them, or replays
 * the last accepted bet. Bet and claim requests go to the server with up to three attempts each.
 * After all three wheels report that they have stopped, the result is highlighted and the player
 * either takes the win or starts over. Nearly all round state lives in the shared gameData values
 * (playerCredit, totalBet, betSend, betAccepted, winAmount, winReceived and others), which almost
 * every method reads or writes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;

/// <summary>
/// Scene controller that ties the timer, bet panels, wheels and server calls together. Its
/// serialized fields are scene references that every method uses without null checks.
/// </summary>
public class TplFun : MonoBehaviour
{
    [SerializeField] public TMP_Text balanceTxt;
    [SerializeField] public TMP_Text totalBetTxt;
    [SerializeField] public TMP_Text totalWinTxt;
    [SerializeField] public TMP_Text msgTxt;
    public BonusPopupAnimator bonusPopup;
    /// <summary>
    /// Position that the cancel-specific button refunds. It is set by adding, clearing or reducing
    /// a stake and by a rebet.
    /// </summary>
    TplFunBetPos lastBetedPos;

    /// <summary>
    /// Chip buttons. They are switched on and off together with the bet positions.
    /// </summary>
    public TplFunCoin[] Coins;
    [SerializeField] public TplFunCoinSelectionManager coinSelectionManagerClass;
    [SerializeField] public TplFunTabSelectionManager tabSelectionManagerClass;

    /// <summary>
    /// showHistory indexes the single, double and triple history boxes and gameData.historyWinNo
    /// with one shared index that runs to SingleHistoryBox.Length.
    /// </summary>
    [SerializeField] public GameObject[] SingleHistoryBox;
    [SerializeField] public GameObject[] DoubleHistoryBox;
    [SerializeField] public GameObject[] TripleHistoryBox;
    [SerializeField] public TplFunWinManager TplFunWinManagerClass;

    [SerializeField] public Button BetButton;
    [SerializeField] public Button PrevButton;
    [SerializeField] public Button TakeButton;
    [SerializeField] public Button CancelBetButton;
    [SerializeField] public Button CancelSpecificBetButton;
    [SerializeField] public Button ZoomOnButton;
    [SerializeField] public Button ZoomOffButton;
    [SerializeField] public GameObject BetButtonAnim;
    [SerializeField] public GameObject PrevBtnAnim;
    [SerializeField] public GameObject TakeButtonAnim;
    [SerializeField] public gameCounterUpdate gameCounterUpdateClass;
    [SerializeField] public GameObject clockBaseBlink;

    /// <summary>
    /// In each group the button index is the number it bets on. HighLightWinningPos relies on this:
    /// winNumber % 10 picks the single, winNumber % 100 the double, and winNumber itself the
    /// triple.
    /// </summary>
    public Single singleBets;
    public Double doubleBets;
    public Triple tripleBets;

    /// <summary>
    /// When true, the first tap on a collapsed panel expands it instead of placing a stake, and
    /// Spin zooms in on the wheel.
    /// </summary>
    [SerializeField] public bool zoomFlag = true;

    [SerializeField] public GameObject centerAnim;
    [SerializeField] public GameObject needleBlink;
    /// <summary>
    /// Needle texts show the hundreds, tens and units digits of the win number, plus the full
    /// number padded to three digits.
    /// </summary>
    [SerializeField] public TMPro.TMP_Text needleTplTxt;
    [SerializeField] public TMPro.TMP_Text needleDblTxt;
    [SerializeField] public TMPro.TMP_Text needleSnglTxt;
    [SerializeField] public TMPro.TMP_Text needleFullWinNoTxt;

    [SerializeField] private TMP_Text timerTxt;
    /// <summary>
    /// Last second reported by TimeManager. Awake seeds it so that TplFunInitialScene in Start can
    /// check the phase before the first tick arrives.
    /// </summary>
    private float remainingTime;

    [SerializeField] public TplFunWheelController wheel1;
    [SerializeField] public TplFunWheelController wheel2;
    [SerializeField] public TplFunWheelController wheel3;

    /// <summary>
    /// Counts wheel stop callbacks for the current spin. Spin resets it to zero, and the third
    /// callback finishes the round.
    /// </summary>
    int Wheelcompleted;
    public TplFunBetLayoutChanger betLayoutChanger;

    /// <summary>
    /// Realtime at which the most recent claim attempt was sent. onTakeAmountSuccess turns it into
    /// the clock offset.
    /// </summary>
    float requestStartTime;
    /// <summary>
    /// True while the winning positions are highlighted, so that hiding only runs when something is
    /// lit.
    /// </summary>
    bool highLighting;
    /// <summary>
    /// Handle to the balance animation, kept so that a successful claim can stop it before writing
    /// the server balance.
    /// </summary>
    Coroutine takeAnimRoutine;

    /// <summary>
    /// Resets the per-scene round flags and sets the default chip to 5 before any UI reads them.
    /// The timer subscription made here is removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        balanceTxt.text = gameData.playerCredit.ToString();
        msgTxt.text = "For Amusement Only";
        timerTxt.text = "";
        gameData.coinValue = 5;
        gameData.winReceived = false;
        gameData.wheelRotationWait = false;
        gameData.gameCounterUpdated = false;

        remainingTime = TimeManager.Instance.RemainingTime;
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;
    }

    /// <summary>
    /// The bet groups must be initialized before TplFunInitialScene walks their BetPosButtons. The
    /// wheel callbacks are attached before any Spin can happen.
    /// </summary>
    private void Start()
    {
        centerAnim.SetActive(false);
        needleBlink.SetActive(false);
        singleBets.Initialize();
        doubleBets.Initialize();
        tripleBets.Initialize();

        wheel1.OnSpinFinished += OnWheelFinished;
        wheel2.OnSpinFinished += OnWheelFinished;
        wheel3.OnSpinFinished += OnWheelFinished;

        TplFunInitialScene();
    }

    /// <summary>
    /// The null check skips unsubscription when no TimeManager instance exists. Cancelling invokes
    /// and coroutines stops a pending wheel zoom-out or web request from touching destroyed
    /// objects.
    /// </summary>
    private void OnDestroy()
    {
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }
        CancelInvoke();
        StopAllCoroutines();
    }

    /// <summary>
    /// Drives the round phases from the remaining seconds. The display uses minutes and seconds, so
    /// 75 shows as "01:15". The switch compares the float remainingTime against whole-second cases.
    /// </summary>
    void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = System.TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");

        remainingTime = seconds;

        switch (remainingTime)
        {
            // At 10 seconds betting closes. Expanded panels collapse, the highlight and needle
            // clear, and a stake that was placed but never sent is sent now.
            case 10:
                bonusPopup.HideBonus();
                ZoomOutAllBetPanels();
                if (highLighting)
                    HideHighLightingWinPos();

                needleBlink.SetActive(false);

                if (gameData.totalBet > 0 && !gameData.betAccepted && !gameData.betSend)
                {
                    callBetSendingCoroutine();
                }
                else
                {
                    showInitialInteractables();
                    // A win from the previous round that has not been taken blocks new bets, so
                    // only Take is offered.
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

            // Requests the win value only if none has arrived yet.
            case 5:
                if (gameData.winAmount == 0)
                    callWinAccess();
                break;

            // If the win has not arrived, the wheels do not spin and only wheelRotationWait is
            // set. The clock is resynced in either case.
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
            // At 120 seconds the display shows 00:00 instead of 02:00.
            case 120:
                timerTxt.text = "00:00";
                break;

            // The flag blocks only a repeat call while the value stays at 60 or 30. Any other
            // second clears it at the end of this method, so 60 and 30 each start one counter
            // update.
            case 60:
                if (gameData.gameCounterUpdated) break;
                gameData.gameCounterUpdated = true;
                StartCoroutine(gameCounterUpdateClass.UpdateGameCounter());
                break;

            case 30:
                if (!gameData.gameCounterUpdated)
                {
                    gameData.gameCounterUpdated = true;
                    StartCoroutine(gameCounterUpdateClass.UpdateGameCounter());
                }
                break;
        }

        if (remainingTime != 30 && remainingTime != 60)
            gameData.gameCounterUpdated = false;

        // The clock base blinks for the seconds from 15 down to 11.
        if (remainingTime <= 15f && remainingTime > 10)
        {
            clockBaseBlink.SetActive(true);
        }
        else
        {
            clockBaseBlink.SetActive(false);
        }

        // Play tic sound only when remaining time is less than 10 seconds and greater than 0
        if (remainingTime < 10f && remainingTime > 0f)
        {
            AudioManager.Instance.PlayTicSound();
        }
    }

    /// <summary>
    /// Rebuilds the screen from gameData when the scene opens, possibly in the middle of a round.
    /// The wheels show the last win number, stored stakes come back from the saved arrays, and a
    /// pending win offers Take.
    /// </summary>
    void TplFunInitialScene()
    {
        setInitialWheelsPos(gameData.winNumber);

        showHistory();
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();

        if(gameData.totalBet > 0)
        {
            setValuesOnBetPos();

            if(gameData.winAmount > 0)
            {
                msgTxt.text = "Take The Winning Points To Make Next Bets";
                maketakeBtnActive();
            }
            else
            {
                msgTxt.text = "Bet Accepted";
                // The 5-second tick may already have passed before the scene loaded, so the win is
                // requested immediately.
                if (remainingTime <= 5f)
                {
                    callWinAccess();
                }
            }
        }
        else
        {
            // Betting opens only above 11 seconds, which keeps it away from the 10-second close.
            if (remainingTime > 11)
            {
                enableBettingConditions();
            }
            if (remainingTime <= 5f)
            {
                callWinAccess();
            }
        }

    }

    /// <summary>
    /// Splits the number into digits for the three wheels. For example, 427 gives 4, 2 and 7. The
    /// hundreds digit is taken modulo 10, so 1427 also puts 4 on wheel1.
    /// </summary>
    void setInitialWheelsPos(int winNo)
    {
        int hundreds = (winNo / 100) % 10;
        int tens = (winNo / 10) % 10;
        int units = winNo % 10;

        wheel1.setWheelPosition(hundreds);
        wheel2.setWheelPosition(tens);
        wheel3.setWheelPosition(units);
    }

    /// <summary>
    /// Locks every control except Take. The Bet button stays visible but disabled, and Prev is
    /// hidden.
    /// </summary>
    void maketakeBtnActive()
    {
        BetButton.interactable = false;
        BetButton.gameObject.SetActive(true);
        BetButtonAnim.SetActive(false);
        PrevButton.interactable = false;
        PrevButton.gameObject.SetActive(false);
        PrevBtnAnim.SetActive(false);
        TakeButton.interactable = true;
        TakeButtonAnim.SetActive(true);
        CancelBetButton.interactable = false;
        CancelSpecificBetButton.interactable = false;
    }

    /// <summary>
    /// Bet positions open only with positive credit. Otherwise the player only sees the top-up
    /// message.
    /// </summary>
    void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0)
        {
            msgTxt.text = "Please TOPUP to Place Bet!";
        }
        else
        {
            msgTxt.text = "Minimum Bet Is 5";
            EnableBetPosClicks();
        }
    }

    /// <summary>
    /// Puts every control in the locked state used between phases. Prev replaces Bet when a
    /// previous stake exists and nothing is staked now. The bet positions, chips and tabs are
    /// disabled too.
    /// </summary>
    void showInitialInteractables()
    {
        BetButton.interactable = false;
        PrevButton.interactable = false;
        TakeButton.interactable = false;
        CancelBetButton.interactable = false;
        CancelSpecificBetButton.interactable = false;
        BetButtonAnim.SetActive(false);
        PrevBtnAnim.SetActive(false);
        TakeButtonAnim.SetActive(false);
        BetButton.gameObject.SetActive(true);
        PrevButton.gameObject.SetActive(false);
        ZoomOnButton.interactable = false;
        ZoomOffButton.interactable = false;

        if (gameData.previousBetAmount > 0 && gameData.totalBet == 0)
        {
            BetButton.gameObject.SetActive(false);
            PrevButton.gameObject.SetActive(true);
        }
        DisableBetPosClicks();
    }

    /// <summary>
    /// Refreshes the buttons after any change to the stake. With a stake, Bet and both cancel
    /// buttons become active. Without one, everything resets, and Prev is offered only if the
    /// previous stake fits the current credit.
    /// </summary>
    void changeButtonInteractables()
    {
        if (gameData.totalBet > 0)
        {
            BetButton.interactable = true;
            PrevButton.interactable = false;
            TakeButton.interactable = false;
            CancelBetButton.interactable = true;
            CancelSpecificBetButton.interactable = true;

            BetButtonAnim.SetActive(true);
            PrevBtnAnim.SetActive(false);
            TakeButtonAnim.SetActive(false);

            BetButton.gameObject.SetActive(true);
            PrevButton.gameObject.SetActive(false);
        }
        else
        {

            BetButton.interactable = false;
            PrevButton.interactable = false;
            TakeButton.interactable = false;
            CancelBetButton.interactable = false;
            CancelSpecificBetButton.interactable = false;
            BetButtonAnim.SetActive(false);
            TakeButtonAnim.SetActive(false);
            PrevBtnAnim.SetActive(false);

            BetButton.gameObject.SetActive(true);
            PrevButton.gameObject.SetActive(false);

            // A coin value of 0 puts PlaceBetOnZoomCheck in remove mode. Once nothing is staked,
            // that mode is switched back to the 1 chip.
            if (gameData.coinValue == 0)
            {
                gameData.coinValue = 1;
                DefaultCoinSelected(gameData.coinValue);
            }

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
    /// Restores the stakes saved by storeRebetDatas onto the buttons. counter ends at the highest
    /// triple index with a stake, and counter / 100 picks the tab, so index 437 opens tab 4 and no
    /// triple stake opens tab 0.
    /// </summary>
    void setValuesOnBetPos()
    {
        for (int i = 0; i < singleBets.BetPosButtons.Length; i++)
        {
            singleBets.BetPosButtons[i].GetComponent<TplFunBetPos>().setValuesTo(gameData.singleBetArray[i]);
        }

        for (int i = 0; i < doubleBets.BetPosButtons.Length; i++)
        {
            doubleBets.BetPosButtons[i].GetComponent<TplFunBetPos>().setValuesTo(gameData.doubleBetArray[i]);
        }

        int counter = 0;
        for (int i = 0; i < tripleBets.BetPosButtons.Length; i++)
        {
            tripleBets.BetPosButtons[i].GetComponent<TplFunBetPos>().setValuesTo(gameData.tripleBetArray[i]);
            if (gameData.tripleBetArray[i] > 0)
                counter = i;
        }

        tabSelectionManagerClass.setDefaultTab(counter / 100);
    }

    /// <summary>
    /// Bet and win show "0" when they are not positive. The balance always shows two decimals, so
    /// 100 becomes "100.00".
    /// </summary>
    void UpdateScoreBoard()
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

        balanceTxt.text = gameData.playerCredit.ToString("0.00");

    }
    void ResetBetPosValues()
    {
        for (int i = 0; i < singleBets.BetPosButtons.Length; i++)
        {
            singleBets.BetPosButtons[i].GetComponent<TplFunBetPos>().resetValues();
        }

        for (int i = 0; i < doubleBets.BetPosButtons.Length; i++)
        {
            doubleBets.BetPosButtons[i].GetComponent<TplFunBetPos>().resetValues();
        }

        for (int i = 0; i < tripleBets.BetPosButtons.Length; i++)
        {
            tripleBets.BetPosButtons[i].GetComponent<TplFunBetPos>().resetValues();
        }
    }

    /// <summary>
    /// A history entry of -1 marks an empty slot. Its boxes are skipped and keep whatever they
    /// showed before.
    /// </summary>
    void showHistory()
    {
        for (int i = 0; i < SingleHistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                SingleHistoryBox[i].GetComponent<TplFunHistoryBox>().setHistory(SinglePos(gameData.historyWinNo[i]), gameData.historyBonus[i]);
                DoubleHistoryBox[i].GetComponent<TplFunHistoryBox>().setHistory(DoublePos(gameData.historyWinNo[i]), gameData.historyBonus[i]);
                TripleHistoryBox[i].GetComponent<TplFunHistoryBox>().setHistory(TriplelePos(gameData.historyWinNo[i]), gameData.historyBonus[i]);
            }
        }
    }

    /// <summary>
    /// Each helper pads with zeros to its width. For 427 they give "7", "27" and "427"; for 5 they
    /// give "5", "05" and "005".
    /// </summary>
    string SinglePos(int number)
    {
        return (number % 10).ToString("D1");
    }
    string DoublePos(int number)
    {
        return (number % 100).ToString("D2");
    }
    string TriplelePos(int number)
    {
        return number.ToString("D3");
    }

    /// <summary>
    /// Disables every bet entry point: the position buttons, the row and column buttons of the
    /// double and triple groups, the chips and the tabs.
    /// </summary>
    void DisableBetPosClicks()
    {
        for (int i = 0; i < singleBets.BetPosButtons.Length; i++)
        {
            singleBets.BetPosButtons[i].interactable = false;
        }

        for (int i = 0; i < doubleBets.BetPosButtons.Length; i++)
        {
            doubleBets.BetPosButtons[i].interactable = false;
        }

        for (int i = 0; i < tripleBets.BetPosButtons.Length; i++)
        {
            tripleBets.BetPosButtons[i].interactable = false;
        }

        doubleBets.setDeActiveRowsColsAllBtns();
        tripleBets.setDeActiveRowsColsAllBtns();

        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }

        for (int i = 0; i < tabSelectionManagerClass.Tabs.Length; i++)
        {
            tabSelectionManagerClass.Tabs[i].setDeActive();
        }
    }

    /// <summary>
    /// Mirror of DisableBetPosClicks. This is also the only place where the zoom buttons become
    /// interactable, and they reflect the current zoomFlag.
    /// </summary>
    void EnableBetPosClicks()
    {
        for (int i = 0; i < singleBets.BetPosButtons.Length; i++)
        {
            singleBets.BetPosButtons[i].interactable = true;
        }

        for (int i = 0; i < doubleBets.BetPosButtons.Length; i++)
        {
            doubleBets.BetPosButtons[i].interactable = true;
        }

        for (int i = 0; i < tripleBets.BetPosButtons.Length; i++)
        {
            tripleBets.BetPosButtons[i].interactable = true;
        }

        doubleBets.setActiveRowsColsAllBtns();
        tripleBets.setActiveRowsColsAllBtns();

        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setActive();
        }

        for (int i = 0; i < tabSelectionManagerClass.Tabs.Length; i++)
        {
            tabSelectionManagerClass.Tabs[i].setActive();
        }

        if (zoomFlag)
        {
            ZoomOnButton.interactable = false;
            ZoomOffButton.interactable = true;
        }
        else
        {
            ZoomOnButton.interactable = true;
            ZoomOffButton.interactable = false;
        }
    }

    // Zoom Functions
    public void ZoomOffClicked()
    {
        // The two zoom handlers keep exactly one zoom button interactable, always the one that
        // would flip the current state.
        zoomFlag = false;
        ZoomOnButton.interactable = true;
        ZoomOffButton.interactable = false;
    }

    public void ZoomOnClicked()
    {

        zoomFlag = true;
        ZoomOnButton.interactable = false;
        ZoomOffButton.interactable = true;
    }

    /// <summary>
    /// Stores the chip value before asking the selection manager to mark its default coin.
    /// </summary>
    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }

    /// <summary>
    /// Restores only the panels that are expanded.
    /// </summary>
    public void ZoomOutAllBetPanels()
    {
        if (betLayoutChanger.SingleExpanded) betLayoutChanger.RestoreSingleLayout();
        if (betLayoutChanger.DoubleExpanded) betLayoutChanger.RestoreDoubleLayout();
        if (betLayoutChanger.TripleExpanded) betLayoutChanger.RestoreTripleLayout();
    }

    /// <summary>
    /// Entry point for a tap on a bet position. Taps on buttons that are not interactable are
    /// ignored. In zoom mode the first tap on a collapsed panel only expands it, and a type other
    /// than "Single", "Double" or "Triple" does nothing. Any tap clears the result highlight.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            TplFunBetPos betpos = betposbutton.GetComponent<TplFunBetPos>();
            Debug.Log("***********  " + betpos.betPosType);
            if (zoomFlag)
            {
                if (betpos.betPosType == "Single")
                {
                    if (!betLayoutChanger.SingleExpanded)
                    {
                        betLayoutChanger.ZoomSingleLayout();
                    }
                    else
                    {
                        PlaceBetOnZoomCheck(betpos, betposbutton);
                    }
                }
                else if (betpos.betPosType == "Double")
                {
                    if (!betLayoutChanger.DoubleExpanded)
                    {
                        betLayoutChanger.ZoomDoubleLayout();
                    }
                    else
                    {
                        PlaceBetOnZoomCheck(betpos, betposbutton);
                    }
                }
                else if (betpos.betPosType == "Triple")
                {
                    if (!betLayoutChanger.TripleExpanded)
                    {
                        betLayoutChanger.ZoomTripleLayout();
                    }
                    else
                    {
                        PlaceBetOnZoomCheck(betpos, betposbutton);
                    }
                }
            }
            else
            {
                PlaceBetOnZoomCheck(betpos, betposbutton);
            }

            if (highLighting)
                HideHighLightingWinPos();
        }
    }

    /// <summary>
    /// With a chip selected, the stake goes on only if the credit covers the chip and the position
    /// stays within its MaxBetVal. For example, a stake of 95 with a 10 chip and a maximum of 100
    /// is refused with no message. With coinValue 0, the whole stake on the position is removed
    /// instead.
    /// </summary>
    void PlaceBetOnZoomCheck(TplFunBetPos betpos, Button betposbutton)
    {
        if (gameData.coinValue > 0)
        {
            if (gameData.playerCredit >= gameData.coinValue && betpos.BetVal + gameData.coinValue <= betpos.MaxBetVal)
            {
                AudioManager.Instance.FunGreen_PlayChipPlace();
                gameData.playerCredit -= gameData.coinValue;
                gameData.totalBet += gameData.coinValue;
                addValuesInBetPos(betpos);
            }
        }
        else
        {
            if (betpos.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                clearValuesInBetPos(betposbutton);
            }
        }
    }

    /// <summary>
    /// Records this position as the one the cancel-specific button will refund, then refreshes the
    /// totals and buttons.
    /// </summary>
    void addValuesInBetPos(TplFunBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        lastBetedPos = betpos;// storing recent betpos to cancel 
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Refunds the whole stake of the last touched position, not just one chip. After a refund that
    /// position holds 0, so pressing again refunds nothing. The button is disabled either way.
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
    }

    /// <summary>
    /// Refunds the whole stake of a position and makes it the cancel target. Buttons that are not
    /// interactable are ignored.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            TplFunBetPos betpos = betposbutton.GetComponent<TplFunBetPos>();
            if (betpos.BetVal > 0)
            {
                gameData.playerCredit += betpos.BetVal;
                gameData.totalBet -= betpos.BetVal;
                lastBetedPos = betpos;// storing recent betpos to cancel 
                betpos.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    /// <summary>
    /// Refunds every position by subtracting each stake from totalBet. totalBet returns to zero
    /// only if it equals the sum of the stakes.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.FunGreen_PlayChipRemove();
            for (int i = 0; i < singleBets.BetPosButtons.Length; i++)
            {
                TplFunBetPos sglbetpos = singleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
                gameData.playerCredit += sglbetpos.BetVal;
                gameData.totalBet -= sglbetpos.BetVal;
                sglbetpos.resetValues();
            }

            for (int i = 0; i < doubleBets.BetPosButtons.Length; i++)
            {
                TplFunBetPos dblbetpos = doubleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
                gameData.playerCredit += dblbetpos.BetVal;
                gameData.totalBet -= dblbetpos.BetVal;
                dblbetpos.resetValues();
            }

            for (int i = 0; i < tripleBets.BetPosButtons.Length; i++)
            {
                TplFunBetPos tplbetpos = tripleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
                gameData.playerCredit += tplbetpos.BetVal;
                gameData.totalBet -= tplbetpos.BetVal;
                tplbetpos.resetValues();
            }

            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    public void RemoveBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            TplFunBetPos betpos = betposbutton.GetComponent<TplFunBetPos>();
            if (betpos.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                reduceValuesInBetPos(betpos);
            }
        }
    }

    /// <summary>
    /// Removes one chip's worth, or the whole stake if it is smaller than the chip. With a 5 chip,
    /// a stake of 3 drops to 0 and a stake of 12 drops to 7.
    /// </summary>
    void reduceValuesInBetPos(TplFunBetPos betpos)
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
        lastBetedPos = betpos;// storing recent betpos to cancel 
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    public void BetButtonClick()
    {
        if (gameData.totalBet > 0 && !gameData.betAccepted)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            callBetSendingCoroutine();
        }
    }

    /// <summary>
    /// betSend keeps the Bet button and the 10-second tick from starting two sends for the same
    /// stake.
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
    /// Sets betSend before the first yield, then snapshots all stakes into JSON arrays once, so
    /// every retry sends the same values. Up to three attempts are made, one second apart. After
    /// the third failure the game returns to the lobby.
    /// </summary>
    IEnumerator sendBetToServer()
    {
        int retries = 3; // Number of retries
        gameData.betSend = true;
        JSONArray singleBetValues = new JSONArray();
        for (int i = 0; i < singleBets.BetPosButtons.Length; i++)
        {
            TplFunBetPos sglbetpos = singleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
            singleBetValues.Add(sglbetpos.BetVal);
        }

        JSONArray doubleBetValues = new JSONArray();
        for (int i = 0; i < doubleBets.BetPosButtons.Length; i++)
        {
            TplFunBetPos dblbetpos = doubleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
            doubleBetValues.Add(dblbetpos.BetVal);
        }

        JSONArray tripleBetValues = new JSONArray();
        for (int i = 0; i < tripleBets.BetPosButtons.Length; i++)
        {
            TplFunBetPos tplbetpos = tripleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
            tripleBetValues.Add(tplbetpos.BetVal);
        }

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "bet");
            form.AddField("game_type", gameData.gameType);
            form.AddField("single_bet", singleBetValues.ToString());
            form.AddField("double_bet", doubleBetValues.ToString());
            form.AddField("triple_bet", tripleBetValues.ToString());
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
                    break; // Exit loop on success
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
    /// On success the bet is marked accepted and saved for a rebet. A reply with message "expired"
    /// leads to the login scene. Any other failure, or a reply that fails to parse, closes the game
    /// to the lobby.
    /// </summary>
    void onBetSendingSuccess(string json)
    {
        Debug.Log("Bet send response.." + json);

        try
        {
            msgTxt.text = "";
            JSONNode data = JSON.Parse(json);

            if (data["success"].AsBool == true)
            {
                msgTxt.text = "Bet Accepted";
                gameData.betAccepted = true;
                gameData.betSend = true;
                storeRebetDatas();
            }
            else
            {
                if (data["message"] == "expired")
                {
                    sessionExpired();
                }
                else
                {
                    closeThisGame();
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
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
    /// Shows that betting has closed and asks the win manager for this round's win value.
    /// </summary>
    void callWinAccess()
    {
        msgTxt.text = "No More Bet";
        TplFunWinManagerClass.AccessWinValue();
    }

    /// <summary>
    /// Take works only for a win on a bet that was both sent and accepted. The button locks at once
    /// so a second tap cannot start another claim.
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
    /// The balance animation runs alongside the claim request. The animated figure is a local
    /// estimate, and a successful reply stops it and shows the server balance. winAmount is
    /// cut to a whole number, so 12.7 becomes 12.
    /// </summary>
    void callTakeWinAmountCoroutine()
    {
        AudioManager.Instance.FunGreen_PlayTake();
        int currentWinAmount = (int)gameData.winAmount;
        float currentBalance = gameData.playerCredit;
        int winAmount = (int)gameData.winAmount;
        float targetBalance = gameData.playerCredit + winAmount;
        takeAnimRoutine = StartCoroutine(AnimateTake(currentWinAmount, currentBalance, winAmount, targetBalance));
        StartCoroutine(sendTakeCallToServer());
    }

    /// <summary>
    /// Uses a fixed 5-second timeout, unlike the bet request. requestStartTime is reset on every
    /// attempt, so the clock offset covers only the attempt that succeeded.
    /// </summary>
    IEnumerator sendTakeCallToServer()
    {
        int retries = 3; // Number of retries

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "Claiming");

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameClaimURL, form))
            {
                request.timeout = 5; // Set timeout to 5 seconds
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                requestStartTime = Time.realtimeSinceStartup;

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onTakeAmountSuccess(request.downloadHandler.text);
                    break; // Exit loop on success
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
    /// On success the server balance replaces the local credit, every round flag clears, and
    /// history, win number, bonus and counter are rebuilt from the reply. The history arrays take
    /// their length from the reply.
    /// </summary>
    void onTakeAmountSuccess(string json)
    {
        Debug.Log("take call response.." + json);

        try
        {
            msgTxt.text = "Claim Successful";
            JSONNode data = JSON.Parse(json);

            if (data["success"].AsBool == true)
            {
                gameData.playerCredit = data["balance"].AsFloat;
                gameData.gameCount = data["play_count"];
                gameData.winAmount = 0f;
                gameData.totalBet = 0;
                gameData.betAccepted = false;
                gameData.winReceived = false;
                gameData.betSend = false;
                gameData.wheelRotationWait = false;

                JSONArray wins = data["history_number"].AsArray;
                gameData.historyWinNo = new int[wins.Count];

                for (int i = 0; i < wins.Count; i++)
                {
                    gameData.historyWinNo[i] = wins[i].AsInt;
                }

                JSONArray bonus = data["history_bonus"].AsArray;
                gameData.historyBonus = new int[bonus.Count];
                for (int i = 0; i < bonus.Count; i++)
                {
                    gameData.historyBonus[i] = bonus[i].AsInt;
                }

                gameData.winNumber = data["last_win_number"];
                gameData.bonus = data["last_bonus"];
                gameData.gameCounter = data["game_counter"].AsInt;

                // Elapsed time since the claim was sent. For example, sending at 100.0 and
                // handling the reply at 100.4 gives an offset of 0.4 seconds for the clock sync.
                float offset = Time.realtimeSinceStartup - requestStartTime;
                TimeManager.Instance.SyncClock(data["currentServerTimeStamp"].AsLong, data["nextDrawTimeStamp"].AsLong, offset);

                if (highLighting)
                    HideHighLightingWinPos();
                setInitialWheelsPos(gameData.winNumber);
                tabSelectionManagerClass.setDefaultTab(0);
                ResetBetPosValues();
                // The animation is stopped before UpdateScoreBoard so that its last frame cannot
                // overwrite the server balance.
                if (takeAnimRoutine != null)
                    StopCoroutine(takeAnimRoutine);
                UpdateScoreBoard();
                showHistory();

                // Betting reopens only with at least 11 seconds left. At 5 seconds or less the win
                // for the current round is requested immediately.
                if (remainingTime >= 11)
                {
                    changeButtonInteractables();
                    enableBettingConditions();
                }

                if (remainingTime <= 5f)
                {
                    callWinAccess();
                }
            }
            else
            {
                if (data["message"] == "expired")
                {
                    sessionExpired();
                }
                else
                {
                    closeThisGame();
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
            msgTxt.text = "";
            closeThisGame();
        }
    }

    void onTakeAmountError(string error)
    {
        Debug.Log("Bet sending error....." + error);
        closeThisGame();
    }

    /// <summary>
    /// Lerps the win toward 0 and the balance toward the target over 0.5 seconds. Lerp clamps t, so
    /// the final frame lands exactly on the end values. The balance is rounded to a whole number
    /// before formatting. For example, a win of 12 on a balance of 100 shows 6 and "106.00" halfway
    /// through.
    /// </summary>
    IEnumerator AnimateTake(int currentWinAmount, float currentBalance, int winAmount, float targetBalance)
    {
        int startWin = winAmount;
        float startBalance = currentBalance;

        float duration = 0.50f;
        float timer = 0f;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float t = timer / duration;

            int smoothedWin = Mathf.RoundToInt(Mathf.Lerp(startWin, 0, t));
            int smoothedBalance = Mathf.RoundToInt(Mathf.Lerp(startBalance, targetBalance, t));

            totalWinTxt.text = smoothedWin.ToString();
            balanceTxt.text = smoothedBalance.ToString("0.00");

            yield return null;
        }
    }

    /// <summary>
    /// Copies the current stakes and their total into gameData. It is called only after the server
    /// accepts, so Prev replays the last accepted bet.
    /// </summary>
    void storeRebetDatas()
    {
        for (int i = 0; i < singleBets.BetPosButtons.Length; i++)
        {
            TplFunBetPos sglbetpos = singleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
            gameData.singleBetArray[i] = sglbetpos.BetVal;
        }

        for (int i = 0; i < doubleBets.BetPosButtons.Length; i++)
        {
            TplFunBetPos dblbetpos = doubleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
            gameData.doubleBetArray[i] = dblbetpos.BetVal;
        }

        for (int i = 0; i < tripleBets.BetPosButtons.Length; i++)
        {
            TplFunBetPos tplbetpos = tripleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
            gameData.tripleBetArray[i] = tplbetpos.BetVal;
        }

        gameData.previousBetAmount = gameData.totalBet;
    }


    /// <summary>
    /// Replays the saved stakes when nothing is staked and the credit covers them. The cancel
    /// target ends as the last position with a stake, in single, double, triple order. The tab
    /// follows the highest staked triple index. The credit is reduced by previousBetAmount in one
    /// step, without adding up the arrays.
    /// </summary>
    public void PrevButtonClick()
    {
        if (highLighting)
            HideHighLightingWinPos();

        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            for (int i = 0; i < singleBets.BetPosButtons.Length; i++)
            {
                TplFunBetPos sglbetpos = singleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
                sglbetpos.setValuesTo(gameData.singleBetArray[i]);

                if (gameData.singleBetArray[i] > 0)
                {
                    lastBetedPos = sglbetpos; // storing recent betpos to cancel
                }
            }

            for (int i = 0; i < doubleBets.BetPosButtons.Length; i++)
            {
                TplFunBetPos dblbetpos = doubleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
                dblbetpos.setValuesTo(gameData.doubleBetArray[i]);

                if (gameData.doubleBetArray[i] > 0)
                {
                    lastBetedPos = dblbetpos; // storing recent betpos to cancel
                }
            }

            int counter = 0;
            for (int i = 0; i < tripleBets.BetPosButtons.Length; i++)
            {
                TplFunBetPos tplbetpos = tripleBets.BetPosButtons[i].GetComponent<TplFunBetPos>();
                tplbetpos.setValuesTo(gameData.tripleBetArray[i]);
                if (gameData.tripleBetArray[i] > 0)
                {
                    lastBetedPos = tplbetpos; // storing recent betpos to cancel
                    counter = i;
                }
            }
            tabSelectionManagerClass.setDefaultTab(counter / 100);

            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;//rebet
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    /// <summary>
    /// Restores the default message, then starts the spin.
    /// </summary>
    public void rotateWheel()
    {
        msgTxt.text = "For Amusement Only";
        Spin();
    }

    /// <summary>
    /// Lights the positions that match the win number. For 427 these are single 7, double 27 and
    /// triple 427, and tab 4 opens.
    /// </summary>
    void HighLightWinningPos()
    {
        int single = gameData.winNumber % 10;
        int dbl = gameData.winNumber % 100;
        int tpl = gameData.winNumber;

        singleBets.BetPosButtons[single].GetComponent<TplFunBetPos>().showHighLight();
        doubleBets.BetPosButtons[dbl].GetComponent<TplFunBetPos>().showHighLight();
        tripleBets.BetPosButtons[tpl].GetComponent<TplFunBetPos>().showHighLight();

        tabSelectionManagerClass.setDefaultTab(tpl / 100);
        highLighting = true;
    }

    /// <summary>
    /// Clears the positions derived from the current winNumber.
    /// </summary>
    void HideHighLightingWinPos()
    {
        int single = gameData.winNumber % 10;
        int dbl = gameData.winNumber % 100;
        int tpl = gameData.winNumber;

        singleBets.BetPosButtons[single].GetComponent<TplFunBetPos>().hideHighLight();
        doubleBets.BetPosButtons[dbl].GetComponent<TplFunBetPos>().hideHighLight();
        tripleBets.BetPosButtons[tpl].GetComponent<TplFunBetPos>().hideHighLight();

        highLighting = false;
    }

    /// <summary>
    /// Stops pending invokes, coroutines and sound before leaving for the login scene, so nothing
    /// runs against the unloaded scene.
    /// </summary>
    public void sessionExpired()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Login");
    }

    /// <summary>
    /// Same teardown as sessionExpired, but returns to the lobby. It is the target of every failed
    /// request or unexpected reply.
    /// </summary>
    public void closeThisGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }

    #region WheelRotation Functions

    /// <summary>
    /// Resets the completion counter before starting the wheels, so only this spin's callbacks are
    /// counted. Each wheel spins to one digit of gameData.winNumber: wheel1 the hundreds, wheel2
    /// the tens, wheel3 the units.
    /// </summary>
    public void Spin()
    {
        if (zoomFlag)
        {
            betLayoutChanger.ZoomInWheel();
        }

        AudioManager.Instance.TplFun_PlayWheelSound();
        Wheelcompleted = 0;

        int winNumber = gameData.winNumber;
        int hundreds = (winNumber / 100) % 10;
        int tens = (winNumber / 10) % 10;
        int units = winNumber % 10;

        wheel1.SpinTo(hundreds);
        wheel2.SpinTo(tens);
        wheel3.SpinTo(units);
        centerAnim.SetActive(true);
    }
    /// <summary>
    /// Replaces the center animation with the needle readout. The full number is padded to three
    /// digits, so 7 shows as "007".
    /// </summary>
    public void stopCenterAnim()
    {
        centerAnim.SetActive(false);
        needleBlink.SetActive(true);

        int winNumber = gameData.winNumber;
        int hundreds = (winNumber / 100) % 10;
        int tens = (winNumber / 10) % 10;
        int units = winNumber % 10;


        needleTplTxt.text = hundreds.ToString();
        needleDblTxt.text = tens.ToString();
        needleSnglTxt.text = units.ToString();
        needleFullWinNoTxt.text = winNumber.ToString("D3");
    }

    /// <summary>
    /// The wheel index is ignored. The round completes on the third callback whichever wheel sends
    /// it.
    /// </summary>
    void OnWheelFinished(int index)
    {
        Wheelcompleted++;

        if (Wheelcompleted == 3)
        {
            Debug.Log("All wheels finished.");
            WheelRotationCompleted() ;
        }
    }
    #endregion


    /// <summary>
    /// Cancels any other pending call of itself so that only one zoom-out happens.
    /// </summary>
    private void ZoomOutWheelAfterDelay()
    {
        CancelInvoke(nameof(ZoomOutWheelAfterDelay));
        betLayoutChanger.ZoomOutWheel();
    }

    /// <summary>
    /// Ends the round after the wheels stop. The wheel zooms out after 1.5 seconds in zoom mode,
    /// the result is highlighted and winReceived clears for the next round. A bonus above 1 shows
    /// the popup.
    /// </summary>
    public void WheelRotationCompleted()
    {
        if (zoomFlag)
        {
            Invoke(nameof(ZoomOutWheelAfterDelay), 1.5f);
        }

        HighLightWinningPos();
        showHistory();

        gameData.winReceived = false;

        if(gameData.bonus > 1)
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }

        // A win waits for Take and keeps the stake in place. A loss clears the stake and the
        // accepted and sent flags, which offers Prev. Betting opens only with at least 11 seconds
        // left.
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.Yellowfun_PlayWinSound();
            UpdateScoreBoard();
            msgTxt.text = "Congratulation!!! You Win.";
            maketakeBtnActive();
        }
        else
        {
            AudioManager.Instance.Yellowfun_PlayLoseSound();
            gameData.betAccepted = false;
            gameData.betSend = false;
            gameData.totalBet = 0;
            ResetBetPosValues();
            UpdateScoreBoard();
            changeButtonInteractables();
            msgTxt.text = "Game Over! Press Prev Bet Button Or Make New Bet.";

            if (remainingTime>=11)
            {
                enableBettingConditions();
            }
        }
    }
}
