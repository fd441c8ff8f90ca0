/*
 * Shows one past result and stays blank until setHistory sets its sprite and number. A bonus above
 * 1 is labelled with an x suffix, so 3 shows as 3x. A bonus of 1 or less leaves the label empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class S2WProHistoryItem : MonoBehaviour
{
    public Image historyImage;
    public TMP_Text txtBonus;
    
    public TMP_Text txtWinNo;

    private void Awake()
    {
        historyImage.enabled = false;
        historyImage.sprite = null;
        txtBonus.text = "";
        txtWinNo.text = "";
    }

    public void setHistory(Sprite hisImgSprite, int winNo, int bonus)
    {
        historyImage.enabled = true;
        historyImage.sprite = hisImgSprite;
        txtWinNo.text = winNo.ToString();
        if (bonus > 1)
        {
            txtBonus.text = bonus.ToString() + "x";
        }
        else
        {
            txtBonus.text = "";
        }
        
    }
}
