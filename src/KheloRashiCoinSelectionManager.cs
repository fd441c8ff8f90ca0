/*
 * Keeps one chip selected at a time. setDefaultCoin clears every chip and picks coins[0], so the
 * array must not be empty. SelectCoin deselects the previous chip, selects the new one and plays
 * the selection sound.
 */
using UnityEngine;

public class KheloRashiCoinSelectionManager : MonoBehaviour
{
    public KheloRashiCoin[] coins;

    private KheloRashiCoin curreentCoin;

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
        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }

    public void SelectCoin(KheloRashiCoin coin)
    {
        if (curreentCoin != null)
        {
            curreentCoin.SetSelected(false);
        }

        curreentCoin = coin;
        curreentCoin.SetSelected(true);
        AudioManager.Instance.S2WPro_PlayChipSelectionSound();
    }
}
