/*
 * Fills one game history row with the serial number, the prefixed game id, the stake and win to
 * two decimals, and the winning number padded to two digits, so 7 shows as 07.
 */
using UnityEngine;
using TMPro;

public class DCHistoryItem : MonoBehaviour
{
    public  TMP_Text slnoTxt;
    public  TMP_Text gameIdTxt;
    public  TMP_Text playTxt;
    public  TMP_Text winTxt;
    public  TMP_Text resultTxt;
   
    // Set values to display:
    public void setValues(int slno,int gameid, int play, float win, int winNo)
    {
        slnoTxt.text = slno.ToString();
        gameIdTxt.text = "G23"+gameid.ToString ();
        playTxt.text = play.ToString("0.00");
        winTxt.text = win.ToString("0.00");
        resultTxt.text = winNo.ToString("00");
    }
}
