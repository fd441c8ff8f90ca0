/*
 * Shows one past round in the history strip. It stays hidden and blank until setHistory supplies a
 * sprite, and shows a multiplier label such as "4x" only when bonus is above 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TitliHistoryItem : MonoBehaviour
{
    public Image historyImage;
    public TMP_Text txtBonus;
    void Awake()
    {
        historyImage.enabled = false;
        historyImage.sprite = null;
        txtBonus.text = "";
    }

    public void setHistory(Sprite hisImgSprite, int bonus)
    {
        historyImage.enabled = true;
        historyImage.sprite = hisImgSprite;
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
