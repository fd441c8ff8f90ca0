/*
 * Shows one past result as the number text on a colour sprite. colorBase index 0 is used for
 * black, 1 for zero and 2 for red. A WinNo of -1 marks an empty slot, blanking the text and
 * showing sprite 0.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class funrouletteEuHistoryBox : MonoBehaviour
{
    public TMP_Text winNoTxt;
    public Sprite[] colorBase;
    public Image baseImage;

    int[] blackNo = { 2, 4, 6, 8, 10, 11, 13, 15, 17, 20, 22, 24, 26, 28, 29, 31, 33, 35 };
    int[] redNo = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };
    private void Awake()
    {
        winNoTxt.text = "";
        baseImage.sprite = colorBase[0];
    }
    void Start()
    {
        
    }
    public void setHistory(int WinNo, int Bonus)
    {
        if (WinNo != -1)
        {
            winNoTxt.text = WinNo.ToString();
            if (WinNo == 0)
            {
                baseImage.sprite = colorBase[1];
            }
            else if (System.Array.Exists(blackNo, x => x == WinNo))
            {
                baseImage.sprite = colorBase[0];
            }
            else if (System.Array.Exists(redNo, x => x == WinNo))
            {
                baseImage.sprite = colorBase[2];
            }
        }
        else
        {
            winNoTxt.text = "";
            baseImage.sprite = colorBase[0];
        }
    }
}
