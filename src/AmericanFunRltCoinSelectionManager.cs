/*
 * Keeps one chip selected at a time, starting with the first entry in coins, so gameData.coinValue
 * follows the highlighted chip.
 */
using UnityEngine;

public class AmericanFunRltCoinSelectionManager : MonoBehaviour
{
    public AmericanFunRltCoinButton[] coins;
  private AmericanFunRltCoinButton curreentCoin;
    void Start()
    {
        setDefaultCoin();
    }

    public void setDefaultCoin()
    {
        for (int i = 0; i < coins.Length; i++)
            coins[i].SetSelected(false);
        
        // Needs at least one coin; an empty array throws here.
        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }
    public void SelectCoin(AmericanFunRltCoinButton coin)
    {
        // Deselect runs before select, so picking the current chip again leaves it selected.
        if (curreentCoin != null)
            curreentCoin.SetSelected(false);

        curreentCoin = coin;
        curreentCoin.SetSelected(true);
        
        AudioManager.Instance.FunGreen_PlayChipSelection();
    }
}
