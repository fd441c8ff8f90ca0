/*
 * Represents one chip denomination. Selecting it makes it glow and scale up, but only while its
 * button can be clicked, and it writes coinValue into gameData.coinValue even when the button is
 * disabled. setActive shows the highlight again if this chip's value is still the shared selected
 * value, so a selection survives a disable and enable cycle.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LC1Coin : MonoBehaviour
{
    public CoinGlow glowEffect;
    public int coinValue;
    public Button coinButton;

    void Awake()
    {
        glowEffect.enabled = false;
    }

    public void SetSelected(bool selected)
    {
        if (selected && coinButton.interactable)
        {
            showHighLight();
        }
        else
        {
            hideHighLight();
        }

        if (selected)
        {
            gameData.coinValue = coinValue;
        }

    }

    private void showHighLight()
    {
        glowEffect.startGlow();
        // The chip is stretched more across than down (1.4 by 1.2) to mark the selection.
        // hideHighLight puts it back to 1.
        coinButton.transform.localScale = new Vector3(1.4f, 1.2f, 1f);
    }

    private void hideHighLight()
    {
        glowEffect.stopGlow();
        coinButton.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public void setDeActive()
    {
        coinButton.interactable = false;
        hideHighLight();
    }

    public void setActive()
    {
        coinButton.interactable = true;
        if (gameData.coinValue == coinValue)
        {
            showHighLight();
        }
    }
}
