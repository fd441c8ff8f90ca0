/*
 * Lists past rounds from gameData's summary lists, with their totals. showInfoPage and showHistory
 * open the page and rebuild one row per entry. closeInfoPage destroys the rows and hides the page.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class KheloRashiInfopage : MonoBehaviour
{
    public GameObject Infpage;
    public GameObject HistoryPage;
    public Transform HistoryContent;
    public GameObject historyPrefab;

    public TMP_Text totalBetTxt;
    public TMP_Text totalWinTxt;
    void Start()
    {
        Infpage.SetActive(false);
    }



    public void showInfoPage()
    {
        showHistory();
    }

    public void closeInfoPage()
    {
        RemoveAllHistoryItems();
        Infpage.SetActive(false);
    }
    public void showHistory()
    {

        Infpage.SetActive(true);
        HistoryPage.SetActive(true);

        RemoveAllHistoryItems();
        totalBetTxt.text = "0.00";
        totalWinTxt.text = "0.00";

        // The row count comes from gameSummaryId. The bet, won, win-number and bonus lists are
        // read at the same index, so each must be at least as long.
        int count = gameData.gameSummaryId.Count;

        int totalBet = 0;
        float totalWin = 0.00f;

        for (int i = 0; i < count; i++)
        {
            GameObject newItem = Instantiate(historyPrefab, HistoryContent);

            KheloRashiInfoHistoryItem historyItem = newItem.GetComponent<KheloRashiInfoHistoryItem>();
            historyItem.setValues((i+1), gameData.gameSummaryId[i], gameData.gameSummaryBet[i], gameData.gameSummaryWon[i], gameData.gameSummaryWinNo[i], gameData.gameSummaryBonus[i]);

            // Bets are summed as integers and shown with two decimals, e.g. bets 10 and 25 show
            // "35.00".
            totalBet += gameData.gameSummaryBet[i];
            totalWin += gameData.gameSummaryWon[i];
        }

        totalBetTxt.text = totalBet.ToString("0.00");
        totalWinTxt.text = totalWin.ToString("0.00");
    }

    public void RemoveAllHistoryItems()
    {
        foreach (Transform child in HistoryContent)
        {
            // Destroy takes effect at the end of the frame, so the old rows are still children
            // while showHistory adds the new ones.
            Destroy(child.gameObject);
        }
    }

}
