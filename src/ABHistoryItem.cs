using TMPro;
using UnityEngine;

public class ABHistoryItem : MonoBehaviour
{
    public TMP_Text slnoTxt;
    public TMP_Text gameIdTxt;
    public TMP_Text playTxt;
    public TMP_Text winTxt;

    /// <summary>
    /// Amounts get two decimals and the id gets a fixed prefix: play 50 and game 7 show as "50.00"
    /// and "G147".
    /// </summary>
    public void setValues(int slno, int gameid, int play, float win)
    {
        slnoTxt.text = slno.ToString();
        gameIdTxt.text = "G14" + gameid;
        playTxt.text = play.ToString("0.00");
        winTxt.text = win.ToString("0.00");
    }
}
