/*
 * Shows the winning symbol on a board. The board is hidden on Awake, showCurrentWinSymbol sets
 * sprites[winNo] and reveals it, and hideWinNumberBoard hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class winNumberboxController : MonoBehaviour
{
    public Image board;
    public Sprite[] sprites;
    void Awake()
    {
        gameObject.SetActive(false);
    }

    void Start()
    {

    }

    /// <summary>
    /// winNo must be a valid index into sprites.
    /// </summary>
    public void showCurrentWinSymbol(int winNo){
        board.sprite=sprites[winNo];
        gameObject.SetActive(true);
    }

    public void hideWinNumberBoard(){
        gameObject.SetActive(false);
    }
}
