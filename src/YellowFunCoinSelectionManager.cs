/*
 * Keeps one chip in coins selected at a time, so gameData.coinValue follows whichever chip was
 * chosen last.
 */
using UnityEngine;

public class YellowFunCoinSelectionManager : MonoBehaviour
{
    public YellowFunCoinButton[] coins;
    private YellowFunCoinButton   curreentCoin;

    private void Start()
    {
        setDefaultCoin();
    }

    public void setDefaultCoin()
    {
        for (var i = 0; i < coins.Length; i++)
        {
            coins[i].SetSelected(false);
        }

        // coins must hold at least one button, because the first one becomes the selected chip
        // after every reset.
        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }

    public void SelectCoin(YellowFunCoinButton coin)
    {
        if (curreentCoin != null)
            curreentCoin.SetSelected(false);

        curreentCoin = coin;
        curreentCoin.SetSelected(true);

        AudioManager.Instance.FunGreen_PlayChipSelection();
    }
}
