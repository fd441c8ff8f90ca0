/*
 * One tab button of the triple board: Awake writes PosName into its label, SetSelected switches
 * its sprite and visibility, and its button can be locked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TplFunTab : MonoBehaviour
{
    public Button TabButton;
    public string PosName;
    public TMP_Text PosTxt;
    public int TabId;
    public Image buttonImage;
    public Sprite normalSprite;
    public Sprite selectedSprite;
    
    void Awake()
    {
        PosTxt.text =PosName;
    }
    public void SetSelected(bool selected)
    {
        buttonImage.sprite = (selected ? selectedSprite : normalSprite);

        // An unselected tab keeps its colour but gets alpha 0, so its image is fully transparent;
        // selecting the tab restores alpha 1.
        if(!selected)
        {
        Color color = buttonImage.color;
        color.a = 0f;
        buttonImage.color = color;
        }
        else
        {
        Color color = buttonImage.color;
        color.a = 1f;
        buttonImage.color = color;               
        }
    }
    public void setDeActive()
    {
        TabButton.interactable=false;
    }
    public void setActive()
    {
        TabButton.interactable=true;
    }
}
