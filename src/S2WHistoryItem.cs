/*
 * Fills one history row's texts: serial number, game id prefixed with "G24", play and win to two
 * decimals, and the winning number.
 */
using UnityEngine;
using TMPro;

public class S2WHistoryItem : MonoBehaviour
{
    public TMP_Text slnoTxt,gameIdTxt,playTxt,winTxt,resultTxt;

    public void setValues(int slno, int gameid, int play,float win,int winNo,int bonus)
    {
        slnoTxt.text = "" + slno;
        gameIdTxt.text = "" + "G24"+gameid;
        playTxt.text =""+play.ToString("0.00");
        winTxt.text = "" + win.ToString("0.00");
        // For example, winNo 7 with bonus 3 shows "7 - 3x", while a bonus of 1 or less shows only
        // "7".
        if(bonus > 1)
            resultTxt.text = "" + winNo + " - "+ bonus+ "x";
        else
             resultTxt.text = "" + winNo;
    }
}
