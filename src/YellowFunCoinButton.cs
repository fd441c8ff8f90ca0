/*
 * A single chip button: selecting it swaps its sprite, scales it to 1.3 times size and writes its
 * coinValue into the shared gameData.coinValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class YellowFunCoinButton : MonoBehaviour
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

        // Deselecting does not clear gameData.coinValue; the next coin that is selected overwrites
        // it.
        if (selected)
        {
            gameData.coinValue = coinValue;

            Debug.Log("Selected Coin: " + gameData.coinValue);

            coinButton.transform.localScale = Vector3.one * 1.3f;
        }
        else
        {
            coinButton.transform.localScale = Vector3.one;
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
