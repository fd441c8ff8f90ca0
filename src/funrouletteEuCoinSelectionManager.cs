using UnityEngine;

public class funrouletteEuCoinSelectionManager : MonoBehaviour
{
    public funrouletteEuCoinButton[] coins;

    funrouletteEuCoinButton curreentCoin;
    void Start()
    {
        setDefaultCoin();
    }
    /// <summary>
    /// Clears every glow, then selects coins[0], so the array needs at least one coin.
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
    /// Only the previous coin is deselected, then the chip sound plays.
    /// </summary>
    public void SelectCoin(funrouletteEuCoinButton coin)
    {
        // Sirf current coin ko deselect karo
        if (curreentCoin != null)
        {
            curreentCoin.SetSelected(false);
        }

        // Current coin update karo
        curreentCoin = coin;

        // Sirf new coin ko hi select karo
        curreentCoin.SetSelected(true);
        AudioManager.Instance.FunGreen_PlayChipSelection();
    }
}
