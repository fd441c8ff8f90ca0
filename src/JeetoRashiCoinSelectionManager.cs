/*
 * Keeps a single chip selected. Start clears every coin and selects coins[0], and SelectCoin
 * unselects the previous coin before selecting the new one and plays the chip sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class JeetoRashiCoinSelectionManager : MonoBehaviour
{
    public JeetoRashiCoin[] coins;

    JeetoRashiCoin curreentCoin;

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
        // coins must hold at least one element.
        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }

    public void SelectCoin(JeetoRashiCoin coin)
    {
        if (curreentCoin != null)
            curreentCoin.SetSelected(false);

        curreentCoin = coin;
        curreentCoin.SetSelected(true);

          AudioManager.Instance.S2WPro_PlayChipSelectionSound();
    }
}
