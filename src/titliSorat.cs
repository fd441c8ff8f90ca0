/*
 * Drives the betting screen for one round-based game: it restores the round from shared gameData
 * on load, lets the player stack chips on bet positions, sends the bet, claims winnings and shows
 * the wheel result. A per-second countdown from TimeManager moves each round through its phases:
 * betting closes at ten seconds, the result is fetched at five, and the wheel turns at zero.
 * Credit, total bet, win amount and the betAccepted, betSend and winReceived flags all live in
 * gameData, so every handler reads them there rather than keeping local copies. Each stake change
 * adjusts playerCredit and totalBet together, then redraws the scoreboard and the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using SimpleJSON;
using TMPro;

public class titliSorat : MonoBehaviour
{
    public TMP_Text playerNameTxt;
    public TMP_Text balanceTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text msgTxt;
    public Button[] BetPosButtons;
    public TitliCoinButton[] Coins;
    public TitliHistoryItem[] HistoryBox;
    public Sprite[] HistorySprites;
    public gameCounterUpdate gameCounterUpdateClass;
    public TitliCoinSelectionManager coinSelectionManagerClass;
    public TitliSoratWinManager TitliSoratWinManagerClass;
    public TitliWinAnimationManager winAnimationController;
    public titliSoratBonusAnim titliSoratBonusAnimClass;

    public Button BetButton;
    public Button PrevButton;
    public Button TakeButton;
    public Button ClearButton;
    public Button DblButton;

    public GameObject BetButtonAnim;
    public GameObject PrevBtnAnim;
    public GameObject TakeButtonAnim;
    public GameObject coinfallAnim;


    [SerializeField] private TMP_Text timerTxt;
    private float remainingTime;
    private float requestStartTime;
    private Coroutine takeRoutine;
    void Awake()
    {
        balanceTxt.text = gameData.playerCredit.ToString();
        msgTxt.text = "FOR AMUSEMENT ONLY";
        timerTxt.text = "";

        // Resets the chip and the round flags before Start reads them. The subscription here pairs
        // with the unsubscribe in OnDestroy.
        gameData.coinValue = 2;
        gameData.winReceived = false;
        gameData.wheelRotationWait = false;
        gameData.gameCounterUpdated = false;
        // Seeds remainingTime so that TitliSoratInitialScene, called from Start, can choose the
        // phase before the first tick arrives.
        remainingTime = TimeManager.Instance.RemainingTime;
        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;
    }


    void Start()
    {
        TitliSoratInitialScene();
    }
    private void OnDestroy()
    {
        // The null check avoids touching TimeManager when no instance exists as this object is
        // destroyed.
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;
        }

        CancelInvoke();
        StopAllCoroutines();
    }

    /// <summary>
    /// Called once per countdown second. The switch acts only on the phase seconds, while the
    /// checks after it run on every tick.
    /// </summary>
    void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = seconds.ToString("00");
        remainingTime = seconds;
        switch (remainingTime)
        {
            // Betting closes here. A staked bet that was never sent is sent automatically;
            // otherwise the controls are locked and, if an accepted bet has an unclaimed win, Take
            // is offered instead.
            case 10:

                if (gameData.totalBet > 0 && !gameData.betAccepted && !gameData.betSend)
                {
                    callBetSendingCoroutine();
                }
                else
                {
                    showInitialInteractables();
                    if (gameData.totalBet > 0 && gameData.betAccepted && gameData.winAmount > 0)
                    {
                        msgTxt.text = "TAKE THE WINNING POINTS TO MAKE NEXT BETS";
                        maketakeBtnActive();
                    }
                    else
                    {
                        msgTxt.text = "NO MORE BET";
                    }
                }
                break;
            case 5:
                // With no win amount yet, asks the win manager for this round's result five
                // seconds before the draw.
                if (gameData.winAmount == 0)
                {
                    callWinAccess();
                }
                break;

            case 0:
                // If the result has not arrived, wheelRotationWait records that the wheel is due;
                // otherwise the wheel turns now. The clock is then synced to a full game length
                // for the next round.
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

            case 60:
                // Second 60 is displayed as 00.
                timerTxt.text = "00";
                break;
            case 30:
                // The flag stops the counter update from starting again if second 30 is reported
                // more than once in a row.
                if (!gameData.gameCounterUpdated)
                {
                    gameData.gameCounterUpdated = true;
                    StartCoroutine(gameCounterUpdateClass.UpdateGameCounter());
                }
                break;
        }
        // Clearing the flag on every other second lets the next round's second 30 start the update
        // again.
        if (remainingTime != 30)
        {
            gameData.gameCounterUpdated = false;
        }
        // Ticks on seconds 9 down to 1 only.
        if (remainingTime < 10 && remainingTime > 0)
        {
            AudioManager.Instance.PlayTicSound();
        }
    }

    /// <summary>
    /// Rebuilds the screen from gameData after the scene loads mid-round. An existing bet is
    /// redrawn and then either waits for Take or, at 5 seconds or less, fetches the result. With no
    /// bet, chips are enabled only above 11 seconds, so betting does not open just before the close
    /// at 10.
    /// </summary>
    void TitliSoratInitialScene()
    {
        titliSoratBonusAnimClass.showLastBonus(gameData.bonus);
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
                msgTxt.text = "TAKE THE WINNING POINTS TO MAKE NEXT BETS";
                maketakeBtnActive();
            }
            else
            {
                msgTxt.text = "BET ACCEPTED";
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

    void maketakeBtnActive()
    {
        // Hides Bet and Rebet and shows Take, so the player must claim a win before betting again.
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

    void enableBettingConditions()
    {
        // Opens positions and chips only for positive credit; with zero or negative credit, only
        // the top-up message is shown.
        if (gameData.playerCredit <= 0)
        {
            msgTxt.text = "PLEASE TOPUP TO PLACE BET!";
        }
        else
        {
            msgTxt.text = "MINIMUM BET IS 2";
            EnableBetPosClicks();
        }
    }

    void showInitialInteractables()
    {
        // Locks all five buttons, the positions and the chips for phases when stakes can't change.
        // The visible button is Rebet only when a previous bet exists and nothing is staked yet;
        // otherwise it is Bet.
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

    void changeButtonInteractables()
    {
        // With chips on the table, Bet, Clear and Double become live. Double is live only if
        // credit covers doubling the total, so credit 30 against a total of 40 disables it.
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

            // With nothing staked, a zero chip, which clears positions, is put back to 2. Rebet
            // then replaces Bet when the saved bet is positive and affordable.
            if (gameData.coinValue == 0)
            {
                gameData.coinValue = 2;
                DefaultCoinSelected(gameData.coinValue);
            }
            Debug.Log("llllllllllllllllll......" + gameData.previousBetAmount);
            if (gameData.previousBetAmount > 0 && (gameData.previousBetAmount <= gameData.playerCredit))
            {
                PrevButton.interactable = true;
                PrevButton.gameObject.SetActive(true);
                PrevBtnAnim.SetActive(true);
                BetButton.gameObject.SetActive(false);

            }
        }
    }

    void setValuesOnBetPos()
    {
        // Assumes betArray has at least as many entries as BetPosButtons, in the same order.
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<titliSoratBetPos>().setValuesTo(gameData.betArray[i]);
        }
    }

    void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0)
        {
            totalBetTxt.text = gameData.totalBet.ToString();
        }
        else
        {
            totalBetTxt.text = "";
        }

        if (gameData.winAmount > 0)
        {
            totalWinTxt.text = gameData.winAmount.ToString();
        }
        else
        {
            totalWinTxt.text = "";
        }

        balanceTxt.text = gameData.playerCredit.ToString();
    }

    void ResetBetPosValues()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<titliSoratBetPos>().resetValues();
        }
    }

    void showHistory()
    {
        // Slots whose number is -1 are skipped and stay hidden. Every other number indexes
        // HistorySprites, and historyWinNo and historyBonus are read up to HistoryBox.Length.
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].setHistory(HistorySprites[gameData.historyWinNo[i]], gameData.historyBonus[i]);
            }
        }
    }

    void DisableBetPosClicks()
    {
        // Turns off clicks on every position and calls setDeActive on every chip.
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

    public void DefaultCoinSelected(int chipVal)
    {
        // Stores the chip value, then lets the selection manager mark its default chip. Called at
        // start and when a zero chip is restored to 2.
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }

    public void PlaceBet(int index, Button betposbutton)
    {
        // Adds one chip of coinValue when the position is interactable, credit covers the chip and
        // the position's cap would not be passed. For example, a chip of 10 on a position holding
        // 4995 with cap 5000 does nothing. A coinValue of 0 instead empties the whole position
        // through clearValuesInBetPos.
        if (betposbutton.interactable)
        {
            titliSoratBetPos betPos = betposbutton.GetComponent<titliSoratBetPos>();

            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue)
                {
                    if ((betPos.BetVal + gameData.coinValue) <= betPos.MaxBetVal)
                    {
                        AudioManager.Instance.FunGreen_PlayChipPlace();
                        gameData.playerCredit -= gameData.coinValue;
                        gameData.totalBet += gameData.coinValue;
                        addValuesInBetPos(betPos);
                    }
                }
            }
            else
            {
                if (betPos.BetVal > 0)
                {
                    AudioManager.Instance.FunGreen_PlayChipRemove();
                    clearValuesInBetPos(betposbutton);
                }
            }
        }
    }

    void addValuesInBetPos(titliSoratBetPos betpos)
    {
        // PlaceBet has already moved the chip from credit to totalBet; this records it on the
        // position and redraws.
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    public void clearValuesInBetPos(Button betposbutton)
    {
        // Returns the position's entire stake to credit and zeroes it. Does nothing on a disabled
        // or empty position.
        if (betposbutton.interactable)
        {
            titliSoratBetPos betPos = betposbutton.GetComponent<titliSoratBetPos>();

            if (betPos.BetVal > 0)
            {
                gameData.playerCredit += betPos.BetVal;
                gameData.totalBet -= betPos.BetVal;
                betPos.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    public void clearAllBetPos_Clicked()
    {
        // Refunds every position in one pass. Empty positions add and subtract nothing, so
        // totalBet returns to 0 when it matched the sum of the stakes.
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.FunGreen_PlayChipRemove();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                titliSoratBetPos betpos = BetPosButtons[i].GetComponent<titliSoratBetPos>();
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
        // Removes at most one chip from an interactable, non-empty position.
        if (betposbutton.interactable)
        {
            titliSoratBetPos betPos = betposbutton.GetComponent<titliSoratBetPos>();
            if (betPos.BetVal > 0)
            {
                AudioManager.Instance.FunGreen_PlayChipRemove();
                reduceValuesInBetPos(betPos);
            }
        }
    }

    void reduceValuesInBetPos(titliSoratBetPos betpos)
    {
        // Removes one chip's worth, or the whole stake when the stake is smaller than a chip, so
        // BetVal never goes below 0. With a chip of 10 on a stake of 6, it refunds 6 and empties
        // the position; with a chip of 2 on 6, it refunds 2 and leaves 4.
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

    public void DoubleButtonClick()
    {
        // Doubles every non-empty position, but only when credit covers the whole current total.
        // Positions above 2500 are skipped, which with the default cap of 5000 keeps a doubled
        // stake within it. For example, stakes of 100 and 3000 become 200 and 3000, debiting 100.
        if (gameData.totalBet > 0)
        {
            if (gameData.playerCredit >= gameData.totalBet)
            {
                AudioManager.Instance.FunGreen_PlayChipPlace();
                for (int i = 0; i < BetPosButtons.Length; i++)
                {
                    titliSoratBetPos betpos = BetPosButtons[i].GetComponent<titliSoratBetPos>();
                    if ((betpos.BetVal <= 2500) && betpos.BetVal != 0)
                    {
                        gameData.playerCredit -= betpos.BetVal;
                        gameData.totalBet += betpos.BetVal;
                        betpos.addValue(betpos.BetVal);
                    }
                }
            }
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    public void BetButtonClick()
    {
        // Sends only when something is staked and not yet accepted. callBetSendingCoroutine
        // repeats the checks and also blocks a second send while one is in flight.
        if (gameData.totalBet > 0)
        {
            if (!gameData.betAccepted)
            {
                AudioManager.Instance.FunGreen_PlayButtonClick();
                callBetSendingCoroutine();
            }
        }
    }

    void callBetSendingCoroutine()
    {
        if (gameData.totalBet > 0)
        {
            if (!gameData.betAccepted && !gameData.betSend)
            {
                // Locks the controls before sending, so stakes can't change while the request is
                // out.
                showInitialInteractables();
                StartCoroutine(sendBetToServer());
            }
        }
    }

    IEnumerator sendBetToServer()
    {
        // Posts the stakes, credit and total in up to three attempts, one second apart. The third
        // failure closes the game through onBetSendingError.
        int retries = 3;
        // Set before the first attempt, so the tick at 10 and the Bet button can't start a second
        // request.
        gameData.betSend = true;
        JSONArray betValues = new JSONArray();
        // Reads exactly ten positions, so BetPosButtons needs at least ten entries.
        for (int i = 0; i < 10; i++)
        {
            betValues.Add(BetPosButtons[i].GetComponent<titliSoratBetPos>().BetVal);
        }
        while (retries > 0)
        {
            // The form and request are rebuilt for each attempt, because a UnityWebRequest can be
            // sent only once.
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "bet");
            form.AddField("game_type", gameData.gameType);
            form.AddField("bet_values", betValues.ToString());
            form.AddField("player_credit", gameData.playerCredit.ToString());
            form.AddField("total_bet_amount", gameData.totalBet.ToString());

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.takeGameBetSendURL, form))
            {
                request.timeout = gameData.requestTimeOut;
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onBetSendingSuccess(request.downloadHandler.text);
                    break;
                }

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
                    onBetSendingError(request.error);
                }
            }
        }
    }

    void onBetSendingSuccess(string json)
    {
        Debug.Log("Bet send response.." + json);
        // A success reply marks the bet accepted and saves it for Rebet. A reply whose message is
        // "expired" returns to the login screen; any other refusal, or a reply that fails to
        // parse, leaves for the lobby.
        try
        {
            msgTxt.text = "";
            JSONNode parsedData = JSON.Parse(json);
            bool success = parsedData["success"].AsBool;
            if (success)
            {
                msgTxt.text = "BET ACCEPTED";
                gameData.betAccepted = true;
                gameData.betSend = true;
                storeRebetDatas();
            }
            else
            {
                if (parsedData["message"] == "expired")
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

    public void sessionExpired()
    {
        // Stops pending invokes and coroutines, including any request loop, before loading the
        // Login scene.
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Login");
    }

    void callWinAccess()
    {
        msgTxt.text = "NO MORE BET";
        TitliSoratWinManagerClass.AccessWinValue();
    }

    public void takeButtonClicked()
    {
        // A claim needs a positive win on a bet that was both sent and accepted. Take is disabled
        // at once, so a second tap can't start another claim.
        if (gameData.winAmount > 0)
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
        // Starts the count-down animation and the claim request together. The animation handle is
        // kept so a successful reply can stop it. With a win of 40 and credit of 100, the labels
        // move from 40 and 100 toward 0 and 140.
        AudioManager.Instance.TitliSorat_PlayTakeSound();
        int currentWinAmount = (int)gameData.winAmount;
        float currentBalance = gameData.playerCredit;

        int winAmount = (int)gameData.winAmount;
        float targetBalance = gameData.playerCredit + winAmount;

        takeRoutine = StartCoroutine(AnimateTake(currentWinAmount, currentBalance, winAmount, targetBalance));

        StartCoroutine(sendTakeCallToServer());
    }

    IEnumerator sendTakeCallToServer()
    {
        // Claims the win in up to three attempts, one second apart, each with a fixed five-second
        // timeout.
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

                // Taken just before each send, so the reply's latency can correct the clock sync.
                requestStartTime = Time.realtimeSinceStartup;
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onTakeAmountSuccess(request.downloadHandler.text);
                    break;
                }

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

    void onTakeAmountSuccess(string json)
    {
        Debug.Log("take call response.." + json);
        // On success, the server's balance, counters, history and last result replace the local
        // values, and every round flag resets so the next round starts clean. Betting reopens only
        // with at least 11 seconds left; at 5 seconds or fewer, the next result is fetched at
        // once.
        try
        {
            msgTxt.text = "CLAIM SUCCESSFUL";

            JSONNode parsedData = JSON.Parse(json);
            bool success = parsedData["success"].AsBool;
            if (success)
            {
                gameData.playerCredit = parsedData["balance"].AsFloat;
                gameData.gameCount = parsedData["play_count"];
                gameData.winAmount = 0;
                gameData.totalBet = 0;
                gameData.betAccepted = false;
                gameData.winReceived = false;
                gameData.betSend = false;
                gameData.wheelRotationWait = false;

                JSONArray numberDatas = parsedData["history_number"].AsArray;
                // History arrays take the length the server sends, while showHistory indexes them
                // up to HistoryBox.Length.
                gameData.historyWinNo = new int[numberDatas.Count];
                for (int i = 0; i < numberDatas.Count; i++)
                {
                    gameData.historyWinNo[i] = numberDatas[i].AsInt;
                }
                JSONArray bonusDatas = parsedData["history_bonus"].AsArray;
                gameData.historyBonus = new int[bonusDatas.Count];
                for (int i = 0; i < bonusDatas.Count; i++)
                {
                    gameData.historyBonus[i] = bonusDatas[i].AsInt;
                }
                gameData.winNumber = parsedData["last_win_number"];
                gameData.bonus = parsedData["last_bonus"];
                titliSoratBonusAnimClass.showLastBonus(gameData.bonus);
                gameData.gameCounter = parsedData["game_counter"].AsInt;

                // Latency is the time taken by the last attempt, measured from requestStartTime.
                float latency = Time.realtimeSinceStartup - requestStartTime;
                TimeManager.Instance.SyncClock(parsedData["currentServerTimeStamp"].AsLong, parsedData["nextDrawTimeStamp"].AsLong, latency);

                // Stopping the animation first keeps a later frame from overwriting the server
                // values that UpdateScoreBoard writes next.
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
                if (parsedData["message"] == "expired")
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
    /// Counts the win down to 0 and the balance up to targetBalance over 0.5 seconds by linear
    /// interpolation. With a win of 40 and a balance of 100, at t = 0.5 it shows 20 and 120.00.
    /// Lerp clamps t, so an overshooting last frame shows the end values. The balance is rounded to
    /// a whole number before formatting, so its decimals always read .00.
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

            int newWin = Mathf.RoundToInt(Mathf.Lerp(startWin, 0, t));
            int newBalance = Mathf.RoundToInt(Mathf.Lerp(startBalance, targetBalance, t));

            totalWinTxt.text = newWin.ToString();
            balanceTxt.text = newBalance.ToString("0.00");

            yield return null;
        }
    }

    void storeRebetDatas()
    {
        // Saves the ten accepted stakes and their total for Rebet. Called only once the server
        // accepts the bet.
        for (int i = 0; i < 10; i++)
        {
            gameData.betArray[i] = BetPosButtons[i].GetComponent<titliSoratBetPos>().BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    public void PrevButtonClick()
    {
        // Re-places the saved stakes when the table is empty and credit covers them. A saved total
        // of 50 with credit 120 leaves credit 70 and total 50.
        if ((gameData.previousBetAmount > 0) && (gameData.totalBet <= 0))
        {
            if ((gameData.previousBetAmount <= gameData.playerCredit))
            {
                AudioManager.Instance.FunGreen_PlayButtonClick();
                for (int i = 0; i < BetPosButtons.Length; i++)
                {
                    BetPosButtons[i].GetComponent<titliSoratBetPos>().setValuesTo(gameData.betArray[i]);
                }

                gameData.playerCredit -= gameData.previousBetAmount;
                gameData.totalBet = gameData.previousBetAmount;
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    public void exitButton_clicked()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        closeThisGame();
    }

    public void closeThisGame()
    {
        // Stops invokes and coroutines, which ends pending requests and the take animation, then
        // loads the Lobby scene.
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.FunGreen_PlayButtonClick();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }

    public void rotateWheel()
    {
        msgTxt.text = "FOR AMUSEMENT ONLY";
        winAnimationController.PlayWinAnimation(gameData.winNumber);
    }

    void HighLightWinningPos()
    {
        // winNumber is used directly as an index into BetPosButtons.
        BetPosButtons[gameData.winNumber].GetComponent<titliSoratBetPos>().Highlight(true);
    }
    public void WheelRotationCompleted()
    {
        // Shows the finished round. On a win, the winning position glows and Take replaces Bet,
        // and a bonus of 2 or 4 also plays the coin fall. On a loss, the stake is dropped and the
        // round flags reset, while the saved stakes stay for Rebet; betting reopens only with at
        // least 11 seconds left.
        titliSoratBonusAnimClass.showLastBonus(gameData.bonus);
        showHistory();
        gameData.winReceived = false;
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.FunGreen_PlayWonSound();
            UpdateScoreBoard();
            HighLightWinningPos();
            msgTxt.text = "CONGRATULATIONS!!! YOU WIN.";
            maketakeBtnActive();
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
