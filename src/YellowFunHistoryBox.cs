/*
 * Shows one past result: the winning number and, when it is above 1, its multiplier.
 */
using UnityEngine;
using TMPro;

public class YellowFunHistoryBox : MonoBehaviour
{
    public TMP_Text winNoTxt;
    public TMP_Text bonusTxt;

    void Awake()
    {
        winNoTxt.text = "";
        bonusTxt.text = "";
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void setHistory(int WinNo, int Bonus)
    {
        // -1 marks an empty slot and blanks both texts. A bonus of 3 shows "3x", while a bonus of
        // 1 or less shows nothing.
        if (WinNo != -1)
        {
            winNoTxt.text = $"{WinNo}";
            if (Bonus > 1)
            {
                bonusTxt.text = $"{Bonus}x";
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
