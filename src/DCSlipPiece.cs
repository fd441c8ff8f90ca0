/*
 * Writes one slip line: the play number is padded to two digits for Double bets and left unpadded
 * otherwise, and the stake and payout are rounded to whole numbers.
 */
using UnityEngine;
using TMPro;

public class DCSlipPiece : MonoBehaviour
{
    public TMP_Text playNoText;
    public TMP_Text playAmountText;
    public TMP_Text winAmountText;

    public void SetData(DCSlipData data,string betType)
    {

		if(betType == "Double"){
        	playNoText.text = data.playNo.ToString("00");
		}else{
			playNoText.text = data.playNo.ToString("0");
		}
        playAmountText.text = data.playAmount.ToString("0");
        winAmountText.text = data.winAmount.ToString("0");
    }
}
