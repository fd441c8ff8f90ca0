/*
 * One history slot that stays hidden until setHistory supplies the result sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KheloRashiHistoryItem : MonoBehaviour
{
    public Image historyImage;
    public TMP_Text txtBonus;

    void Awake()
    {
        historyImage.enabled = false;
        historyImage.sprite = null;
        txtBonus.text = "";
    }

    public void setHistory(Sprite hisImgSprite, int winNo, int bonus)
    {
        historyImage.enabled = true;
        historyImage.sprite = hisImgSprite;

        // Only multipliers above 1 are shown, e.g. bonus 3 gives "3x"; 0 or 1 leaves the text
        // blank.
        if(bonus > 1)
        {
            txtBonus.text = bonus.ToString() + "x";
        }
        else
        {
            txtBonus.text = "";
        }
    }
}
