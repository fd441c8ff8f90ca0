/*
 * Holds a selectable chip. Its glow shows whether it is selected, selecting it writes its value
 * into the shared gameData.coinValue, and its button can be turned on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class DCCoin : MonoBehaviour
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
		if(selected){
			gameData.coinValue = coinValue;
		}
    }

	public void setDeActive(){
		coinButton.interactable = false;
	}
	
	public void setActive(){
		coinButton.interactable = true;
	}
}
