/*
 * Slides a lobby submenu in from the right over a blocker. Any open password window is closed
 * first. Hiding turns the menu and the blocker off at once, with no animation.
 */
using DG.Tweening;
using UnityEngine;

public class lobbySubmenu : MonoBehaviour
{
    public GameObject subMenuBlocker;
    public GameObject subMenu;

    public RectTransform subMenuTransform;
    private Vector2 subMenuPos;

    public GameObject passwordWindow;
    public passwordChanger passwordChangerClass;

    private Vector2 submenuPos;
    // Start is called before the first frame update
    void Start()
    {
        // The position set in the editor is saved as the resting spot that the menu slides back
        // to.
        subMenuPos = subMenuTransform.anchoredPosition;

        subMenu.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void showLobbySubMenu()
    {
        if (passwordWindow.activeSelf == true)
        {
            passwordChangerClass.ClosePasswordWindow();
        }
        subMenuBlocker.SetActive(true);
        subMenu.SetActive(true);
        
        // The menu starts at x 260, keeping its saved y, and moves to the resting spot over 0.2
        // seconds.
        subMenuTransform.anchoredPosition = new Vector2(260f, subMenuPos.y);

        subMenuTransform.DOAnchorPos(subMenuPos, .2f);
        
    }

    public void hideLobbySubMenu()
    {

        subMenuBlocker.SetActive(false);
        subMenu.SetActive(false);
    }
}
