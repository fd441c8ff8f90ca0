/*
 * A chip button. Selecting it shows its glow and writes coinValue into gameData.coinValue.
 * Deselecting it leaves that shared value unchanged. setActive and setDeActive toggle clicking and
 * the glow animation together.
 */
using UnityEngine;
using UnityEngine.UI;

public class duskadamCoinButton : MonoBehaviour
{
    public Image glowImage;
    public int coinValue;
    public Button coinButton;
    public Animator glowAnimator;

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
            Debug.Log("Selected Coin: " + gameData.coinValue.ToString());
        }
    }
    public void setDeActive()
    {
        coinButton.interactable = false;
        glowAnimator.enabled = false;
    }
    public void setActive()
    {
        coinButton.interactable = true;
        glowAnimator.enabled = true;
    }
}
