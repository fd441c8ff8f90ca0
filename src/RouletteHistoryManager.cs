/*
 * Shows up to the last 12 winning numbers as three parallel rows of text slots, one per colour.
 * Each entry is written into the green, black or red slot at its position, and the other two slots
 * stay blank. SetHistory clears every slot first, so each call replaces the whole display.
 */
using UnityEngine;
using TMPro;
using System;

public class RouletteHistoryManager : MonoBehaviour
{
    public TMP_Text[] BlackHistory;
    public TMP_Text[] GreenHistory;
    public TMP_Text[] RedHistory;


    int[] blackNo = new int[] { 2, 4, 6, 8, 10, 11, 13, 15, 17, 20, 22, 24, 26, 28, 29, 31, 33, 35 };
    int[] redNo = new int[] { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };
    private void Awake()
    {
        ClearAllHistory();
    }

    /// <summary>
    /// Loops over BlackHistory's length for all three arrays, so Green and Red need at least as
    /// many slots.
    /// </summary>
    private void ClearAllHistory()
    {
        for (int i = 0; i < BlackHistory.Length; i++)
        {
            BlackHistory[i].text = "";
            GreenHistory[i].text = "";
            RedHistory[i].text = "";
        }
    }

    public void SetHistory(int[] historyWinNo)
    {
        ClearAllHistory();

        // Entries past the twelfth are ignored; each row needs at least min(length, 12) slots.
        int historyCount = Mathf.Min(historyWinNo.Length, 12);

        for (int i = 0; i < historyCount; i++)
        {
            // -1 marks an empty position; a number outside 0 to 36 matches no list and leaves all
            // three slots blank, while e.g. 17 goes into BlackHistory[i].
            if (historyWinNo[i] != -1)
            {
                if (historyWinNo[i] == 0)
                {
                    GreenHistory[i].text = historyWinNo[i].ToString();
                }
                else if (Array.Exists(blackNo, x => x == historyWinNo[i]))
                {
                    BlackHistory[i].text = historyWinNo[i].ToString();
                }
                else if (Array.Exists(redNo, x => x == historyWinNo[i]))
                {
                    RedHistory[i].text = historyWinNo[i].ToString();
                }
            }
            else
            {
                BlackHistory[i].text = "";
                GreenHistory[i].text = "";
                RedHistory[i].text = "";
            }
        }
    }
}
