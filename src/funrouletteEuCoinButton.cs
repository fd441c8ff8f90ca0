/*
 * A chip button in the coin selector. SetSelected toggles its glow and, when selected, writes its
 * value into the shared gameData.coinValue. setActive and setDeActive only toggle the Button's
 * interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

public class funrouletteEuCoinButton : MonoBehaviour
{
    public Image glowImage;
    public int coinValue;
    public Button coinButton;
    void Awake()
    {
        glowImage.enabled = false;
    }

    public void SetSelected(bool selected)
    {
        glowImage.enabled = selected;

        if (selected)
        {
            gameData.coinValue = coinValue;
            Debug.Log("Selected Coin: " + gameData.coinValue);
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
