/*
 * A chip button whose glow marks it as selected. Selecting it writes its coinValue into gameData,
 * and setActive and setDeActive turn both clicking and the glow animation on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitliCoinButton : MonoBehaviour
{
    public Image glowImage;
    public int coinValue;
    public Button coinButton;

    public Animator glowAnimator;

    void Awake()
    {
        glowImage.enabled = false;
    }

    public void SetSelected(bool selected)
    {
        glowImage.enabled = selected;

        if (selected)
        {
            // Deselecting leaves gameData.coinValue unchanged; only a selection overwrites it.
            gameData.coinValue = coinValue;
            Debug.Log("Selected Coin: " + gameData.coinValue);
        }
    }

    public void setDeActive() {
        coinButton.interactable = false;
        glowAnimator.enabled = false;
    }
    public void setActive() {
        coinButton.interactable = true;
        glowAnimator.enabled = true;
    }
}
