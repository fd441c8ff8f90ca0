/*
 * Fills one history row's texts and result icon from one round's values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JeetoRashiInfoHistoryItem : MonoBehaviour
{
    public TMP_Text slnoTxt;
    public TMP_Text gameIdTxt;
    public TMP_Text playTxt;
    public TMP_Text winTxt;
    public TMP_Text bonusTxt;
    public Image ResultIcon;
    public Sprite[] Icons;




    /// <summary>
    /// winNo indexes Icons, so it must be within the array. A play of 25 shows "25.00", and a
    /// gameid of 7 shows "G247".
    /// </summary>
    public void setValues(int slno, int gameid, int play, float win, int winNo, int bonus)
    {
        slnoTxt.text = slno.ToString() ?? "";
        gameIdTxt.text = "G24" + gameid.ToString();
        playTxt.text = play.ToString("0.00") ?? "";
        winTxt.text = win.ToString("0.00") ?? "";
        ResultIcon.sprite = Icons[winNo];

        // A bonus of 3 shows " - 3x". Bonuses of 0 or 1 leave the text blank and move the icon to
        // x = -35.
        if(bonus>1){
                bonusTxt.text = " - " + bonus.ToString()+"x";
        }
        else{
            bonusTxt.text = "";
            ResultIcon.GetComponent<RectTransform>().anchoredPosition =new Vector3(-35,0,0);
        }

    

    }
}
