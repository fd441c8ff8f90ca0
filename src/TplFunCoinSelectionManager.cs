/*
 * Keeps one chip selected at a time. Start selects the first coin, and SelectCoin moves the glow
 * and the shared coin value to the clicked coin and plays the chip sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class TplFunCoinSelectionManager : MonoBehaviour
{
    public TplFunCoin[] coins;
    private TplFunCoin curreentCoin;
    void Start()
    {
        setDefaultCoin();
    }
    public void setDefaultCoin()
    {
        // Clears every glow first and then selects coins[0], so coins needs at least one entry.
        for (int i = 0; i < coins.Length; i++)
            coins[i].SetSelected(false);
            curreentCoin = coins[0];
            curreentCoin.SetSelected(true);

    }
    public void SelectCoin(TplFunCoin coin)
    {
        if (curreentCoin != null)
            curreentCoin.SetSelected(false);


        curreentCoin = coin;
        curreentCoin.SetSelected(true);

        AudioManager.Instance.TplFun_PlayChipSelectionSound();
    }
}
