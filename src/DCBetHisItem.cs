/*
 * Fills one bet history row with a position number and its bet amount, both written as plain
 * integer text.
 */
using UnityEngine;
using TMPro;

public class DCBetHisItem : MonoBehaviour
{
    public  TMP_Text posTxt;
    public  TMP_Text betValTxt;

    public void setValues(int Pos, int betVal)
    {
        posTxt.text = Pos.ToString ();
        betValTxt.text = betVal.ToString();
    }
}
