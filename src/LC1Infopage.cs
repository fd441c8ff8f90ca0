/*
 * Opens an info panel that lists past games, one row per entry in the gameData summary lists. It
 * also adds up all bets and wins into two totals. Each time the panel opens, the rows are rebuilt
 * from scratch, and closing the panel removes them.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class LC1Infopage : MonoBehaviour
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

        int totalbet = 0;
        float totalwin = 0;
        // gameSummaryId sets the row count, so gameSummaryBet, gameSummaryWon, gameSummaryWinNo
        // and gameSummaryBonus must each hold at least that many entries.
        for (int n = 0; n < gameData.gameSummaryId.Count; ++n)
        {
            GameObject obj = Instantiate(historyPrefab, HistoryContent);
            LC1InfoHistoryItem historyItem = obj.GetComponent<LC1InfoHistoryItem>();
            historyItem.setValues(n + 1, gameData.gameSummaryId[n], gameData.gameSummaryBet[n], gameData.gameSummaryWon[n], gameData.gameSummaryWinNo[n], gameData.gameSummaryBonus[n]);
            totalbet += gameData.gameSummaryBet[n];
            totalwin += gameData.gameSummaryWon[n];
        }

        // The bet total is an integer, but it is shown in the same two-decimal form as the win
        // total, e.g. 150 becomes "150.00".
        totalBetTxt.text = totalbet.ToString("0.00");
        totalWinTxt.text = totalwin.ToString("0.00");
    }

    public void RemoveAllHistoryItems()
    {
        foreach (Transform child in HistoryContent)
        {
            // Unity's Destroy takes effect at the end of the frame, so destroying children while
            // looping over HistoryContent does not disturb the loop.
            Destroy(child.gameObject);
        }
    }
}
