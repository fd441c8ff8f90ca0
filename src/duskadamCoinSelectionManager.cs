/*
 * Keeps one coin selected at a time, so gameData.coinValue follows the latest pick. Start
 * deselects every coin and selects the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class duskadamCoinSelectionManager : MonoBehaviour
{
    public duskadamCoinButton[] coins;

    private duskadamCoinButton curreentCoin;

    private void Start()
    {
        setDefaultCoin();
    }

    public void setDefaultCoin()
    {
        for (int i = 0; i < coins.Length; i++)
        {
            coins[i].SetSelected(false);
        }

        // coins must have at least one entry.
        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }

    public void SelectCoin(duskadamCoinButton coin)
    {
        if (curreentCoin != null)
            curreentCoin.SetSelected(false);
        curreentCoin = coin;
        curreentCoin.SetSelected(true);

         // The chip sound plays on selections made here, not on the default selection.
         AudioManager.Instance.FunGreen_PlayChipSelection();
    }
}
