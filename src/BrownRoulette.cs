/*
 * Runs one roulette round at a time. The player stakes chips on bet positions, the stake and
 * credit are tracked in gameData, the bets are posted to the server, the wheel spins to the
 * returned number, and the result, win and bonus are shown before the table resets.
 * SpinButtonClick locks input, starts sendBetToServer, hides the bonus popup and spins the wheel
 * without a number. On success, the server's number is passed to wheelSpinner.
 * WheelRotationCompleted then starts a timed Invoke chain (PlayWinPosColourSound, then
 * delayedCallAfterWin, then delayedCallAfterResult) that clears the round and re-enables betting.
 * The betSend and betAccepted flags block a second submission while a round is running. Server
 * failures load the Lobby scene, and an expired session loads the Login scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using SimpleJSON;
using DG.Tweening;


public class BrownRoulette : MonoBehaviour
{
    public TMP_Text balanceTxt;
    public TMP_Text playerTxt;
    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    public TMP_Text msgTxt;
    public TMP_Text finalWinNoTxt;
    public TMP_Text handIdTxt;
    public BonusPopupAnimator bonusPopup;


    public GameObject Rules;

    public Button[] BetPosButtons;
    public Button[] TablePositions;
    public Button[] NeighbourPositions;

    public RouletteCoin[] Coins;

    public SpinRoulette wheelSpinner;

    public RouletteCoinSelectionManager coinSelectionManagerClass;
    public RouletteHistoryManager Historymanager;

    public popupMessage Popupmsg;

    public Button RemoveButton;
    public Button DoubleButton;
    public Button RepeatButton;
    public Button ClearButton;
    public Button SpinButton;
    public Button RulesButton;
    public Button CloseButton;

    public GameObject coinFlyAnim;

    /// <summary>
    /// Together with the zero case, these two sets choose the colour of the result text and of the
    /// colour announcement.
    /// </summary>
    int[] blackNo = new int[] { 2, 4, 6, 8, 10, 11, 13, 15, 17, 20, 22, 24, 26, 28, 29, 31, 33, 35 };

    int[] redNo = new int[] { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

    void Awake()
    {
        playerTxt.text = gameData.playerName; 
        balanceTxt.text = "" + gameData.playerCredit;
        coinFlyAnim.SetActive(false);
        msgTxt.text = "";
        finalWinNoTxt.text = "";
        gameData.coinValue = 2;
        gameData.betSend = false;
         gameData.betAccepted = false;
         gameData.winReceived = false;
         // Holds each bet position's stake from the last accepted round, for use by the repeat
         // button. It is indexed like BetPosButtons, so it must have at least as many slots as
         // that array.
         gameData.betArray = new int[156];

    }

    private void Start()
     {
      SpinRouletteInitialScene();
     }


     void OnDestroy()
     {
         CancelInvoke();
         StopAllCoroutines();
     }
     
      /// <summary>
      /// Resets the scene to an empty table. showInitialInteractables disables everything first,
      /// then enableBettingConditions re-enables betting only if the player has credit.
      /// </summary>
      void SpinRouletteInitialScene()
     {
         Rules.SetActive(false);
         wheelSpinner.SetWheelPosition(0);
         showHistory();
         DefaultCoinSelected(gameData.coinValue);
         ResetBetPosValues();
         UpdateScoreBoard();
         showInitialInteractables();
        enableBettingConditions();
     }
    
    public void ShowMessage(string msg)
    {
        // Cancels the pending hide so that a new message stays visible for the full 1.5 seconds.
        CancelInvoke("HideMessage");
        msgTxt.text=msg;
        msgTxt.gameObject.SetActive(true);
        Invoke("HideMessage",1.5f);
    }
    
    void HideMessage()
    {
        msgTxt.text="";
        msgTxt.gameObject.SetActive(false);
    }

     void enableBettingConditions()
     {

          // With zero or negative credit, the bet positions and chips stay disabled from the
          // earlier lock, and only the message is shown.
          if (gameData.playerCredit <= 0)
         {
             ShowMessage("TOP UP YOUR ACCOUNT");            
         }
         else
        {
         EnableBetPosClicks();
        }

       RulesButton.enabled = true;
       CloseButton.interactable = true;
     }

    

     void showInitialInteractables()
     {
       
       
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        ClearButton.interactable = false;
        RemoveButton.interactable = false;
        SpinButton.interactable = false;
        DisableBetPosClicks();

     }

     /// <summary>
     /// Repeat is always off while chips are on the table. With an empty table, it turns on only
     /// when the previous round's total is still affordable. The coin at index 8 is enabled only
     /// while a bet is placed, so Coins needs at least nine entries.
     /// </summary>
     void changeButtonInteractables()
     {
        if(gameData.totalBet > 0)
        {
            DoubleButton.interactable = true;
            RepeatButton.interactable = false;
            ClearButton.interactable = true;
            RemoveButton.interactable = true;
            SpinButton.interactable = true;
            Coins[8].setActive();
        }
        else
        {
            DoubleButton.interactable = false;
            RepeatButton.interactable = false;
            ClearButton.interactable = false;
            RemoveButton.interactable = false;
            SpinButton.interactable = false;
            Coins[8].setDeActive();

            // A coin value of 0 makes PlaceBet clear a position instead of adding to it. Once the
            // table is empty it falls back to the chip worth 2.
            if(gameData.coinValue == 0)
            {
                gameData.coinValue = 2;
                DefaultCoinSelected(gameData.coinValue);
            }

            if(gameData.previousBetAmount > 0 && gameData.previousBetAmount <= gameData.playerCredit)
            {
                RepeatButton.interactable = true;
            }

        }
     }


     void UpdateScoreBoard()
     {
        if(gameData.totalBet > 0)
        {
            totalBetTxt.text = ""+gameData.totalBet;
        }
        else
        {
            totalBetTxt.text = "";
        }

        if(gameData.winAmount > 0)
        {
            // For example, a win of 12.5 reads "You Won 12.50".
            totalWinTxt.text = "You Won " +gameData.winAmount.ToString("0.00");
        }
        else
        {
            totalWinTxt.text = "";
        }

        balanceTxt.text = "" + gameData.playerCredit.ToString("0.00");
     }

     void ResetBetPosValues()
     {
         for(int i = 0;i < BetPosButtons.Length;i++)
         {
             BetPosButtons[i].GetComponent<RouletteBetPos>().resetValues();
         }
     }

     void showHistory()
     {
         Historymanager.SetHistory(gameData.historyWinNo);
     }


     void DisableBetPosClicks()
     {
        for(int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;
            BetPosButtons[i].GetComponent<RouletteBetPos>().Highlight(false);
        }

        for(int i = 0; i < NeighbourPositions.Length; i++)
        {
            NeighbourPositions[i].interactable = false;
            NeighbourPositions[i].GetComponent<NeighbourBetPos>().Highlight(false);
        }

        for(int i =0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }

        RulesButton.enabled = false;
        CloseButton.interactable = false;

        hideRules();
     }

     void EnableBetPosClicks()
     {
        AudioManager.Instance.Play_RoulettePlaceYourBetSound();

        // The hand label is the fixed prefix followed by gameData.gameCount, which each successful
        // bet response refreshes.
        handIdTxt.text="R25"+gameData.gameCount;

        for(int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = true;
        }

        for(int i = 0; i < NeighbourPositions.Length; i++)
        {
            NeighbourPositions[i].interactable = true;
        }

        for(int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setActive();
        }


        changeButtonInteractables();
     }


     public void DefaultCoinSelected(int chipVal)
     {
         gameData.coinValue = chipVal;
         coinSelectionManagerClass.setDefaultCoin();
     }


     public void PlaceBet(int index, Button betposbutton)
     {
        if(betposbutton.interactable){
         RouletteBetPos BetPosScript = betposbutton.GetComponent<RouletteBetPos>();

         if(gameData.coinValue > 0)
         {
             // A chip is added only if credit covers it, the position stays within its maximum,
             // and the chip meets the minimum. For example, with 90 on a position whose maximum is
             // 100, a 20 chip would reach 110 and is refused without any message.
             if(gameData.playerCredit >= gameData.coinValue  && BetPosScript.BetVal + gameData.coinValue <= BetPosScript.MaxBetVal &&  gameData.coinValue >= BetPosScript.MinBetVal)
             {
                 AudioManager.Instance.S2WPro_PlayChipPlacingSound();
                 gameData.playerCredit -=gameData.coinValue;
                 gameData.totalBet += gameData.coinValue;
                 addValuesInBetPos(BetPosScript);

                 
             }
             else if(gameData.playerCredit < gameData.coinValue) 
             {
                 ShowMessage("TOP UP YOUR ACCOUNT");
             }
             else if(gameData.coinValue < BetPosScript.MinBetVal)
             {
                 // Passes this key to the popup as it stands.
                 Popupmsg.showMessage("minimum10");
             }
         }
         else
         {
             // A coin value of zero or below clears the whole position and refunds its stake.
             if(BetPosScript.BetVal > 0)
             {
                 AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                 clearValuesInBetPos(betposbutton);
             }
             
         }
        }
     }

     void addValuesInBetPos(RouletteBetPos betpos)
     {
         
         betpos.addValue(gameData.coinValue);
         UpdateScoreBoard();
         changeButtonInteractables();
     }

      public void clearValuesInBetPos(Button betposbutton)
      {
       if(betposbutton.interactable){
          RouletteBetPos BetPosScript = betposbutton.GetComponent<RouletteBetPos>();
         if(BetPosScript.BetVal > 0)
         {
             // Refunds the full stake on this position, not just one chip.
             gameData.playerCredit += BetPosScript.BetVal ;
          gameData.totalBet -= BetPosScript.BetVal;
             BetPosScript.resetValues();
             UpdateScoreBoard();
             changeButtonInteractables();
         }
       }
      }


      public void clearAllBetPos_Clicked()
        {
            if(gameData.totalBet > 0){
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                for(int i = 0;i < BetPosButtons.Length;i++)
                {
                    RouletteBetPos BetPosScript = BetPosButtons[i].GetComponent<RouletteBetPos>();
                    // Each position's stake is returned to credit and taken off the total.
                    // Positions with no stake add zero.
                    gameData.playerCredit += BetPosScript.BetVal;
                gameData.totalBet -= BetPosScript.BetVal;
                BetPosScript.resetValues();
                }
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }

     public void RemoveBet(int index, Button betposbutton)
     {
        if(betposbutton.interactable){
         RouletteBetPos BetPosScript = betposbutton.GetComponent<RouletteBetPos>();

         if(BetPosScript.BetVal > 0)
         {
             AudioManager.Instance.S2WPro_PlayChipRemovalSound();
             reduceValuesInBetPos(BetPosScript);
         }
        }
     }

     void reduceValuesInBetPos(RouletteBetPos betpos)
     {
         // Removes one chip's worth, or whatever remains if that is less. For example, a stake of
         // 25 with a 10 coin refunds 10 and leaves 15, while a stake of 5 with a 10 coin refunds 5
         // and leaves 0.
         if(gameData.coinValue > betpos.BetVal)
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
        if(gameData.totalBet > 0 &&  gameData.playerCredit >= gameData.totalBet)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for(int i = 0; i < BetPosButtons.Length; i++)
            {
                RouletteBetPos BetPosScript = BetPosButtons[i].GetComponent<RouletteBetPos>();
                // A position is doubled only if the doubled stake stays within its maximum.
                // Positions above half the maximum keep their stake. The credit check covers
                // doubling the entire total, even if some positions are skipped.
                if(BetPosScript.BetVal <= BetPosScript.MaxBetVal / 2 && BetPosScript.BetVal != 0){
                    gameData.playerCredit -= BetPosScript.BetVal;
                    gameData.totalBet += BetPosScript.BetVal;
                    BetPosScript.addValue(BetPosScript.BetVal);
                }
                
            }
        }
        else if(gameData.playerCredit < gameData.totalBet)
        {
            ShowMessage("TOP UP YOUR ACCOUNT");
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

     public void SpinButtonClick()
     {
         if(gameData.totalBet > 0 && !gameData.betAccepted)
         {
             AudioManager.Instance.S2WPro_PlayButtonClickSound();
            callBetSendingCoroutine();
         }
     }

     void callBetSendingCoroutine()
     {
         // betSend is set as soon as the coroutine starts, so a second click while the request is
         // in flight does nothing.
         if(gameData.totalBet > 0 && !gameData.betAccepted && !gameData.betSend)
         {
             showInitialInteractables();
             StartCoroutine(sendBetToServer());
             bonusPopup.HideBonus();
             // The wheel starts spinning right away, before the server answers. The winning number
             // is supplied later through ReceiveServerResult.
             rotateWheel();
         }
     }

     
     IEnumerator sendBetToServer()
     {
         // Allows up to three attempts, one second apart.
         int retries = 3;

         gameData.betSend = true;
         gameData.winReceived = false;

         JSONArray betValues = new JSONArray();

         JSONArray winValues = new JSONArray();

         for(int i = 0;i < BetPosButtons.Length;i++)
         {
             RouletteBetPos BetPosScript = BetPosButtons[i].GetComponent<RouletteBetPos>();
             betValues.Add(BetPosScript.BetVal);
         }

         // For each number from 0 to 36, this computes what the current bets would pay: the sum of
         // stake times payout over that table position's relatives. For example, 10 at payout 36
         // plus 5 at payout 2 gives 370. TablePositions needs at least 37 entries.
         for(int i = 0;i <= 36;i++)
         {
             winValues[i] = winValueAtPos(TablePositions[i].GetComponent<RouletteBetPos>());
         }

         while (retries > 0)
         {

          // The form is built again on each attempt because every attempt creates a new request.
          WWWForm form = new WWWForm();
          form.AddField("game_code", gameData.gameCode);
          form.AddField("action", "bet");
          form.AddField("game_type", gameData.gameType);
          form.AddField("bet_values", betValues.ToString());
          form.AddField("win_values", winValues.ToString());
          form.AddField("player_credit", "" + gameData.playerCredit);
          form.AddField("total_bet_amount", "" + gameData.totalBet);

         using (UnityWebRequest request = UnityWebRequest.Post(gameData.smartGameBetSendURL, form))
         {
      
          request.timeout = gameData.requestTimeOut;
          request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);


            yield return request.SendWebRequest();

            // Success
            if (request.result == UnityWebRequest.Result.Success)
            {
                onBetSendingSuccess(request.downloadHandler.text);
              
                 // Leaves the retry loop, which ends the coroutine.
                 break;
            }

            // Failed
            retries--;

            Debug.LogWarning(
                string.Format(
                    "Request failed. Retries left: {0}",
                    retries
                )
            );

            Debug.LogWarning("Error: " + request.error);
            Debug.LogWarning("Response: " + request.downloadHandler.text);
            
            if (retries > 0)
            {
                yield return new
                    WaitForSeconds(1f);
            }
            else
            {
               // After the third failure, the game exits to the lobby.
               onBetSendingError(request.error);
            }

         }
     }
  }
     

     void onBetSendingSuccess(string json)
     {
         Debug.Log("Bet send response.."+json);

         try{

         msgTxt.text = "";

         JSONNode responseNode = JSON.Parse(json);

         if(responseNode["success"].AsBool)
         {
             gameData.betAccepted = true;
             gameData.betSend = true;
             gameData.winReceived = true;
             // The server's balance replaces the locally deducted credit.
             gameData.playerCredit = responseNode["balance"].AsFloat;
             gameData.gameCount = responseNode["play_count"];
             gameData.winNumber = responseNode["win_number"].AsInt;
             gameData.bonus = responseNode ["bonus"].AsInt;
             // The coupon amount is cast to int, so any fraction is dropped.
             gameData.winAmount = (int)responseNode ["total_coupon_amount"];

             JSONArray winNoList = responseNode ["history_number"]. AsArray;

         gameData.historyWinNo = new int[winNoList.Count];

         for(int i = 0; i < winNoList.Count; i++)
            {
                gameData.historyWinNo[i] = winNoList[i].AsInt;
            }		 
         JSONArray bonusList = responseNode ["history_bonus"].AsArray;

         // Sized to the history number count. Extra bonus entries are ignored, and missing ones
         // stay 0.
         gameData.historyBonus = new int[winNoList.Count];

         for(int i = 0; i < bonusList.Count && i < winNoList.Count; i++)
            {
                gameData.historyBonus[i] = bonusList[i].AsInt;
            }

             wheelSpinner.ReceiveServerResult(gameData.winNumber);

             // Runs after the result is stored, so Repeat restores this round's stakes.
             storeRebetDatas();
         }
         else
         {
              // An "expired" message returns to Login. Any other refusal, and any exception while
              // parsing, goes to Lobby.
              if(responseNode["message"] == "expired"){
                 sessionExpired();
             }
             else
             {
             closeThisGame();
             }
         }
        }
        catch(System.Exception ex)
        {
            Debug.Log(ex);
            msgTxt.text = "";
            closeThisGame();
        }
     }

     void onBetSendingError(string error)
     {
         Debug.Log("Bet sending error....."+error);
         closeThisGame();   
     }


    /// <summary>
    /// Relies on each relative's stake and payout. The result is returned as an int, so a large
    /// total could overflow.
    /// </summary>
    int winValueAtPos(RouletteBetPos betpos)
    {
        int balCalc = 0;
        for(int i = 0; i < betpos.relatives.Length; i++)
        {
            balCalc += betpos.relatives[i].BetVal * betpos.relatives[i].payout;
        }

        return balCalc;
    }

    void storeRebetDatas()
    {
        for(int i = 0;i < BetPosButtons.Length;i++)
         {
             RouletteBetPos BetPosScript = BetPosButtons[i].GetComponent<RouletteBetPos>();
             gameData.betArray[i] = BetPosScript.BetVal;
         }
        // Records the stake total that PrevButtonClick will deduct again.
        gameData.previousBetAmount = gameData.totalBet;
    }

    public void PrevButtonClick()
    {
        // Repeat works only on an empty table with enough credit. Each position is restored from
        // betArray, and the stored total is deducted in one step.
        if(gameData.previousBetAmount > 0 && gameData.totalBet <= 0 && gameData.previousBetAmount <= gameData.playerCredit){
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
        for(int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<RouletteBetPos>().setValuesTo(gameData.betArray[i]);
        }
        gameData.playerCredit -= gameData.previousBetAmount;
        gameData.totalBet = gameData.previousBetAmount;
        UpdateScoreBoard();
        changeButtonInteractables();
    }
    }

    public void rotateWheel()
    {
        // Clears the previous number as the new spin begins.
        wheelSpinner.SpinWithoutNumber();
        finalWinNoTxt.text = "";
    }

    void HighLightWinningPos()
    {
        // TablePositions is indexed by the winning number itself.
        TablePositions[gameData.winNumber].GetComponent<RouletteBetPos>().showWinmarker();
    }

    void DisplayFinalWinNumber()
    {
        finalWinNoTxt.text = ""+ gameData.winNumber;
        // 0 shows green, black numbers show white, and red numbers show red. Any number outside
        // these sets keeps the previous colour.
        if(gameData.winNumber == 0)
        {
            finalWinNoTxt.color = Color.green;
        }
        else if(Array.Exists(blackNo,x => x == gameData.winNumber))
        {
            finalWinNoTxt.color = Color.white;
        }
        else if(Array.Exists(redNo,x => x == gameData.winNumber))
        {
            finalWinNoTxt.color = Color.red;
        }
    }

    /// <summary>
    /// Runs once the wheel has stopped. It shows the result and starts the timed sequence of result
    /// sounds, win effects and reset.
    /// </summary>
    public void WheelRotationCompleted()
    {
        HighLightWinningPos();
        DisplayFinalWinNumber();
        showHistory();
        PlayWinPosSound();
        // A win is shown with its effects in delayedCallAfterWin; a loss shows none.
        totalWinTxt.text = "";

    }

    void PlayWinPosSound()
    {
        AudioManager.Instance.Play_RouletteWinNumberPos(gameData.winNumber);
        // The colour announcement follows the number announcement 1.5 seconds later.
        Invoke("PlayWinPosColourSound", 1.5f);
    }

    void PlayWinPosColourSound()
    {
        CancelInvoke("PlayWinPosColourSound");
        // Colour codes 1, 2 and 3 are sent for zero, black and red respectively.
        if(gameData.winNumber == 0)
        {
            AudioManager.Instance.Play_RouletteColour(1);
        }
        else if(Array.Exists(blackNo,x => x == gameData.winNumber))
        {
            AudioManager.Instance.Play_RouletteColour(2);
        }
        else if(Array.Exists(redNo,x => x == gameData.winNumber))
        {
            AudioManager.Instance.Play_RouletteColour(3);
        }
        
        // delayedCallAfterResult resets the bonus to 1, so the popup appears only when the server
        // returns a bonus above 1.
        if(gameData.bonus>1) // show bonus popup
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }

        // A win reaches the reset 5 seconds after the wheel stops (1.5 + 1.5 + 2). A loss reaches
        // it after 3.5 seconds.
        if(gameData.winAmount >0)
        {
            Invoke("delayedCallAfterWin", 1.5f);
        }
        else
        {
            Invoke("delayedCallAfterResult", 2f);
        }
    }

    void delayedCallAfterWin()
    {
        coinFlyAnim.SetActive(true);
        CancelInvoke("delayedCallAfterWin");
        AudioManager.Instance.VibratePhone();
        AudioManager.Instance.Play_RouletteYouWinSound();
        // Refreshing the scoreboard now displays the win amount stored from the server response.
        UpdateScoreBoard();
        Invoke("delayedCallAfterResult", 2f);
    }

    void delayedCallAfterResult()
    {
        CancelInvoke("delayedCallAfterResult");
         // Clearing these flags is what allows the next spin to be sent.
         gameData.winReceived = false;
         gameData.betAccepted = false;
         gameData.betSend = false;

         gameData.winAmount = 0;
         // Credit was already replaced by the server balance, so zeroing the total bet here
         // refunds nothing.
         gameData.totalBet = 0;
         gameData.bonus  = 1;
         UpdateScoreBoard();
         ResetBetPosValues();
         enableBettingConditions();
    }

    public void showRules()
    {
        Rules.SetActive(true);
    }

    public void hideRules()
    {
        Rules.SetActive(false);
    }

     public void sessionExpired()
    {
        // Stops the pending invokes and the retry coroutine before leaving, so none of them run
        // against the unloaded scene.
        CancelInvoke();
        StopAllCoroutines();
        AudioManager.Instance.StopSFX();
        SceneManager.LoadScene("Login");
    }

    public void exitButton_clicked()
    {
        closeThisGame();
    }

     public void closeThisGame()
    {
        CancelInvoke();
        StopAllCoroutines();

        // The null check lets this exit path run even when no AudioManager instance is available.
        if(AudioManager.Instance != null){
        AudioManager.Instance.StopSFX();
    }
        SceneManager.LoadScene("Lobby");
    }
}
