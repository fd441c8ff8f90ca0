/*
 * Runs the info panel, which has rules, history and play slip tabs. Each show method activates the
 * panel, disables its own tab button, shows only its page and removes rows left by the other tabs.
 * History rows come from the parallel gameData summary lists, together with running totals. The
 * play slip reads the BetVal of every DCBetPos behind the manager's Andar, Bahar and Double
 * buttons, turns each positive stake into a DCSlipData with its payout, and hands the three lists
 * to their pagers.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class DCInfopage : MonoBehaviour
{
 	public 		DoubleChance	manager;

    public      GameObject      Infpage;

    public      ScrollRect      RulesScrollRect;
    public      Button          RulesButton;
    public      Button          HistoryButton;

    public      Button          PlaySlipButton;

    public      GameObject      RulesPage;
    public      GameObject      HistoryPage;
    public      GameObject      PlaySlipPage;




	public Transform HistoryContent;       // ScrollView content parent
	public GameObject historyPrefab;       // Prefab with TMP fields

	public 	TMP_Text totalBetTxt; 
	public 	TMP_Text totalWinTxt;
    

	// List to store created prefab instances
    public List<DCSlipData> innerBets = new List<DCSlipData>();
    public List<DCSlipData> outerBets = new List<DCSlipData>();
    public List<DCSlipData> doubleBets = new List<DCSlipData>();

    

    public DCSlipPager innerBetSlipPager;
    public DCSlipPager outerBetSlipPager;
    public DCSlipPager doubleBetSlipPager;

    // Start is called before the first frame update
    void Start()
    {
        Infpage.SetActive(false);
    }


   /// <summary>
   /// The panel always opens on the history tab.
   /// </summary>
   public void showInfoPage()
    {
        showHistory();
    }

      public void closeInfoPage()
    {
        RemoveAllHistoryItems();

        Infpage.SetActive(false);
    }

    /// <summary>
    /// A value of 1 puts the rules scroll back at the top each time the tab opens.
    /// </summary>
    public void showRules()
    {
        RemoveAllHistoryItems();

        

        RulesScrollRect.verticalNormalizedPosition = 1.0f;

        Infpage.SetActive(true);
        RulesButton.interactable = false;
        HistoryButton.interactable = true;
        PlaySlipButton.interactable = true;

        RulesPage.SetActive(true);
        HistoryPage.SetActive(false);
        PlaySlipPage.SetActive(false);
    }

    public void showHistory()
    { 

        Infpage.SetActive(true);
        RulesButton.interactable = true;
        HistoryButton.interactable = false;
        PlaySlipButton.interactable = true;

        RulesPage.SetActive(false);
        HistoryPage.SetActive(true);
        PlaySlipPage.SetActive(false);

        // Old rows are removed before new ones are built, so reopening the tab does not stack
        // duplicates.
        RemoveAllHistoryItems(); 

        totalBetTxt.text = "0.00";
		totalWinTxt.text = "0.00";

        // Duplicate prefab based on needed items
        int totalBet = 0;
        float totalWin = 0;

        // The loop is bounded by gameSummaryId, so the bet, won and win-number lists need at least
        // as many entries. Bets of 10 and 20 give a total of 30.00.
        for (int i = 0; i < gameData.gameSummaryId.Count; i++)
        {
        	GameObject newItem 	  = Instantiate(historyPrefab, HistoryContent);
				
			DCHistoryItem itemValues =  newItem.GetComponent<DCHistoryItem>();

			itemValues.setValues(i+1, gameData.gameSummaryId[i], gameData.gameSummaryBet[i] , gameData.gameSummaryWon[i], gameData.gameSummaryWinNo[i]);	
            totalBet += gameData.gameSummaryBet[i];
            totalWin += gameData.gameSummaryWon[i];
        }

        totalBetTxt.text = totalBet.ToString("0.00");
		totalWinTxt.text = totalWin.ToString("0.00");

    }

    public void showPlaySlip()
    {
        RemoveAllHistoryItems();

         
        
        Infpage.SetActive(true);
        RulesButton.interactable = true;
        HistoryButton.interactable = true;
        PlaySlipButton.interactable = false;

        RulesPage.SetActive(false);
        HistoryPage.SetActive(false);
        PlaySlipPage.SetActive(true);

        makeAllSlipsAvailable();

    }

  /// <summary>
  /// The Andar and Bahar arrays are read with the same index, so baharButtons must be at least as
  /// long as andarButtons. playNo is the array position, not the spot's own index.
  /// </summary>
  private void makeAllSlipsAvailable()
    {

        RemoveAllHistoryItems(); 

        innerBets.Clear();
        outerBets.Clear();
        doubleBets.Clear();

        Button[] andarButtons = manager.AndarBetPosButtons;
        Button[] baharButtons = manager.BaharBetPosButtons;
        Button[] doubleButtons = manager.DoubleBetPosButtons;

       
        
        for (int i = 0; i < andarButtons.Length; i++)
        {
            DCBetPos pos = andarButtons[i].GetComponent<DCBetPos>();

            if (pos.BetVal > 0)
            {
                DCSlipData data = new DCSlipData();
                data.playNo = i;
                data.playAmount = pos.BetVal;
                // An Andar or Bahar stake pays 9.5 times, so a stake of 10 shows a win of 95.
                data.winAmount = pos.BetVal * 9.5;

                innerBets.Add(data);
            }

            DCBetPos pos1 = baharButtons[i].GetComponent<DCBetPos>();

            if (pos1.BetVal > 0)
            {
                DCSlipData data = new DCSlipData();
                data.playNo = i;
                data.playAmount = pos1.BetVal;
                data.winAmount = pos1.BetVal * 9.5;

                outerBets.Add(data);
            }
        }


            for (int i = 0; i < doubleButtons.Length; i++)
        {
            DCBetPos pos = doubleButtons[i].GetComponent<DCBetPos>();
            if (pos.BetVal > 0)
            {
                DCSlipData data = new DCSlipData();
                data.playNo = i;
                data.playAmount = pos.BetVal;
                // A Double stake pays 95 times, so a stake of 10 shows a win of 950.
                data.winAmount = pos.BetVal * 95;

                doubleBets.Add(data);
            }
        }

        // Pass to pager
        innerBetSlipPager.SetData(innerBets,"Andar");
        outerBetSlipPager.SetData(outerBets,"Bahar");
        doubleBetSlipPager.SetData(doubleBets,"Double");
    }

    /// <summary>
    /// Clears the three slip pagers as well as the history rows. Destroy takes effect at the end of
    /// the frame, so the children can still be walked safely while they are queued.
    /// </summary>
    public void RemoveAllHistoryItems()
    {
        // Clear all instantiated history items
        innerBetSlipPager.RemoveAllPrefabs();
        outerBetSlipPager.RemoveAllPrefabs();
        doubleBetSlipPager.RemoveAllPrefabs(); 

        foreach (Transform child in HistoryContent)
        {
            Destroy(child.gameObject);
        }
    }
}
