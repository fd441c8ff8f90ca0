/*
 * A clickable chip that reports its fixed value to the manager's CoinSelected, but only after
 * setActive has enabled it. setDeActive blocks clicks again and dims the coin and glow images to
 * half alpha. Awake hides the chip glow object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Chip : MonoBehaviour, IPointerClickHandler
{
    public int chipVal;
    public GameObject chipGlow;

    public Image coinImg;
    public Image glowImg;

    bool active;
    public funtargetGreen manager;

    private void Awake()
    {
        chipGlow.SetActive(false);
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!active)
            return;

        manager.CoinSelected(chipVal);
    }
    public void setActive()
    {
        active = true;

        // Color is a struct, so a copy is edited and then assigned back.
        Color c = coinImg.color;
        c.a = 1;
        coinImg.color = c;

        Color d = glowImg.color;
        d.a = 1;
        glowImg.color = d;
    }
    public void setDeActive()
    {
        active = false;

        Color c = coinImg.color;
        c.a = .5f;
        coinImg.color = c;

        Color d = glowImg.color;
        d.a = .5f;
        glowImg.color = d;
    }
}
