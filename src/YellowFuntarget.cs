/*
 * Runs each round of a ten-position betting game using the shared gameData values and a server. A
 * TimeManager countdown drives the round: OnTimerSecondChanged closes betting and posts any unsent
 * bet at 10 seconds, asks the win manager for the result at 5, and spins the wheel at 0, or flags
 * it to wait if the result has not arrived. Chip presses move amounts between playerCredit and
 * totalBet. The Bet button posts the stakes, and Take posts a claim whose reply resets the round
 * and resyncs the clock. WheelRotationCompleted offers Take on a win or clears the stake on a
 * loss, while server failures load the Lobby or Login scene.
 */
using System.Collections;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class YellowFuntarget : MonoBehaviour
{
    public TMP_Text balanceTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text msgTxt;

    [SerializeField] private TMP_Text timerTxt;

    public BonusPopupAnimator bonusPopup;

    public UnityEngine.UI.Button[] BetPosButtons;
    /// <summary>
    /// Position most recently added to, reduced or cleared; cancelSpecificBetButton_Clicked refunds
    /// its whole stake. PrevButtonClick sets it to the highest-index restored position with a
    /// stake.
    /// </summary>
    YellowFunBetPos lastBetedPos;
    public YellowFunCoinButton[] Coins;

    public YellowFunWheelSpinner wheelSpinner;
    public YellowFunBonusAnim yellowFunBonusAnimClass;
    public YellowFunCoinSelectionManager coinSelectionManagerClass;
    public funGreenCoinAnim funGreenCoinAnimClass;
    public YellowFunWinManager yellowFunWinManagerClass;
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
    public GameObject needleBlink;

    /// <summary>
    /// Seconds left in the round, as last reported by TimeManager; the phase checks compare against
    /// it (11, 5 and 0).
    /// </summary>
    private float remainingTime;
    /// <summary>
    /// Set just before each claim attempt so the reply handler can pass the round-trip time to
    /// SyncClock.
    /// </summary>
    private float requestStartTime;
    /// <summary>
    /// Handle of the Take count-up, kept so a successful claim can stop it before redrawing the
    /// score board.
    /// </summary>
    private Coroutine takeRoutine;
    /// <summary>
    /// Makes repeated exit presses start only one exit coroutine.
    /// </summary>
    private bool isClosing;


    /// <summary>
    /// Resets the per-round flags and subscribes to the tick before Start runs, so the
    /// remainingTime read here is the value YellowFunInitialScene compares against.
    /// </summary>
    void Awake()
    {
        balanceTxt.text = "" + gameData.playerCredit.ToString();

        msgTxt.text = "For Amusement Only";
        timerTxt.text = "";

        // Each scene load starts with the 1 chip; DefaultCoinSelected in Start shows it.
        gameData.coinValue = 1;

        gameData.winReceived = false;
        gameData.wheelRotationWait = false;
        gameData.gameCounterUpdated = false;

        remainingTime = TimeManager.Instance.RemainingTime;
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

    }

    void Start()
    {
        YellowFunInitialScene();
    }

    /// <summary>
    /// Unsubscribes so the timer event holds no reference to this destroyed component; the null
    /// check covers the manager already being gone.
    /// </summary>
    void OnDestroy()
    {
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        CancelInvoke();          // stops Invoke / InvokeRepeating
        StopAllCoroutines();     // stops all IEnumerators
    }


    /// <summary>
    /// Handles each countdown tick. The switch acts only on exact second values, so a tick that is
    /// never reported skips that phase's action.
    /// </summary>
    private void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = System.TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");
        remainingTime = seconds;
        switch (remainingTime)
        {
            // The wheel spins only if the result is already in; otherwise wheelRotationWait is set
            // for the code that delivers the result. The clock then restarts with totalGameTime as
            // the next draw stamp, in the same argument order used after a claim.
            case 0:
                {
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
                }
            // The result is requested only while no win amount is known yet.
            case 5:
                {

                    if (gameData.winAmount == 0)
                    {
                        callWinAccess();
                    }
                    break;
                }
            // Betting closes here. A stake that was never posted is sent automatically. Otherwise
            // the buttons are locked, and if an accepted bet still holds an unclaimed win, Take is
            // offered again.
            case 10:
                {
                    needleBlink.SetActive(false);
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
                }
            // The flag keeps the counter coroutine from starting twice if 30 is reported more than
            // once in a row.
            case 30:
                {
                    if (!gameData.gameCounterUpdated)
                    {
                        gameData.gameCounterUpdated = true;
                        StartCoroutine(gameCounterUpdateClass.UpdateGameCounter());
                    }
                    break;
                }
            // At 60 the mm:ss text would read 01:00; it is shown as 00:00 instead.
            case 60:
                {
                    timerTxt.text = "00:00";
                    break;
                }

        }

        // Any second other than 30 re-arms the counter update for the next round.
        if (remainingTime != 30)
        {
            gameData.gameCounterUpdated = false;
        }

        // The clock base blinks from 15 down to 11, and a tick sound plays each second from 9 down
        // to 1.
        if (remainingTime <= 15 && remainingTime > 10)
        {
            clockBaseBlink.SetActive(true);
        }
        else
        {
            clockBaseBlink.SetActive(false);
        }

        if (remainingTime < 10 && remainingTime > 0)
        {
            AudioManager.Instance.PlayTicSound();
        }

    }


    /// <summary>
    /// Rebuilds the board from gameData when the scene opens, which may be mid-round. With a stake
    /// already placed, it restores the chips and shows either Take or "Bet Accepted". Otherwise
    /// betting opens only if more than 11 seconds remain. Within the last 5 seconds the result is
    /// requested at once, because the tick at 5 has already passed.
    /// </summary>
    void YellowFunInitialScene()
    {
        wheelSpinner.setWheelPosition(gameData.winNumber);
        yellowFunBonusAnimClass.showLastBonus(gameData.bonus);
        showHistory();
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();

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

                if (remainingTime <= 5f)
                {
                    callWinAccess();
                }
            }
        }
        else
        {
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


    /// <summary>
    /// Leaves Take as the only usable control. Bet stays visible but inert and Prev is hidden, so
    /// no new bet can start until the win is claimed.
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
        CancelBetButtonAnim.SetActive(false);
        CancelSpecificBetButton.interactable = false;
        CancelSpecificBetButtonAnim.SetActive(false);
    }

    /// <summary>
    /// Positions and chips unlock only with positive credit; with none, they keep their current
    /// state and a top-up message shows.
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
    /// Locks every action button, hides their highlight animations and disables positions and
    /// chips. Prev takes Bet's place when a previous bet exists and nothing is staked, but it is
    /// still not clickable.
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
        CancelBetButtonAnim.SetActive(false);
        CancelSpecificBetButtonAnim.SetActive(false);

        BetButton.gameObject.SetActive(true);
        PrevButton.gameObject.SetActive(false);
        if (gameData.previousBetAmount > 0 && gameData.totalBet == 0)
        {
            BetButton.gameObject.SetActive(false);
            PrevButton.gameObject.SetActive(true);
        }

        DisableBetPosClicks();
    }

    /// <summary>
    /// Refreshes the buttons after the stake changes. With chips on the table, Bet and both cancel
    /// buttons are live. With none, all are off, and Prev replaces Bet as a usable button only if
    /// the previous bet amount is positive and within the current credit.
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
            CancelBetButtonAnim.SetActive(true);
            CancelSpecificBetButtonAnim.SetActive(true);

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
            CancelBetButtonAnim.SetActive(false);
            CancelSpecificBetButtonAnim.SetActive(false);
            BetButton.gameObject.SetActive(true);
            PrevButton.gameObject.SetActive(false);
            // With coinValue 0, a press on a position clears it (see PlaceBet); once nothing is
            // staked, this mode switches back to the 1 chip.
            if (gameData.coinValue == 0)
            {
                gameData.coinValue = 1;
                DefaultCoinSelected(gameData.coinValue);
            }
			Debug.Log("llllllllllllllllll......" + gameData.previousBetAmount);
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
    /// Copies betArray onto the positions by index, so betArray needs at least as many entries as
    /// BetPosButtons.
    /// </summary>
    void setValuesOnBetPos()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<YellowFunBetPos>().setValuesTo(gameData.betArray[i]);
        }
    }

    /// <summary>
    /// Zero or negative totals show as 0; the balance shows two decimals.
    /// </summary>
    void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0)
        {
            totalBetTxt.text = "" + gameData.totalBet.ToString();
        }
        else
        {
            totalBetTxt.text = "" + 0;
        }

        if (gameData.winAmount > 0)
        {
            totalWinTxt.text = "" + gameData.winAmount.ToString();
        }
        else
        {
            totalWinTxt.text = "" + 0;
        }

        balanceTxt.text = "" + gameData.playerCredit.ToString("0.00");
    }

    void ResetBetPosValues()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<YellowFunBetPos>().resetValues();
        }
    }

    /// <summary>
    /// A -1 entry marks an empty slot and leaves that box unchanged. historyWinNo and historyBonus
    /// must be at least as long as HistoryBox.
    /// </summary>
    void showHistory()
    {
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<YellowFunHistoryBox>().setHistory(gameData.historyWinNo[i], gameData.historyBonus[i]);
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

    /// <summary>
    /// Sets the chip value that later PlaceBet presses use and has the selection manager show its
    /// default chip.
    /// </summary>
    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }

    /// <summary>
    /// A press adds one chip of coinValue when the credit covers it and the position stays at or
    /// below MaxBetVal. For example, BetVal 95 with coin 10 and max 100 is refused, because 105
    /// exceeds 100. With coinValue 0, the press instead returns the position's stake to credit.
    /// Presses on disabled positions are ignored.
    /// </summary>
    public void PlaceBet(int index, UnityEngine.UI.Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            YellowFunBetPos BetPosScript = betposbutton.GetComponent<YellowFunBetPos>();
            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue && (BetPosScript.BetVal + gameData.coinValue) <= BetPosScript.MaxBetVal)
                {
                    AudioManager.Instance.FunGreen_PlayChipPlace();
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(BetPosScript);
                }

            }
            else
            {
                if (BetPosScript.BetVal > 0)
                {
                    AudioManager.Instance.FunGreen_PlayChipRemove();
                    clearValuesInBetPos(betposbutton);
                }
            }
        }
    }

    void addValuesInBetPos(YellowFunBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        lastBetedPos = betpos;
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    /// <summary>
    /// Refunds the whole stake of lastBetedPos, not just its last chip. The button is then turned
    /// off even when nothing was refunded.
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
    /// Moves the full stake back to credit and marks this position as lastBetedPos, so a later
    /// cancel on it finds BetVal 0 and refunds nothing.
    /// </summary>
    public void clearValuesInBetPos(UnityEngine.UI.Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            YellowFunBetPos BetPosScript = betposbutton.GetComponent<YellowFunBetPos>();
            if (BetPosScript.BetVal > 0)
            {
                gameData.playerCredit += BetPosScript.BetVal;
                gameData.totalBet -= BetPosScript.BetVal;
                lastBetedPos = BetPosScript;
                BetPosScript.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    /// <summary>
    /// Returns every position's stake to credit in one pass; empty positions change nothing.
    /// </summary>
    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.FunGreen_PlayChipRemove();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                YellowFunBetPos BetPosScript = BetPosButtons[i].GetComponent<YellowFunBetPos>();
                gameData.playerCredit += BetPosScript.BetVal;
                gameData.totalBet -= BetPosScript.BetVal;
                BetPosScript.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    public void RemoveBet(int index, UnityEngine.UI.Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            YellowFunBetPos BetPosScript = betposbutton.GetComponent<YellowFunBetPos>();
            if (BetPosScript.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                reduceValuesInBetPos(BetPosScript);
            }
        }
    }

    /// <summary>
    /// Takes back one chip, or the whole stake when it is smaller than a chip. For example, coin 10
    /// on a stake of 4 refunds 4 and empties it, while coin 10 on 25 refunds 10 and leaves 15.
    /// </summary>
    void reduceValuesInBetPos(YellowFunBetPos betpos)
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
         lastBetedPos = betpos;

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
    /// Locks the controls before posting so the stake cannot change while the request is in flight.
    /// betSend then stops the 10-second tick from posting the same bet again.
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
    /// Posts the ten stakes as a JSON array with the credit and total, making up to three attempts
    /// one second apart. Only a transport-level success reaches onBetSendingSuccess; after the
    /// third failure the game closes. betSend stays true throughout, so neither the button nor the
    /// timer can resend.
    /// </summary>
    IEnumerator sendBetToServer()
    {
        int retries = 3;

        gameData.betSend = true;

        JSONArray betValues = new JSONArray();

        // Reads exactly ten positions, so BetPosButtons must hold at least ten.
        for (int i = 0; i < 10; i++)
        {
            betValues.Add(BetPosButtons[i].GetComponent<YellowFunBetPos>().BetVal);
        }

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "bet");
            form.AddField("game_type", gameData.gameType);
            form.AddField("bet_values", betValues.ToString());
            form.AddField("player_credit", gameData.playerCredit.ToString());
            form.AddField("total_bet_amount", gameData.totalBet.ToString());

            using (UnityWebRequest www = UnityWebRequest.Post(gameData.takeGameBetSendURL, form))
            {
                www.timeout = gameData.requestTimeOut;

                www.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    onBetSendingSuccess(www.downloadHandler.text);
                    break; // success
                }


                retries--;
                Debug.LogWarning($"Request failed. Retries left: {retries}");
                Debug.LogWarning($"Error: {www.error}");
                Debug.LogWarning($"Response: {www.downloadHandler.text}");

                if (retries > 0)
                {
                    yield return new WaitForSeconds(1f); // optional delay
                }
                else
                {
                    onBetSendingError(www.error);
                }
            }
        }
    }

    /// <summary>
    /// A reply with success true marks the bet accepted and saves it for Prev. A message of
    /// "expired" returns to Login, and any other refusal, or an exception while reading the reply,
    /// loads Lobby.
    /// </summary>
    void onBetSendingSuccess(string json)
    {
        Debug.Log("Bet send response.." + json);

        try
        {
            msgTxt.text = "";
            JSONNode jsonData = JSON.Parse(json);
            if (jsonData["success"].AsBool == true)
            {
                msgTxt.text = "Bet Accepted";
                gameData.betAccepted = true;
                gameData.betSend = true;
                storeRebetDatas();
            }
            else
            {
                if (jsonData["message"] == "expired")
                {
                    sessionExpired();
                }
                else
                {
                    closeThisGame();
                }
            }

        }
        catch (System.Exception error)
        {
            Debug.Log(error);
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
    /// Shows that betting is closed and asks the win manager for the round's result.
    /// </summary>
    void callWinAccess()
    {
        msgTxt.text = "No More Bet";
        yellowFunWinManagerClass.AccessWinValue();
    }

    /// <summary>
    /// Claims only a win on an accepted, posted bet. Take is disabled at once so a second press
    /// cannot post a second claim.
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
    /// Starts the local count-up from the balance to the balance plus the win, and in parallel the
    /// claim request. The win is cast to int for both, so 12.5 animates as 12.
    /// </summary>
    void callTakeWinAmountCoroutine()
    {
        AudioManager.Instance.FunGreen_PlayTake();

        int currentWinAmount = (int)gameData.winAmount;
        float currentBalance = gameData.playerCredit;

        int winAmount = (int)gameData.winAmount;
        float targetBalance = gameData.playerCredit + winAmount;

        takeRoutine = StartCoroutine(AnimateTake(currentWinAmount, currentBalance, winAmount, targetBalance));
        StartCoroutine(sendTakeCallToServer());
    }

    /// <summary>
    /// Uses the same three-attempt pattern as sendBetToServer, but with a fixed 5-second timeout.
    /// requestStartTime is reset on each attempt, so only the successful attempt's time is
    /// measured.
    /// </summary>
    IEnumerator sendTakeCallToServer()
    {
        int retries = 3;

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "Claiming");

            using (UnityWebRequest www = UnityWebRequest.Post(gameData.takeGameClaimURL, form))
            {
                www.timeout = 5;

                www.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                requestStartTime = Time.realtimeSinceStartup;

                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    onTakeAmountSuccess(www.downloadHandler.text);
                    break; // success
                }

                retries--;
                Debug.LogWarning($"Request failed. Retries left: {retries}");
                Debug.LogWarning($"Error: {www.error}");
                Debug.LogWarning($"Response: {www.downloadHandler.text}");

                if (retries > 0)
                {
                    yield return new WaitForSeconds(1f); // optional delay
                }
                else
                {
                    onTakeAmountError(www.error);
                }
            }
        }
    }

    /// <summary>
    /// On success, the server's balance, play count and history replace the local values, the round
    /// flags and stake are cleared, and the wheel and bonus are set to the last result without
    /// spinning. The clock is then resynced with the request time. Betting reopens with 11 or more
    /// seconds left, and the result is requested at once within the last 5. "Claim Successful" is
    /// shown before the reply is checked.
    /// </summary>
    void onTakeAmountSuccess(string json)
    {
        Debug.Log("take call response.." + json);

        try
        {
            msgTxt.text = "Claim Successful";
            JSONNode jsonData = JSON.Parse(json);
            if (jsonData["success"].AsBool == true)
            {
                gameData.playerCredit = jsonData["balance"].AsFloat;
                gameData.gameCount = jsonData["play_count"];

                gameData.winAmount = 0;
                gameData.totalBet = 0;
                gameData.betAccepted = false;
                gameData.winReceived = false;
                gameData.betSend = false;
                gameData.wheelRotationWait = false;

                JSONArray winNumbers = jsonData["history_number"].AsArray;
                // The history arrays take the server's lengths, and showHistory later indexes them
                // up to HistoryBox.Length.
                gameData.historyWinNo = new int[winNumbers.Count];
                for (int i = 0; i < winNumbers.Count; i++)
                {
                    gameData.historyWinNo[i] = winNumbers[i].AsInt;
                }

                JSONArray historyBonus = jsonData["history_bonus"].AsArray;
                gameData.historyBonus = new int[historyBonus.Count];
                for (int i = 0; i < historyBonus.Count; i++)
                {
                    gameData.historyBonus[i] = historyBonus[i].AsInt;
                }

                gameData.winNumber = jsonData["last_win_number"];
                gameData.bonus = jsonData["last_bonus"];
                wheelSpinner.setWheelPosition(gameData.winNumber);
                yellowFunBonusAnimClass.showLastBonus(gameData.bonus);

                gameData.gameCounter = jsonData["game_counter"].AsInt;

                float requestEndTime = Time.realtimeSinceStartup;
                float requestDuration = requestEndTime - requestStartTime;

                TimeManager.Instance.SyncClock(jsonData["currentServerTimeStamp"].AsLong, jsonData["nextDrawTimeStamp"].AsLong, requestDuration);

                // The count-up is stopped so a late frame cannot overwrite the server balance that
                // UpdateScoreBoard draws next.
                if (takeRoutine != null) StopCoroutine(takeRoutine);
                ResetBetPosValues();
                UpdateScoreBoard();
                showHistory();

                if (remainingTime >= 11f)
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
                if (jsonData["message"] == "expired")
                {
                    sessionExpired();
                }
                else
                {
                    closeThisGame();

                }
            }

        }
        catch (System.Exception error)
        {
            Debug.Log(error);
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
    /// Over half a second, moves the shown win toward 0 and the balance toward the target each
    /// frame. Lerp clamps t above 1, so the last frame shows exactly 0 and the target. The balance
    /// is rounded before formatting, so 1234.6 shows as 1235.00.
    /// </summary>
    IEnumerator AnimateTake(int currentWinAmount, float currentBalance, int winAmount, float targetBalance)
    {
        int startWin = winAmount;
        float startBalance = currentBalance;

        float duration = 0.5f;
        float timer = 0f;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            float t = timer / duration;

            int displayedWin = Mathf.RoundToInt(Mathf.Lerp(startWin, 0, t));
            int displayedBalance = Mathf.RoundToInt(Mathf.Lerp(startBalance, targetBalance, t));

            totalWinTxt.text = displayedWin.ToString();
            balanceTxt.text = displayedBalance.ToString("0.00");

            yield return null;
        }
    }


    /// <summary>
    /// Saves the accepted stake per position and its total so PrevButtonClick can replay the same
    /// bet next round.
    /// </summary>
    void storeRebetDatas()
    {
        for (int i = 0; i < 10; i++)
        {
            gameData.betArray[i] = BetPosButtons[i].GetComponent<YellowFunBetPos>().BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    /// <summary>
    /// Replays the saved bet only when nothing is staked and the credit covers the whole previous
    /// total; for example, a previous total of 50 with credit 40 does nothing. The total is
    /// deducted in one step, not chip by chip.
    /// </summary>
    public void PrevButtonClick()
    {

        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.FunGreen_PlayButtonClick();

            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                YellowFunBetPos betPos = BetPosButtons[i].GetComponent<YellowFunBetPos>();
                betPos.setValuesTo(gameData.betArray[i]);

                if (gameData.betArray[i] > 0)
                {
                    lastBetedPos = betPos;
                }
            }
            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    //Rotate wheel
    public void rotateWheel()
    {
        msgTxt.text = "For Amusement Only";
        wheelSpinner.SpinToNumber(gameData.winNumber);
    }

    /// <summary>
    /// Uses winNumber directly as the position index, the same index numberAngles uses for the
    /// wheel.
    /// </summary>
    void HighLightWinningPos()
    {
        BetPosButtons[gameData.winNumber].GetComponent<YellowFunBetPos>().showHighLight();
    }

    /// <summary>
    /// Called by the spinner when it stops. A bonus above 1 shows the popup. On a win, Take becomes
    /// the only way forward, and the coin animation runs for bonuses above 1 up to 15. On a loss,
    /// the stake is discarded without refund, since the chips already left the credit when placed,
    /// and betting reopens if 11 or more seconds remain.
    /// </summary>
    public void WheelRotationCompleted()
    {
        yellowFunBonusAnimClass.stopBonusAnim();
        yellowFunBonusAnimClass.showLastBonus(gameData.bonus);
        needleBlink.SetActive(true);

        if (gameData.bonus > 1)
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }
        showHistory();
        // Cleared so the next round's spin waits for a new result.
        gameData.winReceived = false;
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.Yellowfun_PlayWinSound();
            UpdateScoreBoard();
            HighLightWinningPos();
            msgTxt.text = "Congratulation!!! You Win.";
            maketakeBtnActive();
            if (gameData.bonus > 1 && gameData.bonus <= 15)
            {
                funGreenCoinAnimClass.startCoinAnim();
            }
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
            if (remainingTime >= 11f)
            {
                enableBettingConditions();
            }
        }


    }

    /// <summary>
    /// Stops this component's invokes and coroutines before loading Login, so no pending request
    /// handler on it runs afterward.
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
        if (isClosing)
        {
            return; // prevent multiple triggers
        }

        isClosing = true;

        StartCoroutine(CloseAfterExitSound());
    }

    /// <summary>
    /// Waits 2.4 seconds so the exit sound can play, then stops this component's invokes and
    /// coroutines, including any bet or claim request still running, and loads Lobby.
    /// </summary>
    IEnumerator CloseAfterExitSound()
    {
        AudioManager.Instance.StopSFX();
        AudioManager.Instance.Yellowfun_PlayExitSound();

        yield return new WaitForSeconds(2.4f);

        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Shared by every server failure path: stops this component's invokes and coroutines, then
    /// loads Lobby.
    /// </summary>
    public void closeThisGame()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.FunGreen_PlayButtonClick();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }


}
