/*
 * Drives an info panel with a rules tab and a history tab. Opening the panel lands on rules,
 * scrolled to the top. Switching to history rebuilds the list from scratch: it creates one row per
 * entry in the gameData summary lists and sums bets and wins into totals. Rows are destroyed when
 * returning to rules or closing the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class S2WInfopage : MonoBehaviour
{
    public GameObject Infpage;
    public ScrollRect RulesScrollRect;
    public Button RulesButton;
    public Button HistoryButton;
    public GameObject RulesPage;
    public GameObject HistoryPage;
    public Transform HistoryContent;
    public GameObject historyPrefab;
    public TMP_Text totalBetTxt,totalWinTxt;

    private void Start()
    {
       // The panel stays hidden until showInfoPage, showRules or showHistory activates it.
       Infpage.SetActive(false);
    }

    public void showInfoPage()
    {
        showRules();
    }

    public void closeInfoPage()
    {
        RemoveAllHistoryItems();
        Infpage.SetActive(false);
    }

    public void showRules()
    {
        RemoveAllHistoryItems();
        RulesScrollRect.verticalNormalizedPosition = 1f;
        Infpage.SetActive(true);
        RulesButton.interactable = false;
        HistoryButton.interactable = true;
        RulesPage.SetActive(true);
        HistoryPage.SetActive(false);
    }

    public void showHistory()
    {
        Infpage.SetActive(true);
        RulesButton.interactable = true;
        HistoryButton.interactable = false;
        RulesPage.SetActive(false);
        HistoryPage.SetActive(true);

        RemoveAllHistoryItems();
        int bet = 0;
        float win = 0.00f;
        totalBetTxt.text = "0.00";
        totalWinTxt.text = "0.00";

        // The summary lists are read at the same index, so each one needs at least as many entries
        // as gameSummaryId.
        for (int i = 0; i < gameData.gameSummaryId.Count; i++)
        {
            GameObject item = Instantiate(historyPrefab, HistoryContent);
            S2WHistoryItem itm= item.GetComponent<S2WHistoryItem>();
            itm.setValues(i + 1, gameData.gameSummaryId[i], gameData.gameSummaryBet[i], gameData.gameSummaryWon[i], gameData.gameSummaryWinNo[i],gameData.gameSummaryBonus[i]);

            // Bets are summed as whole numbers but shown with two decimals, so bets of 10 and 25
            // display "35.00".
            bet += gameData.gameSummaryBet[i];
            win  += gameData.gameSummaryWon[i];
        }

        totalBetTxt.text = bet.ToString("0.00");
        totalWinTxt.text = win.ToString("0.00");
    }

    public void RemoveAllHistoryItems()
    {
        foreach (Transform child in HistoryContent)
        {
            // Destroy is deferred to the end of the frame, so old rows still sit under
            // HistoryContent while showHistory adds the new ones.
            Destroy(child.gameObject);
        }
    }
}
