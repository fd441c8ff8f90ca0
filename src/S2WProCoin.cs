/*
 * Represents one selectable coin: the glow marks the chosen coin, and selecting it writes its
 * value into gameData.coinValue for the placing and removing actions.
 */
using UnityEngine;
using UnityEngine.UI;

public class S2WProCoin : MonoBehaviour
{
    public Image glowImage;
    public int coinValue;
    public Button coinButton;

    private void Awake()
    {
        glowImage.enabled = false;
    }

    public void SetSelected(bool selected)
    {
        glowImage.enabled = selected;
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
