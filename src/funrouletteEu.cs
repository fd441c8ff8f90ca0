/*
 * Runs one timed roulette round on the table screen, keeping the round state in the shared static
 * gameData so the screen can be rebuilt from it at any time. A per-second event from TimeManager
 * drives the phases: betting, sending bets at the 10-second mark, asking for the result at 5, and
 * spinning at 0. Clicks on bet positions change each position's bet and the local credit at once.
 * The bet request sends every position's value plus the payout each number 0–36 would give. After
 * the wheel stops, a win must be claimed through Take: a display-only count-up runs alongside a
 * claim request whose reply sets the real balance, history and clock. A failed request after three
 * attempts, or a reply that cannot be parsed, loads the Lobby, and an "expired" message loads
 * Login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using SimpleJSON;
using UnityEngine.Networking;
using DG.Tweening;

public class funrouletteEu : MonoBehaviour
{

    public TMP_Text balanceTxt;

    public TMP_Text totalBetTxt;

    public TMP_Text totalWinTxt;

    public TMP_Text msgTxt;

    public BonusPopupAnimator bonusPopup;

    public Button[] BetPosButtons;

    public Button[] TablePositions;

    public funrouletteEuCoinButton[] Coins;

    public FunRltWheelNew wheelSpinner;

    public funrouletteEuCoinSelectionManager coinSelectionManagerClass;

    public funrouletteEuWinManager WinManagerClass;

    public gameCounterUpdate gameCounterUpdateClass;

    public GameObject[] HistoryBox;

    public Button BetButton;

    public Button PrevButton;

    public Button TakeButton;

    public Button CancelBetButton;

    public GameObject BetButtonAnim;

    public GameObject PrevBtnAnim;

    public GameObject TakeButtonAnim;

    public GameObject CancelBetButtonAnim;

    public GameObject clockBaseBlink;

    public BettingTableZoom tableZoomClass;

    public Button ZoomButton;

    /// <summary>
    /// Zoom is the state of the zoom toggle; it decides whether zooming starts when betting opens
    /// and whether it is stopped at the 10-second mark.
    /// </summary>
    bool Zoom;
    [SerializeField] TMP_Text timerTxt;
    public Image timerFillImage;
    /// <summary>
    /// Last whole second reported by TimeManager. The phase checks elsewhere compare against it,
    /// for example at least 11 to reopen betting and at most 5 to fetch the result.
    /// </summary>
    float remainingTime;

    /// <summary>
    /// Set just before each claim request is sent; the reply handler subtracts it from the current
    /// real time to get the latency passed to SyncClock.
    /// </summary>
    float requestStartTime;
    /// <summary>
    /// Handle to the running count-up animation, kept so that a successful claim reply can stop it
    /// before writing the real balance.
    /// </summary>
    Coroutine takeAnimRoutine;

    /// <summary>
    /// Clears the per-round flags and selects coin value 1 before Start rebuilds the table, so a
    /// reopened scene never starts with a stale wait or received state.
    /// </summary>
    void Awake()
    {
        balanceTxt.text = gameData.playerCredit.ToString();
        msgTxt.text = "For Amusement Only";
        timerTxt.text = "";
        gameData.coinValue = 1;
        gameData.winReceived = false;
        gameData.wheelRotationWait = false;
        gameData.gameCounterUpdated = false;

        // The timer fill shows elapsed time: with a round length of 60 and 45 seconds left, the
        // fill is 1 - 45/60 = 0.25.
        remainingTime = TimeManager.Instance.RemainingTime;
        timerFillImage.fillAmount = 1f - (remainingTime / gameData.totalGameTime);
        // This subscription must be undone in OnDestroy, or the event would keep calling this
        // handler after the scene is gone.
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;
    }
    void Start()
    {
        FunrouletteEuInitialScene();
    }

    private void OnDestroy()
    {
        // The unsubscribe is skipped when no TimeManager instance exists.
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        }

        // Stops pending retries and network coroutines so their callbacks cannot touch destroyed
        // UI after the scene changes.
        CancelInvoke();
        StopAllCoroutines();
    }
    /// <summary>
    /// The round state machine. Each case fires only when the reported second equals that exact
    /// value, so a second that is never reported skips its action for that round.
    /// </summary>
    void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = seconds.ToString("00");
        remainingTime = seconds;
        timerFillImage.fillAmount = 1f - (remainingTime / gameData.totalGameTime);
        switch (remainingTime)
        {
            // At 60 the display shows "00" instead of "60".
            case 60:
                timerTxt.text = "00";
                break;

            // The counter update runs once at 30. The flag blocks a second start within that
            // second, and the reset further down clears it at every other second so the next round
            // can fire again.
            case 30:
                if (!gameData.gameCounterUpdated)
                {
                    gameData.gameCounterUpdated = true;
                    StartCoroutine(gameCounterUpdateClass.UpdateGameCounter());
                }
                break;

            // Betting closes at 10. A bet that is placed but not yet sent is submitted
            // automatically; otherwise all controls are locked, and an unclaimed win keeps only
            // Take usable.
            case 10:
                bonusPopup.HideBonus();
                if (Zoom)
                {
                    tableZoomClass.StopZooming();
                }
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

            // The result is requested only when no win is pending, because a pending win is the
            // previous round's result still waiting to be taken.
            case 5:
                if (gameData.winAmount == 0)
                {
                    callWinAccess();
                }
                break;

            // If the result has not arrived, wheelRotationWait is set so the spin can happen
            // later; otherwise the wheel spins now. In both cases the clock is then reset through
            // SyncClock with 0 and the full round length.
            case 0:
                if (!gameData.winReceived)
                {
                    gameData.wheelRotationWait = true;
                }
                else
                {
                    rotateWheel();
                }

                TimeManager.Instance.SyncClock(0, gameData.totalGameTime);
                break;
        }
        // Clears the counter guard at every second except 30, so each round's 30 mark starts the
        // update once.
        if (remainingTime != 30)
        {
            gameData.gameCounterUpdated = false;
        }
        // With whole seconds, the clock base blinks at 15, 14, 13, 12 and 11.
        if (remainingTime <= 15 && remainingTime > 10)
        {
            clockBaseBlink.SetActive(true);
        }
        else
        {
            clockBaseBlink.SetActive(false);
        }
        // The tick sound plays from 9 down to 1, and not at 10 or 0.
        if (remainingTime < 10 && remainingTime > 0)
        {
            AudioManager.Instance.PlayTicSound();
        }
    }
    /// <summary>
    /// Rebuilds the screen from gameData when the scene opens, possibly in the middle of a round:
    /// the wheel is set to the last result, history and coin selection are restored, and any bet in
    /// progress is redrawn from betArray.
    /// </summary>
    void FunrouletteEuInitialScene()
    {
        wheelSpinner.SetWheelPosition(gameData.winNumber);
        showHistory();
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
        // If a bet exists it has already been sent, so the screen shows either the Take state or
        // "Bet Accepted", and fetches the result if 5 seconds or fewer remain.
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
            // With no bet, betting opens only if more than 11 seconds remain.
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
    /// Leaves only Take usable, so a win must be claimed before any new bet or rebet.
    /// </summary>
    void maketakeBtnActive()
    {
        BetButton.interactable = false;
        BetButtonAnim.SetActive(false);
        PrevButton.interactable = false;
        PrevBtnAnim.SetActive(false);
        TakeButton.interactable = true;
        TakeButtonAnim.SetActive(true);
        CancelBetButton.interactable = false;
        CancelBetButtonAnim.SetActive(false);
    }
    /// <summary>
    /// With zero or negative credit only a top-up message is shown, and the bet positions stay
    /// disabled.
    /// </summary>
    void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0)
        {
            msgTxt.text = "Please TOPUP to Place Bet!";
        }
        else
        {
            if (Zoom)
            {
                tableZoomClass.StartZooming();
            }
            msgTxt.text = "Minimum Bet Is 1";
            EnableBetPosClicks();
        }
    }
    /// <summary>
    /// Locks every action button, the zoom button, all bet positions and all coins; positions also
    /// lose their highlight.
    /// </summary>
    void showInitialInteractables()
    {
        BetButton.interactable = false;
        PrevButton.interactable = false;
        TakeButton.interactable = false;
        CancelBetButton.interactable = false;
        ZoomButton.interactable = false;
        BetButtonAnim.SetActive(false);
        PrevBtnAnim.SetActive(false);
        TakeButtonAnim.SetActive(false);
        CancelBetButtonAnim.SetActive(false);
        DisableBetPosClicks();

    }
    /// <summary>
    /// With a bet on the table, Bet and Cancel are enabled. With none, only Prev can be enabled,
    /// and only when the previous total fits the credit: a previous total of 50 with a credit of 40
    /// keeps Prev off.
    /// </summary>
    void changeButtonInteractables()
    {
        if (gameData.totalBet > 0)
        {
            BetButton.interactable = true;
            PrevButton.interactable = false;
            TakeButton.interactable = false;
            CancelBetButton.interactable = true;
            BetButtonAnim.SetActive(true);
            PrevBtnAnim.SetActive(false);
            TakeButtonAnim.SetActive(false);
            CancelBetButtonAnim.SetActive(true);
        }
        else
        {
            BetButton.interactable = false;
            PrevButton.interactable = false;
            TakeButton.interactable = false;
            CancelBetButton.interactable = false;
            BetButtonAnim.SetActive(false);
            TakeButtonAnim.SetActive(false);
            PrevBtnAnim.SetActive(false);
            CancelBetButtonAnim.SetActive(false);
            // A coin value of 0 is the remove mode used by PlaceBet; once the table is empty it is
            // switched back to coin 1 so the next click adds a chip.
            if (gameData.coinValue == 0)
            {
                gameData.coinValue = 1;
                DefaultCoinSelected(gameData.coinValue);
            }
            Debug.Log("llllllllllllllllll......" + gameData.previousBetAmount.ToString());
            if (gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit)
            {
                PrevButton.interactable = true;
                PrevBtnAnim.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Index i of betArray maps to BetPosButtons[i], so betArray needs at least as many entries as
    /// there are positions.
    /// </summary>
    void setValuesOnBetPos()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<funrouletteEuBetPos>().setValuesTo(gameData.betArray[i]);

        }
    }
    /// <summary>
    /// Non-positive bet and win totals are shown as "0"; the balance always has two decimals.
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
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<funrouletteEuBetPos>().resetValues();
        }
    }

    /// <summary>
    /// Slots holding -1 are skipped, so those boxes keep what they showed before. historyWinNo and
    /// historyBonus need at least HistoryBox.Length entries.
    /// </summary>
    void showHistory()
    {
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<funrouletteEuHistoryBox>().setHistory(gameData.historyWinNo[i], gameData.historyBonus[i]);
            }
        }
    }
    /// <summary>
    /// Besides blocking clicks, this removes every highlight and deactivates all coins.
    /// </summary>
    void DisableBetPosClicks()
    {

        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;
            BetPosButtons[i].GetComponent<funrouletteEuBetPos>().Highlight(false);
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
        ZoomButton.interactable = true;
    }
    /// <summary>
    /// Sets the shared coin value before the selection manager updates its default coin.
    /// </summary>
    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }
    public void PlaceBet(int index, Button betposbutton) // This function is called when a bet position button is clicked. It increments the bet amount at the selected position by the current coin 				value and updates the UI.
    {
        if (betposbutton.interactable)
        {
            funrouletteEuBetPos temp = betposbutton.GetComponent<funrouletteEuBetPos>();
            if (gameData.coinValue > 0)
            {
                // A chip is added only if the credit covers the coin and the position stays within
                // its cap. With BetVal 95, coin 10 and MaxBetVal 100, the click is ignored. Credit
                // is deducted locally at once; the server receives the totals later.
                if (gameData.playerCredit >= gameData.coinValue && temp.BetVal + gameData.coinValue <= temp.MaxBetVal)
                {
                    AudioManager.Instance.FunGreen_PlayChipPlace();
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(temp);
                }
            }
            else if (temp.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                clearValuesInBetPos(betposbutton);
            }
        }
    }
    void addValuesInBetPos(funrouletteEuBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();
    }
    /// <summary>
    /// Refunds the whole amount at that position to the credit and removes it from the total bet.
    /// </summary>
    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            funrouletteEuBetPos temp = betposbutton.GetComponent<funrouletteEuBetPos>();
            if (temp.BetVal > 0)
            {
                gameData.playerCredit += temp.BetVal;
                gameData.totalBet -= temp.BetVal;
                temp.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }


    }
    /// <summary>
    /// Refunds every position and zeroes each one; the refunded total equals the old totalBet when
    /// the positions and the total agree.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.FunGreen_PlayChipRemove();

            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                funrouletteEuBetPos temp = BetPosButtons[i].GetComponent<funrouletteEuBetPos>();
                gameData.playerCredit += temp.BetVal;
                gameData.totalBet -= temp.BetVal;
                temp.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }
    public void RemoveBet(int index, Button betposbutton) // Reduces the bet at the given position by the current coin value, or clears it if the bet is smaller.
    {
        if (betposbutton.interactable)
        {
            funrouletteEuBetPos temp = betposbutton.GetComponent<funrouletteEuBetPos>();
            if (temp.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                reduceValuesInBetPos(temp);
            }
        }
    }
    /// <summary>
    /// Removes one coin's worth from the position, or everything if the bet is smaller. With a bet
    /// of 3 and coin 5, 3 is removed; with a bet of 12 and coin 5, the bet becomes 7.
    /// </summary>
    void reduceValuesInBetPos(funrouletteEuBetPos betpos)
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
    public void BetButtonClick()
    {
        if (gameData.totalBet > 0 && !gameData.betAccepted)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            callBetSendingCoroutine();
        }
    }
    /// <summary>
    /// The betSend check stops a second submission if the 10-second auto-send comes after a manual
    /// send, or the other way round. The controls are locked before the request starts.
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
    /// betSend is set before the first yield, so the guard holds during the whole request. The
    /// payload is built once, so each retry sends the same snapshot.
    /// </summary>
    IEnumerator sendBetToServer()
    {
        int retries = 3;
        gameData.betSend = true;
        JSONArray betValues = new JSONArray();
        JSONArray winValues = new JSONArray();
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            funrouletteEuBetPos temp = BetPosButtons[i].GetComponent<funrouletteEuBetPos>();
            betValues.Add(temp.BetVal);
        }
        // For each number 0 through 36, this is the total payout that number would give across
        // every bet covering it. TablePositions therefore needs at least 37 entries.
        for (int i = 0; i <= 36; i++)
        {
            winValues[i] = winValueAtPos(TablePositions[i].GetComponent<funrouletteEuBetPos>());
        }

        // Up to three attempts are made, one second apart; any non-success result counts as a
        // failure.
        while (retries > 0)
        {
            var form = new WWWForm();
            form.AddField("game_code", gameData.gameCode); // Set the game code
            form.AddField("action", "bet");
            form.AddField("game_type", gameData.gameType);
            form.AddField("bet_values", betValues.ToString());
            form.AddField("win_values", winValues.ToString());
            // The credit sent is the value after the chips were deducted locally.
            form.AddField("player_credit", gameData.playerCredit.ToString());
            form.AddField("total_bet_amount", gameData.totalBet.ToString());

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameBetSendURL, form))
            {
                request.timeout = gameData.requestTimeOut;
                // Add the custom header
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onBetSendingSuccess(request.downloadHandler.text);
                    yield break;
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning($"Error: {request.error}");
                    Debug.LogWarning($"Response: {request.downloadHandler.text}");

                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        // After the third failure the game closes to the Lobby; the locally
                        // deducted credit is not restored here.
                        onBetSendingError(request.error);
                        yield break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only a reply with success true marks the bet accepted and saves it as the rebet. Any other
    /// reply, or one that fails to parse, leaves the screen.
    /// </summary>
    void onBetSendingSuccess(string json)
    {
        Debug.Log("Bet send response.." + json);
        try
        {
            msgTxt.text = "";
            var response = JSON.Parse(json);
            if (response["success"].AsBool)
            {
                msgTxt.text = "Bet Accepted";
                gameData.betAccepted = true;
                gameData.betSend = true;
                storeRebetDatas();
            }
            else
            {
                // An "expired" message goes to Login; any other failure goes to the Lobby.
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
    /// Sums bet times payout over the position's relatives. For example, a 2-point bet at payout 36
    /// plus a 5-point bet at payout 3 gives 72 + 15 = 87.
    /// </summary>
    int winValueAtPos(funrouletteEuBetPos betpos)
    {
        int winValue = 0;
        for (int i = 0; i < betpos.relatives.Length; i++)
        {
            winValue = winValue + betpos.relatives[i].BetVal * betpos.relatives[i].payout;
        }
        return winValue;
    }
    void callWinAccess()
    {
        msgTxt.text = "No More Bet";
        WinManagerClass.AccessWinValue();
    }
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
    /// The count-up animation and the claim request run in parallel. The animation is display only.
    /// The real balance comes from the server reply, which ends the animation. The win is
    /// truncated to whole points for the target.
    /// </summary>
    void callTakeWinAmountCoroutine()
    {
        AudioManager.Instance.FunGreen_PlayTake();
        // With a win of 12.7 and a credit of 100.5, the win counts from 12 to 0 and the balance
        // from 100.5 to 112.5.
        int currentWinAmount = (int)gameData.winAmount;
        float currentBalance = gameData.playerCredit;
        int winAmount = (int)gameData.winAmount;                    // amount to be added
        float targetBalance = gameData.playerCredit + (int)gameData.winAmount;  // target balance

        takeAnimRoutine = StartCoroutine(AnimateTake(currentWinAmount, currentBalance, winAmount, targetBalance));
        StartCoroutine(sendTakeCallToServer());
    }
    /// <summary>
    /// The claim request follows the same three-attempt, one-second retry pattern as the bet
    /// request.
    /// </summary>
    IEnumerator sendTakeCallToServer()
    {
        int retries = 3;
        while (retries > 0)
        {
            var form = new WWWForm();
            form.AddField("game_code", gameData.gameCode); // Set the game code
            form.AddField("action", "Claiming");

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameClaimURL, form))
            {
                // The claim uses a fixed 5-second timeout, not the configured requestTimeOut.
                request.timeout = 5;
                // Add the custom header
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                // Reset on every attempt, so the latency only measures the attempt that succeeded.
                requestStartTime = Time.realtimeSinceStartup;
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onTakeAmountSuccess(request.downloadHandler.text);
                    yield break;
                }
                else
                {
                    retries--;
                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning($"Error: {request.error}");
                    Debug.LogWarning($"Response: {request.downloadHandler.text}");

                    if (retries > 0)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        onTakeAmountError(request.error);
                        yield break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// "Claim Successful" is shown before the reply is checked; a failed reply then leaves the
    /// scene anyway.
    /// </summary>
    void onTakeAmountSuccess(string json)
    {
        Debug.Log("take call response.." + json);
        try
        {
            msgTxt.text = "Claim Successful";
            var response = JSON.Parse(json);
            if (response["success"].AsBool)
            {
                // The server balance replaces the local credit, and all round flags are cleared so
                // a new bet can be placed.
                gameData.playerCredit = response["balance"].AsFloat;
                gameData.gameCount = response["play_count"];
                gameData.winAmount = 0;
                gameData.totalBet = 0;
                gameData.betAccepted = false;
                gameData.winReceived = false;
                gameData.betSend = false;
                gameData.wheelRotationWait = false;
                var his_w_n = response["history_number"].AsArray;
                // The history is resized to the server's length. The bonus array takes the same
                // length, and any entry without a bonus value stays 0.
                gameData.historyWinNo = new int[his_w_n.Count];
                for (int i = 0; i < his_w_n.Count; i++)
                {
                    gameData.historyWinNo[i] = his_w_n[i].AsInt;
                }
                var his_b = response["history_bonus"].AsArray;
                gameData.historyBonus = new int[his_w_n.Count];
                for (int i = 0; i < his_b.Count && i < his_w_n.Count; i++)
                {
                    gameData.historyBonus[i] = his_b[i].AsInt;
                }
                gameData.winNumber = response["last_win_number"];
                gameData.bonus = response["last_bonus"];
                wheelSpinner.SetWheelPosition(gameData.winNumber);
                gameData.gameCounter = response["game_counter"].AsInt;
                // The latency covers only the last request, from send to reply, and it is passed
                // to SyncClock with the server timestamps.
                float latency = Time.realtimeSinceStartup - requestStartTime;
                TimeManager.Instance.SyncClock(response["currentServerTimeStamp"].AsLong, response["nextDrawTimeStamp"].AsLong, latency);

                ResetBetPosValues();
                // The animation is stopped before UpdateScoreBoard so the real balance is not
                // overwritten by a later animation frame.
                if (takeAnimRoutine != null) StopCoroutine(takeAnimRoutine);
                UpdateScoreBoard();
                showHistory();

                // Betting reopens only with at least 11 seconds left, and the result is fetched if
                // 5 or fewer remain.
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
    /// Eases both displays linearly over half a second, one step per frame. The balance is rounded
    /// to a whole number and then shown with ".00".
    /// </summary>
    IEnumerator AnimateTake(int currentWinAmount, float currentBalance, int winAmount, float targetBalance)
    {
        int startWin = winAmount;
        float startBalance = currentBalance;
        float duration = 0.5f; // 0.5s completes both

        float timer = 0f;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            // On the last frame t can exceed 1; Mathf.Lerp clamps it, so the final frame shows
            // exactly 0 and the target.
            float t = timer / duration;   // 0 → 1

            // WIN → 0
            int displayWin = Mathf.RoundToInt(
                Mathf.Lerp(startWin, 0, t));

            // BALANCE increasing
            int displayBalance = Mathf.RoundToInt(
                Mathf.Lerp(startBalance, targetBalance, t));

            totalWinTxt.text = displayWin.ToString();
            balanceTxt.text = displayBalance.ToString("0.00");
            yield return null;
        }
    }
    /// <summary>
    /// Called only after the server accepts a bet, so Prev always repeats the last accepted bet,
    /// with the same index mapping as setValuesOnBetPos.
    /// </summary>
    void storeRebetDatas()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            funrouletteEuBetPos temp = BetPosButtons[i].GetComponent<funrouletteEuBetPos>();
            gameData.betArray[i] = temp.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }
    /// <summary>
    /// Rebet is allowed only on an empty table and when the whole previous total fits the credit;
    /// that total is deducted at once.
    /// </summary>
    public void PrevButtonClick()
    {
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                funrouletteEuBetPos temp = BetPosButtons[i].GetComponent<funrouletteEuBetPos>();
                temp.setValuesTo(gameData.betArray[i]);
            }
            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }
    /// <summary>
    /// winNumber is used directly as the index into TablePositions.
    /// </summary>
    void HighLightWinningPos()
    {
        TablePositions[gameData.winNumber].GetComponent<funrouletteEuBetPos>().showWinmarker();
    }
    /// <summary>
    /// Clearing winReceived makes the next round wait for a new result before spinning.
    /// </summary>
    public void WheelRotationCompleted()
    {
        HighLightWinningPos();
        showHistory();
        gameData.winReceived = false;
        // The bonus popup appears only for a multiplier above 1.
        if (gameData.bonus > 1)
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }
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
            AudioManager.Instance.Funroulette_PlayLoseSound();
            // On a loss the round state is cleared here, since no claim request will reset it, and
            // betting reopens if at least 11 seconds remain.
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
    }
    /// <summary>
    /// The message only shows whether a bet is riding on this spin; the wheel always spins to
    /// winNumber.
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
        wheelSpinner.SpinToNumber(gameData.winNumber);
    }
    /// <summary>
    /// Stops all pending work before loading Login, so no request callback runs on the next scene.
    /// </summary>
    public void sessionExpired()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Login");
    }
    public void exitButton_clicked()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }
    /// <summary>
    /// Same as exit but with a click sound; used for every request failure.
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
    /// Flips zoom mode, updates the button label and starts or stops zooming at once.
    /// </summary>
    public void zoomToggle()
    {
        if (Zoom)
        {
            Zoom = false;
            ZoomButton.GetComponentInChildren<TMP_Text>().text = "ZoomOff";
            tableZoomClass.StopZooming();
        }
        else
        {
            Zoom = true;
            ZoomButton.GetComponentInChildren<TMP_Text>().text = "ZoomOn";
            tableZoomClass.StartZooming();
        }
    }
}
