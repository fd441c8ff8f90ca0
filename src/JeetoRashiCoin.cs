/*
 * A chip button. Selecting it writes its coinValue into gameData.coinValue and, if the button is
 * interactable, enlarges it and starts its glow.
 */
using UnityEngine;
using UnityEngine.UI;

public class JeetoRashiCoin : MonoBehaviour
{
    public CoinGlow glowEffect;
    public int coinValue;

    public Button coinButton;
    void Awake()
    {
        glowEffect.enabled = false;
    }

    /// <summary>
    /// Selecting a non-interactable coin still sets gameData.coinValue but shows no highlight.
    /// </summary>
    public void SetSelected(bool selected)
    {
        if (selected)
        {
            if (coinButton.interactable)
            {
                showHighLight();
            }
            else
            {
                hideHighLight();
            }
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
    void showHighLight()
    {
        glowEffect.startGlow();
        // The X and Y scales differ, so the chip is stretched as well as enlarged.
        coinButton.transform.localScale = new Vector3(1.4f, 1.2f, 1f);
    }
    void hideHighLight()
    {
        glowEffect.stopGlow();
        coinButton.transform.localScale = new Vector3(1f, 1f, 1f);
    }


    public void setDeActive()
    {
        coinButton.interactable = false;
        hideHighLight();
    }

    /// <summary>
    /// The highlight returns only if this coin's value is the one selected globally, which restores
    /// that selection's look.
    /// </summary>
    public void setActive()
    {
        coinButton.interactable = true;
        if (gameData.coinValue == coinValue)
        {
            showHighLight();
        }
    }





}
