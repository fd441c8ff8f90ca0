/*
 * Displays one history entry, a winning number with an optional bonus multiplier.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class funGreenHistoryBox : MonoBehaviour
{
    public TMP_Text winNoTxt;
    public TMP_Text bonusTxt;

    private void Awake()
    {
        winNoTxt.text = "";
        bonusTxt.text = "";
    }

    void Start()
    {
        
    }

    public void setHistory(int WinNo, int Bonus)
    {
        // -1 clears both texts. A bonus of 3 shows as "3x", and zero or less shows nothing.
        if (WinNo != -1)
        {
            winNoTxt.text = WinNo.ToString();

            if (Bonus > 0)
            {
                bonusTxt.text = Bonus.ToString() + "x";
            }
            else
            {
                bonusTxt.text = "";
            }
        }
        else
        {
            winNoTxt.text = "";
            bonusTxt.text = "";
        }
    }
}
