/*
 * Fills one history row. It formats the game id, the amount played and the amount won, chooses the
 * result icon by winNo, and shows a bonus multiplier only when that multiplier is greater than 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LC1InfoHistoryItem : MonoBehaviour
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
        slnoTxt.text = slno.ToString();
        // Play and win are written with two decimals: a play of 25 becomes "25.00".
        gameIdTxt.text = "G24" + gameid.ToString();
        playTxt.text = play.ToString("0.00");
        winTxt.text = win.ToString("0.00");
        // winNo is used directly as an index, so it has to lie inside the Icons array.
        ResultIcon.sprite = Icons[winNo];

        if (bonus > 1)
        {
            // A bonus of 3 shows as " - 3x".
            bonusTxt.text = " - " + bonus.ToString() + "x";
        }
        else
        {
            bonusTxt.text = "";
            // With no bonus label, the icon moves to x -35 to take up the empty space.
            ResultIcon.GetComponent<RectTransform>().anchoredPosition = new Vector3(-35, 0, 0);
        }

    }
}
