/*
 * Keeps one chip selected at a time: Start deselects all and picks the first entry, and SelectCoin
 * moves the selection and plays a sound. coins must not be empty, and reselecting the current chip
 * still plays the sound.
 */
using UnityEngine;

public class ABCoinSelectionManager : MonoBehaviour
{
    public ABCoin[] coins;
    private ABCoin curreentCoin;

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

    public void SelectCoin(ABCoin coin)
    {
        if (curreentCoin != null)
            curreentCoin.SetSelected(false);

        curreentCoin = coin;
        curreentCoin.SetSelected(true);
        AudioManager.Instance.FunGreen_PlayChipSelection();
    }
}
