/*
 * Keeps one chip selected at a time. Start makes the first coin the default, and SelectCoin moves
 * the glow and the gameData.coinValue to the clicked coin and plays the chip sound.
 */
using UnityEngine;

public class DCCoinSelectionManager : MonoBehaviour
{
    public DCCoin[] coins;
    private DCCoin curreentCoin;

    void Start()
    {
	   setDefaultCoin();
    }

	public void setDefaultCoin()
	{
		// Deselect all initially
        foreach (var coin in coins)
        {
            coin.SetSelected(false);
        }
		
		 // There must be at least one coin, since an empty array throws here.
		 curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
		
		
	}

    public void SelectCoin(DCCoin coin)
    {
        // Deselect all
        if (curreentCoin != null)
        {
            curreentCoin.SetSelected(false);
        }

        // Select the clicked one
        curreentCoin = coin;
        curreentCoin.SetSelected(true);
		
		AudioManager.Instance.S2WPro_PlayChipSelectionSound();
    }
}
