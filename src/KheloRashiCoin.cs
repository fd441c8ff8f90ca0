/*
 * One selectable chip. Its highlight is a glow plus an enlarged button, and selecting it writes
 * its value to gameData.coinValue, the shared current chip value.
 */
using UnityEngine;
using UnityEngine.UI;

public class KheloRashiCoin : MonoBehaviour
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
        // A chip that is selected but not interactable stays unhighlighted, yet its value is still
        // written below.
        if (selected && coinButton.interactable == true)
        {
            showHighLight();
        }
        else
        {
            hideHighLight();
        }

        if (selected == true)
        {
            gameData.coinValue = coinValue;
        }
    }

    void showHighLight()
    {
        glowEffect.startGlow();
        coinButton.transform.localScale = new Vector3(1.4f, 1.2f, 1.0f);
    }
    void hideHighLight()
    {
        glowEffect.stopGlow();
        coinButton.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    public void setDeActive()
    {
        coinButton.interactable = false;
        hideHighLight();
    }
    public void setActive()
    {
        coinButton.interactable = true;
        // Brings the highlight back when the re-enabled chip holds the currently chosen value.
        if (gameData.coinValue == coinValue)
        {
            showHighLight();
        }
        
    }


}
