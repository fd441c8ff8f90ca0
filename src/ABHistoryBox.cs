/*
 * Keeps two images blank and hidden until setHistory enables both and assigns their sprites
 * together, so a box stays invisible until filled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ABHistoryBox : MonoBehaviour
{
    public Image historyImage;
    public Image sideImage;
    void Awake()
    {
        historyImage.sprite = null;
        historyImage.enabled = false;
        sideImage.sprite = null;
        sideImage.enabled = false;
    }
    public void setHistory(Sprite hisImgSprite, Sprite sideImgSprite)
    {
        historyImage.enabled = true;
        historyImage.sprite = hisImgSprite;
        sideImage.enabled = true;
        sideImage.sprite = sideImgSprite;
    }

}
