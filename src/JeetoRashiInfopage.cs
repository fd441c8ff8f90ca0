/*
 * Opens a history panel with one row per round from gameData's parallel summary lists, and totals
 * their bets and wins. Closing the panel destroys the rows and hides it.
 */
using System;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class JeetoRashiInfopage : MonoBehaviour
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
            // Old rows are cleared before rebuilding, so reopening does not duplicate entries.
            RemoveAllHistoryItems();
            totalBetTxt.text="0.00";
            totalWinTxt.text="0.00";

            int totalBet=0;
            float totalWin=0;

            // Every summary list is read at index i up to gameSummaryId.Count, so each must have
            // at least that many entries.
            for (int i = 0; i < gameData.gameSummaryId.Count; i++)
            {
                GameObject item = Instantiate(historyPrefab, HistoryContent);
                JeetoRashiInfoHistoryItem itemClass = item.GetComponent<JeetoRashiInfoHistoryItem>();
                itemClass.setValues(i+1, gameData.gameSummaryId[i], gameData.gameSummaryBet[i], gameData.gameSummaryWon[i],gameData.gameSummaryWinNo[i],gameData.gameSummaryBonus[i]);
                totalBet+=gameData.gameSummaryBet[i];
                // Bets of 10 and 20 total 30, shown as "30.00". Wins are floats, so fractions
                // carry into the total.
                totalWin+=gameData.gameSummaryWon[i];
            }
            totalBetTxt.text=totalBet.ToString("0.00");
            totalWinTxt.text=totalWin.ToString("0.00");
        }



    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the rows are gone by the next
    /// frame.
    /// </summary>
    public void RemoveAllHistoryItems()
    {
        foreach (Transform child in HistoryContent)
        {
            Destroy(child.gameObject);
        }
    }
}
