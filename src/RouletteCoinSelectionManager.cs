/*
 * Keeps one chip selected at a time: Start deselects all chips and picks the first, and SelectCoin
 * moves the selection to the given chip and plays the chip-selection sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteCoinSelectionManager : MonoBehaviour
{   
    public RouletteCoin[] coins;

    RouletteCoin curreentCoin;
    // Start is called before the first frame update
    void Start()
    {
        setDefaultCoin();    
    }

    public void setDefaultCoin()
    {
        for (int i = 0; i < coins.Length; i++)
        {
            coins[i].SetSelected(false);
        }

        // Needs coins to be non-empty; the first entry is the default chip.
        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }

    public void SelectCoin(RouletteCoin coin)
    {
        if (curreentCoin != null)
        {
            curreentCoin.SetSelected(false);
        }

        curreentCoin = coin;
        curreentCoin.SetSelected(true);

        AudioManager.Instance.FunGreen_PlayChipSelection();
    }

}
