/*
 * One cell of the result history. It starts blank with its image hidden, until setHistory fills
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class duskadamHistoryItem : MonoBehaviour
{
    public Image historyImage;
    public TMP_Text txtPos, txtBonus;

    private void Awake()
    {
        historyImage.enabled = false;
        historyImage.sprite = null;
        txtPos.text = "";
        txtBonus.text = "";
    }

    public void setHistory(int PosId, Sprite hisImgSprite, int bonus)
    {
        historyImage.enabled = true;
        historyImage.sprite = hisImgSprite;

        // PosId is zero-based and is shown one-based, so 0 displays as "1".
        txtPos.text = (PosId + 1).ToString();
        // A bonus of 3 shows as "3x". Zero or negative shows nothing.
        if (bonus > 0)
        {
            txtBonus.text = bonus.ToString() + "x";
        }
        else
        {
            txtBonus.text = "";
        }
    }
}
