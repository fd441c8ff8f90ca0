/*
 * Tracks the selected chip. setDefaultCoin clears every chip and selects the first; SelectCoin
 * moves the selection from the current chip to the given one and plays the chip sound.
 */
using UnityEngine;

public class TitliCoinSelectionManager : MonoBehaviour
{
    public TitliCoinButton[] coins;
    private TitliCoinButton curreentCoin;

    // Start is called before the first frame update
    void Start()
    {
        setDefaultCoin();
    }

    public void setDefaultCoin() {
        for (int i = 0; i < coins.Length; i++)
        {
            coins[i].SetSelected(false);
        }

        // coins must contain at least one element.
        curreentCoin = coins[0];
        curreentCoin.SetSelected(true);
    }

    public void SelectCoin(TitliCoinButton coin)
    {
        if (curreentCoin != null)
        {
            curreentCoin.SetSelected(false);
        }

        // Selecting the current chip again deselects and then reselects it, so it stays selected.
        curreentCoin = coin;
        curreentCoin.SetSelected(true);

        AudioManager.Instance.FunGreen_PlayChipSelection();
    }
}
