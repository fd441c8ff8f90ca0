/*
 * Shows one past winning number in a history slot: Awake blanks it, and setHistory shows WinNo or
 * a blank, with Bonus not used here.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TplFunHistoryBox : MonoBehaviour
{
    public TMP_Text winNoTxt;
    void Awake()
    {
        winNoTxt.text = "";
    }
    void Start()
    {

    }
    public void setHistory(string WinNo, int Bonus)
    {
        if (WinNo != "")
        {
            winNoTxt.text = "" + WinNo;
        }
        else
        {
            winNoTxt.text = "";
        }
    }
}
