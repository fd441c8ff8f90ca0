/*
 * A selectable chip: selecting it lights its glow and writes its coinValue to gameData.coinValue,
 * and setActive and setDeActive toggle whether its button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteCoin : MonoBehaviour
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
        // Deselecting only hides the glow; gameData.coinValue keeps the last selected value.
        glowImage.enabled = selected;

        if(selected == true){

            gameData.coinValue = coinValue;
            Debug.Log("Selected Coin: "+gameData.coinValue);

        }
    }

    public void setDeActive(){

        coinButton.interactable = false;

    }

    public void setActive(){

        coinButton.interactable = true;

    }
}
