/*
 * Fills one info-page history row with serial number, game id, bet, win, result icon and bonus.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KheloRashiInfoHistoryItem : MonoBehaviour
{
    public TMP_Text slnoTxt;
    public TMP_Text gameIdTxt;
    public TMP_Text playTxt;
    public TMP_Text winTxt;
    public TMP_Text bonusTxt;
    public Image ResultIcon;

    public Sprite[] Icons;

    public void setValues(int slno, int gameid, int play, float win, int winNo, int bonus)
    {
        slnoTxt.text = "" + slno;
        // The id follows a fixed prefix, e.g. gameid 517 shows "G24517".
        gameIdTxt.text = "G24" + gameid;

        playTxt.text = play.ToString("0.00");
        winTxt.text = win.ToString("0.00");

        // winNo indexes Icons directly, so it must be in range.
        ResultIcon.sprite = Icons[winNo];

        if(bonus > 1)
        {
            bonusTxt.text = " - " +  bonus.ToString() + "x";
        }
        else
        {
            bonusTxt.text = "";
            // When there is no bonus text, the icon moves to x = −35 on its anchor.
            ResultIcon.GetComponent<RectTransform>().anchoredPosition = new Vector3(-35.0f, 0.0f, 0.0f);
        }
    }
}
