/*
 * One chip button: SetSelected swaps its sprite and, when selected, writes its coinValue into the
 * shared gameData.coinValue, while the two switches enable or disable the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmericanFunRltCoinButton : MonoBehaviour
{
    public int coinValue;

    public Button coinButton;
    public Image buttonImage;

    public Sprite normalSprite;
    public Sprite selectedSprite;

    void Awake()
    {
        
    }
    public void SetSelected(bool selected)
    {
        buttonImage.sprite = selected ? selectedSprite : normalSprite;

        // Deselecting leaves gameData.coinValue unchanged; only the newly selected chip sets it.
        if (selected)
        {
            gameData.coinValue = coinValue;
        }
    }

    public void setDeActive()
    {
        coinButton.interactable = false;
    }
    public void setActive()
    {
        coinButton.interactable = true;
    }
}
