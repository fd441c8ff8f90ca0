using UnityEngine;

public class LC1CoinSelectionManager : MonoBehaviour
{
    public LC1Coin[] coins;          // assign in Inspector
    private LC1Coin curreentCoin; // reference to currently selected coin

    void Start()
    {
        // Initialize all coins to unhighlighted
        setDefaultCoin();
    }

    /// <summary>
    /// coins must not be empty, or coins[0] throws. Afterwards gameData.coinValue equals
    /// coins[0].coinValue.
    /// </summary>
    public void setDefaultCoin()
    {
        for (int i = 0; i < coins.Length; i++)
        {
            coins[i].SetSelected(false);
        }

        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }

    /// <summary>
    /// Call this method when a coin's button is clicked.
    /// </summary>
    public void SelectCoin(LC1Coin coin)
    {
        // Unhighlight the previously selected coin
        if (curreentCoin != null)
        {
            curreentCoin.SetSelected(false);
        }

        // Highlight the newly selected coin
        curreentCoin = coin;
        // Selecting the coin that is already current deselects it and reselects it, so it stays
        // highlighted.
        curreentCoin.SetSelected(true);

        AudioManager.Instance.S2WPro_PlayChipSelectionSound();
    }
}
