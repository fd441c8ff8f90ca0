/*
 * Keeps one coin selected at a time by deselecting the previous coin before selecting the new one.
 * setDefaultCoin runs at Start and from S2WPro, clears every glow and picks coins[0], so the array
 * must not be empty.
 */
using UnityEngine;

public class S2WProCoinSelectionManager : MonoBehaviour
{
    public S2WProCoin[] coins;

    private S2WProCoin curreentCoin;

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
        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }

    public void SelectCoin(S2WProCoin coin)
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
