/*
 * Shows one past winning number in a history slot, colored by its roulette color. It shows 37 as
 * 00 and treats -1 as an empty slot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AmericanFunRltHistoryBox : MonoBehaviour
{
    private int[] blackNo = {2, 4, 6, 8, 10, 11, 13, 15, 17, 20, 22, 24, 26, 28, 29, 31, 33, 35};
    private int[] redNo = {1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36};

    public TMP_Text winNoTxt;

    private void Awake()
    {
        winNoTxt.text = "";
    }

    void Start()
    {
        
    }

    
    public void setHistory(int WinNo,int Bonus)
    {
        if (WinNo != -1)
        {
            winNoTxt.text = WinNo + "";
            
            // A number that is not 0 or 37 and is in neither list keeps the text color from the
            // previous call.
            if (WinNo == 0)
            {
                winNoTxt.color = Color.green;
            }
            else  if (WinNo == 37)
            {
                winNoTxt.color = Color.green;
                winNoTxt.text = "00";
            }
            else if(System.Array.Exists(blackNo, x => x == WinNo))
            {
                winNoTxt.color = Color.white;
            }
            else if(System.Array.Exists(redNo, x => x == WinNo))
            {
                winNoTxt.color = Color.red;
            }
        }
        else 
        {
            // The color is reset to white so a later number starts from a known color.
            winNoTxt.text = "";
            winNoTxt.color = Color.white;
        }
    }
}
