/*
 * Runs the betting rounds of a wheel game. The player moves credit onto ten bet positions by
 * placing coins directly, by odd or even index, by doubling, or by repeating the last accepted
 * bet. A spin posts the per-position amounts to the server while the wheel starts turning. The
 * reply replaces the balance, win number, bonus, win amount and history, and hands the win number
 * to the wheel spinner. After WheelRotationCompleted, timed Invoke steps show the result and end
 * in AfterResult, which either chains the next auto spin or clears the table. The placing,
 * removing and doubling methods subtract an amount from gameData.playerCredit and add the same
 * amount to gameData.totalBet, or the reverse.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class S2WPro : MonoBehaviour
{
    public TMP_Text balanceTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text autoSpinCountTxt;
    
    /// <summary>
    /// Ten positions are expected. The bet upload and the rebet snapshot read indices 0 to 9, and
    /// gameData.winNumber is used directly as an index here for the highlight.
    /// </summary>
    public Button[] BetPosButtons;
    
    /// <summary>
    /// These coins are enabled and disabled together with the bet positions. The chosen coin sets
    /// gameData.coinValue through S2WProCoin.SetSelected.
    /// </summary>
    public S2WProCoin[] Coins;
        
    public BonusPopupAnimator bonusPopup;
    public S2WProWheelSpinner wheelSpinner;
    public S2WProCoinSelectionManager coinSelectionManagerClass;
    
    /// <summary>
    /// HistoryBox[i] shows gameData.historyWinNo[i]. HistorySprites is indexed by the win number
    /// itself, so it needs an entry for every number the server can return.
    /// </summary>
    public GameObject[] HistoryBox;
    public Sprite[] HistorySprites;
    
    public Button OddButton;
    public Button EvenButton;
    public Button DoubleButton;
    public Button RepeatButton;
    public Button ClearButton;
    public Button SpinButton;
    public Button StopButton;
    public Button PlusButton;
    public Button MinusButton;
    
    /// <summary>
    /// Number of spins for the next Spin press. PLUS and MINUS move it through 1, 2, 5, 10, 20, 50
    /// and 100, and startNewSpin counts it down.
    /// </summary>
    private int AutoSpinCount = 1;
    /// <summary>
    /// True only while a multi-spin run is in progress. AfterResult chains another spin only when
    /// this is set.
    /// </summary>
    private bool AutoSpinActive = false;
    
    public GameObject wheelBlackHighlight;
    public GameObject wheelRingLight;
    public GameObject wheelCenterRingLight;
    
    public GameObject CoinFlow;
    public S2WProWinPopup WinPopupClass;
    public S2WPopupMessage Popupmsg;

    private void Awake()
    {
        balanceTxt.text = gameData.playerCredit.ToString();
        // Starts at 1, but DefaultCoinSelected in S2WProInitialScene ends by selecting the first
        // coin, whose own value then replaces this one.
        gameData.coinValue = 1;
        
        // callBetSendingCoroutine refuses to send while betSend or betAccepted is true, so these
        // flags must start cleared or spinning would be blocked.
        gameData.betSend = false;
        gameData.betAccepted = false;
        gameData.winReceived = false;
        
        // One slot per bet position. storeRebetDatas fills it after each accepted bet and
        // PrevButtonClick reads it. It is recreated empty on every load of this scene.
        gameData.betArray = new int[10];
        
        AutoSpinActive = false;
    }
    
    private void Start()
    {
        S2WProInitialScene();
    }

    private void OnDestroy()
    {
        // Stops pending Invoke steps and the bet request so that no delayed callback runs against
        // this object after the scene is unloaded.
        CancelInvoke();
        StopAllCoroutines();
    }

    private void S2WProInitialScene()
    {
        wheelSpinner.setWheelPosition(0);
        wheelBlackHighlight.SetActive(false);
        wheelRingLight.SetActive(false);
        wheelCenterRingLight.SetActive(false);
        
        showHistory();
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        
        UpdateAutoSpinCount();
        // Order matters: everything is locked first, and enableBettingConditions then re-enables
        // betting only if there is credit. Reversing the two calls would leave every control
        // disabled.
        showInitialInteractables();
        enableBettingConditions();
        
    }
    
    private void UpdateAutoSpinCount()
    {
        autoSpinCountTxt.text = AutoSpinCount.ToString();
    }
    
    /// <summary>
    /// enable only when the balance is above zero, else popup is shown for topup
    /// </summary>
    private void enableBettingConditions()
    {
        // A balance of exactly zero counts as empty. The positions and coins stay locked from
        // showInitialInteractables, and only the topup message appears.
        if (gameData.playerCredit <= 0)
        {
            Popupmsg.showMessage("topup");
        }
        else
        {
            EnableBetPosClicks();
        }
    }

    private void showInitialInteractables()
    {
        // Used at scene start and at the moment a spin is sent, so bets cannot change while the
        // request and the wheel are running.
        OddButton.interactable = false;
        EvenButton.interactable = false;
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        ClearButton.interactable = false;
        PlusButton.interactable = false;
        MinusButton.interactable = false;
        SpinButton.interactable = false;
        StopButton.interactable = false;
        
        SpinButton.gameObject.SetActive(true);
        StopButton.gameObject.SetActive(false);
        
        DisableBetPosClicks();
    }
    
    /// <summary>
    /// change the interactables of buttons based on some values in pregame phase
    /// </summary>
    private void changeButtonInteractables()
    {
        // With chips on the table the player can double, clear, spin or add more. Repeat stays off
        // because PrevButtonClick restores only onto an empty table.
        if (gameData.totalBet > 0)
        {
            OddButton.interactable = true;
            EvenButton.interactable = true;
            DoubleButton.interactable = true;
            RepeatButton.interactable = false;
            
            ClearButton.interactable = true;
            PlusButton.interactable = true;
            MinusButton.interactable = true;
            SpinButton.interactable = true;
            StopButton.interactable = false;
            
            SpinButton.gameObject.SetActive(true);
            StopButton.gameObject.SetActive(false);
        }
        else
        {
            OddButton.interactable = true;
            EvenButton.interactable = true;
            DoubleButton.interactable = false;
            RepeatButton.interactable = false;
            
            ClearButton.interactable = false;
            PlusButton.interactable = true;
            MinusButton.interactable = true;
            SpinButton.interactable = false;
            StopButton.interactable = false;
            
            SpinButton.gameObject.SetActive(true);
            StopButton.gameObject.SetActive(false);
            
            // Repeat is offered only when the last accepted bet is affordable. For example,
            // previousBetAmount 50 with credit 40 keeps it disabled.
            if (gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit)
            {
                RepeatButton.interactable = true;
            }
        }
    }

    private void makeStopButtonActive()
    {
        // Swaps the visible Spin button for Stop during a multi-spin run.
        SpinButton.interactable = false;
        StopButton.interactable = true;
        SpinButton.gameObject.SetActive(false);
        StopButton.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// update the score, if an amount is zero, show 0.00
    /// </summary>
    private void UpdateScoreBoard()
    {
        // Zero or negative totals show as 0.00, and positive ones use two decimals, so 12.5
        // becomes 12.50. The balance uses the same format without the zero check.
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

    private void ResetBetPosValues()
    {
        // Clears each position's amount, label and highlight without touching credit or totalBet,
        // so callers must settle those themselves, as AfterResult does by zeroing totalBet.
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<S2WProBetPos>().resetValues();
        }
    }

    private void showHistory()
    {
        // Loops over the display boxes, so historyWinNo and historyBonus need at least
        // HistoryBox.Length entries. A value of -1 leaves that box as it was.
        for (int i = 0; i < HistoryBox.Length; i++)
        {
            if (gameData.historyWinNo[i] != -1)
            {
                HistoryBox[i].GetComponent<S2WProHistoryItem>().setHistory(HistorySprites[gameData.historyWinNo[i]],gameData.historyWinNo[i],gameData.historyBonus[i]);
            }
        }
    }
    
    private void DisableBetPosClicks()
    {
        // A disabled Button also blocks PlaceBet, RemoveBet and clearValuesInBetPos, because each
        // of them checks betposbutton.interactable first.
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;
        }

        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }
    }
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
        
        // Recomputes the action buttons from the current totalBet, so re-enabling betting also
        // restores Spin, Clear and Repeat as they apply.
        changeButtonInteractables();
    }
    
    #region Coin Functions

    public void DefaultCoinSelected(int chipVal)
    {
        // setDefaultCoin selects coins[0], and S2WProCoin.SetSelected then writes that coin's
        // value into gameData.coinValue, replacing chipVal.
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }
    
    #endregion
    
    #region Bet Pos

    /// <summary>
    /// Adds one coin to each odd index: 1, 3, 5, 7 and 9 with ten positions. A position that would
    /// pass its MaxBetVal is skipped silently. Running out of credit shows the topup message and
    /// stops the loop, and positions filled earlier keep their chips. Example: coinValue 10 and
    /// credit 25 put 10 on indices 1 and 3, then stop at index 5 with credit 5.
    /// </summary>
    public void ODDButton_Clicked()
    {
        AudioManager.Instance.S2WPro_PlayChipPlacingSound();
        
        for (int i = 1; i < BetPosButtons.Length; i+=2)
        {
            S2WProBetPos temppos = BetPosButtons[i].GetComponent<S2WProBetPos>();
            if (gameData.playerCredit >= gameData.coinValue && (temppos.BetVal + gameData.coinValue) <= temppos.MaxBetVal)
            {
                gameData.playerCredit -= gameData.coinValue;
                gameData.totalBet += gameData.coinValue;
                temppos.addValue(gameData.coinValue);
            }
            else
            {
                if (gameData.playerCredit < gameData.coinValue)
                {
                    Popupmsg.showMessage("topup");
                    break;
                }
            }

        }
        
        UpdateScoreBoard();
        changeButtonInteractables();
    }   
    
    /// <summary>
    /// Same rules as ODDButton_Clicked for the even indices 0, 2, 4, 6 and 8. The placing sound
    /// plays even when nothing can be placed.
    /// </summary>
    public void EVENButton_Clicked()
    {
        AudioManager.Instance.S2WPro_PlayChipPlacingSound();
        
        for (int i = 0; i < BetPosButtons.Length; i+=2)
        {
            S2WProBetPos temppos = BetPosButtons[i].GetComponent<S2WProBetPos>();
            if (gameData.playerCredit >= gameData.coinValue && (temppos.BetVal + gameData.coinValue) <= temppos.MaxBetVal)
            {
                gameData.playerCredit -= gameData.coinValue;
                gameData.totalBet += gameData.coinValue;
                temppos.addValue(gameData.coinValue);
            }
            else
            {
                if (gameData.playerCredit < gameData.coinValue)
                {
                    Popupmsg.showMessage("topup");
                    break;
                }
            }

        }
        
        UpdateScoreBoard();
        changeButtonInteractables();
    }
    
    /// <summary>
    /// Called from S2WProBetPos for a left click or for each repeat of a left hold. It adds one
    /// coin when credit covers it and the position stays within MaxBetVal. With the default limit
    /// of 5000, BetVal 4990 and coin 20 is refused without a message because 5010 is over the
    /// limit. Only a credit shortfall shows the topup message.
    /// </summary>
    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            S2WProBetPos tempBetPos = betposbutton.GetComponent<S2WProBetPos>();
            if (gameData.coinValue > 0)
            {
                if ((gameData.playerCredit >= gameData.coinValue) &&((tempBetPos.BetVal + gameData.coinValue) <= tempBetPos.MaxBetVal))
                {
                    AudioManager.Instance.S2WPro_PlayChipPlacingSound();
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(tempBetPos);
                }
                else
                {
                    if (gameData.playerCredit < gameData.coinValue)
                    {
                        Popupmsg.showMessage("topup");
                    }
                }
            }
            else
            {
                // A coin value of zero or less turns the click into removing this position's whole
                // amount.
                if (tempBetPos.BetVal > 0)
                {
                    AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                    clearValuesInBetPos(betposbutton);
                }
            }
        }
    }
    
    private void addValuesInBetPos(S2WProBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    public void clearValuesInBetPos(Button betposbutton)
    {
        // Refunds one position's entire amount to credit and empties it. It does nothing on a
        // disabled button or an empty position.
        if (betposbutton.interactable)
        {
            S2WProBetPos tempBetPos = betposbutton.GetComponent<S2WProBetPos>();
            if (tempBetPos.BetVal>0)
            {
                gameData.playerCredit += tempBetPos.BetVal;
                gameData.totalBet -= tempBetPos.BetVal;
                tempBetPos.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }
    
    public void clearAllBetPos_Clicked()
    {
        // Each position's amount goes back to credit, and totalBet drops by the same sum.
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.S2WPro_PlayChipRemovalSound();
            
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                S2WProBetPos temppos = BetPosButtons[i].GetComponent<S2WProBetPos>();
                gameData.playerCredit += temppos.BetVal;
                gameData.totalBet -= temppos.BetVal;
                temppos.resetValues();
            }

            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    public void RemoveBet(int index, Button betposbutton)
    {
        // Right-button counterpart of PlaceBet. Removing needs only a non-empty position, not
        // credit.
        if (betposbutton.interactable)
        {
            S2WProBetPos tempBetPos = betposbutton.GetComponent<S2WProBetPos>();
            if (tempBetPos.BetVal>0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                reduceValuesInBetPos(tempBetPos);
            }
        }
    }

    private void reduceValuesInBetPos(S2WProBetPos betpos)
    {
        // Takes back one coin, or the whole remainder when it is smaller than a coin, so BetVal
        // never goes below zero. With coin 10, BetVal 25 becomes 15, while BetVal 7 refunds 7 and
        // becomes 0.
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
        // Credit must cover the whole current bet. Then each non-empty position of 2500 or less is
        // doubled, which keeps it within the default MaxBetVal of 5000. Larger positions are
        // skipped, so the real cost can be less than totalBet. Example: 300 and 3000 with credit
        // 3300 become 600 and 3000, costing 300.
        if ((gameData.totalBet > 0) && (gameData.playerCredit >= gameData.totalBet))
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                S2WProBetPos tempBetPos = BetPosButtons[i].GetComponent<S2WProBetPos>();
                if (tempBetPos.BetVal <= 2500 && tempBetPos.BetVal != 0)
                {
                    gameData.playerCredit -= tempBetPos.BetVal;
                    gameData.totalBet += tempBetPos.BetVal;
                    tempBetPos.addValue(tempBetPos.BetVal);
                }
            }
        }
        else if (gameData.playerCredit < gameData.totalBet)
        {
            // Reached only when credit is below the bet. With an empty table and non-negative
            // credit, neither branch runs and only the refresh happens.
            Popupmsg.showMessage("topup");
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }
    
    public void PLUSButtonClicked()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        // Steps up through 1, 2, 5, 10, 20, 50 and 100, then wraps from 100 back to 1. A value
        // between two steps jumps to the next step up, so 3 becomes 5.
        if (AutoSpinCount == 1)
            AutoSpinCount = 2;
        else if (AutoSpinCount >=2 && AutoSpinCount<5) //2
            AutoSpinCount = 5;
        else if (AutoSpinCount >=5 && AutoSpinCount<10) //5
            AutoSpinCount = 10;
        else if (AutoSpinCount >=10 && AutoSpinCount<20) //10
            AutoSpinCount = 20;
        else if (AutoSpinCount >=20 && AutoSpinCount<50) //20
            AutoSpinCount = 50;
        else if (AutoSpinCount >=50 && AutoSpinCount<100) //50
            AutoSpinCount = 100;
        else if (AutoSpinCount == 100) //100
            AutoSpinCount = 1;
        
        UpdateAutoSpinCount();
    }

    public void MINUSButtonClicked()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        // Reverse of PLUSButtonClicked. 1 wraps to 100, and other values fall to the next lower
        // step, so 7 becomes 5.
        if (AutoSpinCount == 1)
            AutoSpinCount = 100;
        else if (AutoSpinCount == 2) //2
            AutoSpinCount = 1;
        else if (AutoSpinCount >2 && AutoSpinCount<=5) //5
            AutoSpinCount = 2;
        else if (AutoSpinCount >5 && AutoSpinCount<=10) //10
            AutoSpinCount = 5;
        else if (AutoSpinCount >10 && AutoSpinCount<=20) //20
            AutoSpinCount = 10;
        else if (AutoSpinCount >20 && AutoSpinCount<=50) //50
            AutoSpinCount = 20;
        else if (AutoSpinCount >50 && AutoSpinCount<=100) //100
            AutoSpinCount = 50;
        
        UpdateAutoSpinCount();
    }
    
    public void StopButtonClick()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        // Ends a multi-spin run without aborting the spin in progress. With the count at 1 and
        // AutoSpinActive false, AfterResult takes the reset branch. Stop stays visible but
        // disabled until betting is re-enabled.
        AutoSpinCount = 1;
        AutoSpinActive = false;
        SpinButton.interactable = false;
        StopButton.interactable = false;
        SpinButton.gameObject.SetActive(false);
        StopButton.gameObject.SetActive(true);
        UpdateAutoSpinCount();
    }

    public void SpinButtonClick()
    {
        // Ignored while a bet is already accepted. startNewSpin also goes through here for each
        // chained spin.
        if (gameData.totalBet>0 && !gameData.betAccepted)
        {
            AudioManager.Instance.S2WPro_PlayButtonClickSound();
            callBetSendingCoroutine();
        }
    }
    
    #endregion
    
    #region BackendCall

    private void callBetSendingCoroutine()
    {
        if ((gameData.totalBet > 0) && gameData.betAccepted == false && gameData.betSend == false)
        {
            // Locks the controls, then starts the request and the wheel together, so the wheel
            // turns while the server is still answering. The win number reaches the spinner later
            // through ReceiveServerResult. A count above 1 marks an auto run and shows Stop.
            showInitialInteractables();
            StartCoroutine(sendBetToServer());
            rotateWheel();
            if (AutoSpinCount > 1)
            {
                AutoSpinActive = true;
                makeStopButtonActive();
            }
        }
    }
    
    private IEnumerator sendBetToServer()
    {
        // Up to three attempts, with one second between them. Only a successful transport result
        // counts, and the third failure closes the game through onBetSendingError.
        int retries = 3;
        // Set at once so that callBetSendingCoroutine refuses another send while this request and
        // its retries are running.
        gameData.betSend = true;
        gameData.winReceived = false;

        // The amounts are captured once before the loop, so every retry sends the same ten values.
        // Credit and total are read again on each attempt.
        JSONArray betValues = new JSONArray();
        for (int i = 0; i < 10; i++)
        {
            S2WProBetPos temppos = BetPosButtons[i].GetComponent<S2WProBetPos>();
            betValues.Add(temppos.BetVal);
        }
        
        while (retries > 0)
        {
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("game_code", gameData.gameCode);
            wwwForm.AddField("action", "bet");
            wwwForm.AddField("game_type", gameData.gameType);
            wwwForm.AddField("bet_values", betValues.ToString());
            // The credit sent is what remains after the chips were taken locally.
            wwwForm.AddField("player_credit",gameData.playerCredit.ToString());
            wwwForm.AddField("total_bet_amount", gameData.totalBet.ToString());
            
            using var request = UnityWebRequest.Post(gameData.smartGameBetSendURL, wwwForm);
            request.timeout = gameData.requestTimeOut;
            // The header name comes from gameData.roomAuth and carries the game key as a bearer
            // token.
            request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
            yield return request.SendWebRequest();
            
            if (request.result == UnityWebRequest.Result.Success)
            {
                onBetSendingSuccess(request.downloadHandler.text);
                yield break;
            }

            retries--;
            Debug.LogWarning($"Request failed. Retries left: {retries}");
            Debug.LogWarning("Error: " + request.error);
            Debug.LogWarning("Response: " + request.downloadHandler.text);
            
            if (retries > 0)
                yield return new WaitForSeconds(1f);
            else
                onBetSendingError(request.error);
        }
    }
    
    private void onBetSendingSuccess(string json)
    {
        Debug.Log("Bet send response.."+json);
        // success true stores the server's result, passes the win number to the wheel and
        // snapshots the bet for Repeat. success false with message expired goes to the Login
        // scene. Any other refusal, or an exception while parsing, goes to the Lobby.
        try
        {
            JSONNode node = JSON.Parse(json);
            if (node["success"].AsBool)
            {
                gameData.betAccepted = true;
                gameData.betSend = true;
                gameData.winReceived = true;
                
                // The server balance replaces the locally computed credit, so the subtraction done
                // while betting only lasts until this reply.
                gameData.playerCredit = node["balance"].AsFloat;
                gameData.gameCount = node["play_count"];
                
                gameData.winNumber = node["win_number"].AsInt;
                gameData.bonus = node["bonus"].AsInt;
                gameData.winAmount = node["total_coupon_amount"].AsFloat;
                
                JSONArray historyNum = node["history_number"].AsArray;
                // The history arrays are rebuilt with the server's lengths, and showHistory later
                // reads them by HistoryBox index.
                gameData.historyWinNo = new int[historyNum.Count];
                for (int i = 0; i < historyNum.Count; i++)
                {
                    gameData.historyWinNo[i] = historyNum[i].AsInt;
                }
                JSONArray historyBonus = node["history_bonus"].AsArray;
                gameData.historyBonus = new int[historyBonus.Count];
                for (int i = 0; i < historyBonus.Count; i++)
                {
                    gameData.historyBonus[i] = historyBonus[i].AsInt;
                }
                wheelSpinner.ReceiveServerResult(gameData.winNumber);
                storeRebetDatas();
            }
            else
            {
                if (node["message"] == "expired")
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
            closeThisGame();
        }
    }

    private void onBetSendingError(string error)
    {
        Debug.Log("Bet sending error....."+error);
        closeThisGame();
    }
 
    private void storeRebetDatas()
    {
        // Copies the first ten positions and the total so PrevButtonClick can restore the same
        // layout in a later round.
        for (int i = 0; i < 10; i++)
        {
            S2WProBetPos temppos = BetPosButtons[i].GetComponent<S2WProBetPos>();
            gameData.betArray[i] = temppos.BetVal;
        }

        gameData.previousBetAmount = gameData.totalBet;
    }

    #endregion

    #region Rebet
    
    public void PrevButtonClick()
    {
        // Restores the last accepted layout only onto an empty table whose credit covers it, then
        // charges the stored total at once. Example: previousBetAmount 60 with credit 100 leaves
        // credit 40 and totalBet 60.
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                S2WProBetPos temppos = BetPosButtons[i].GetComponent<S2WProBetPos>();
                temppos.setValuesTo(gameData.betArray[i]);
            }
            
            gameData.playerCredit -= gameData.previousBetAmount;
            gameData.totalBet = gameData.previousBetAmount;
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    #endregion
  
    #region PostGameSession
    public void rotateWheel()
    {
        wheelSpinner.StartSpin();
    }
    
    private void HighLightWinningPos()
    {
        // gameData.winNumber must be a valid index into BetPosButtons.
        S2WProBetPos temppos = BetPosButtons[gameData.winNumber].GetComponent<S2WProBetPos>();
        temppos.showHighLight(true);
    }
    
    private void HideHighLightWinningPos()
    {
        S2WProBetPos temppos = BetPosButtons[gameData.winNumber].GetComponent<S2WProBetPos>();
        temppos.showHighLight(false);
    }

    public void WheelRotationCompleted()
    {
        HighLightWinningPos();
        wheelBlackHighlight.SetActive(true);
        wheelRingLight.SetActive(true);
        wheelCenterRingLight.SetActive(true);
        
        // Clearing the flags here lets SpinButtonClick accept the next spin, which startNewSpin
        // relies on.
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;
        
        // The bonus popup appears only for a bonus above 10. Both branches below wait 2 seconds
        // before showing the result.
        if (gameData.bonus > 10)
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }
        if (gameData.winAmount > 0)
        {
            Invoke(nameof(delayedCallWithWin), 2f);
        }
        else
        {
            Invoke(nameof(delayedCallWithoutWin), 2f);
        }
    }

    private void delayedCallWithWin()
    {
        CancelInvoke(nameof(delayedCallWithWin));
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.S2WPro_PlayWinSound();
            WinPopupClass.ShowPopup(gameData.winAmount);
            // The coin flow effect runs for a bonus above 1, except 50.
            if (gameData.bonus > 1 && gameData.bonus != 50)
            {
                CoinFlow.SetActive(true);
            }
            UpdateScoreBoard();
            showHistory();
            
            // Together with the earlier 2-second delay, a win stays on screen for 6 seconds after
            // the wheel stops. The no-win path takes 5.5.
            Invoke(nameof(AfterResult), 4f);
        }
    }
    
    private void delayedCallWithoutWin()
    {
        CancelInvoke(nameof(delayedCallWithoutWin));
        UpdateScoreBoard();
        showHistory();
        
        Invoke(nameof(AfterResult), 3.5f);
    }

    private void AfterResult()
    {
        CancelInvoke(nameof(AfterResult));
        wheelSpinner.RePositionBonusAndWinPos();
        WinPopupClass.HidePopup();
        bonusPopup.HideBonus();
        HideHighLightWinningPos();
        wheelBlackHighlight.SetActive(false);
        wheelRingLight.SetActive(false);
        wheelCenterRingLight.SetActive(false);
        
        // Chains the next auto spin only while the run is active, more than one spin remains and
        // credit covers the same total bet. The positions keep their chips between chained spins,
        // so the same layout is sent again.
        if (AutoSpinActive == true && AutoSpinCount > 1 && gameData.totalBet <= gameData.playerCredit)
        {
            startNewSpin();
        }
        else
        {
            AutoSpinActive = false;
            gameData.winAmount = 0;
            gameData.totalBet = 0;
            // 1 is below every bonus threshold used here, which are above 1 and above 10.
            gameData.bonus = 1;
            UpdateScoreBoard();
            ResetBetPosValues();
            enableBettingConditions();
        }
    }

    private void startNewSpin()
    {
        // Charges the same total again, since the chips stayed on the positions, and sends a new
        // spin. Example: a count of 5 gives the manual spin plus four chained ones as the count
        // falls to 4, 3, 2 and 1. At 1 the run ends and Spin and Stop stay locked until betting is
        // re-enabled.
        if (AutoSpinActive == true && AutoSpinCount > 1 && gameData.totalBet <= gameData.playerCredit)
        {
            AutoSpinCount = AutoSpinCount - 1;
            gameData.playerCredit -= gameData.totalBet;
            gameData.winAmount = 0;
            gameData.bonus = 1;
            UpdateScoreBoard();
            SpinButtonClick();

            if (AutoSpinCount == 1)
            {
                AutoSpinCount = 1;
                AutoSpinActive = false;

                SpinButton.interactable = false;
                StopButton.interactable = false;
                SpinButton.gameObject.SetActive(false);
                StopButton.gameObject.SetActive(true);
            }
            UpdateAutoSpinCount();
        }
    }

    #endregion
    
    #region SceneTransition

    public void sessionExpired()
    {
        // Stops timers, coroutines and sound before leaving for the Login scene. It is reached
        // when the server reports the session as expired.
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Login");
    }
    public void exitButton_clicked()
    {
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }
    
    public void closeThisGame()
    {
        // Same cleanup and destination as exitButton_clicked, without the click sound. It runs
        // after server refusals, parse failures and exhausted retries.
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Lobby");
    }
    #endregion
}
