/*
 * Rebuilds three bet-history lists from bet buttons: it clears every content child, then adds one
 * prefab item for each button whose DCBetPos holds a positive bet. Andar and Bahar share one loop
 * bounded by AndarBetBtns.Length, so BaharBetBtns must be at least that long. Double bets use
 * their own loop and prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class DCWheelPanelHistory : MonoBehaviour
{
    public Transform AndarContent;
    public Transform BaharContent;
    public Transform DoubleContent;
    public GameObject BetSingleHistoryPrefab;
    public GameObject BetDoubleHistoryPrefab;
    public void showHistory(Button[] AndarBetBtns, Button[] BaharBetBtns, Button[] DoubleBetBtns)
    {
        RemoveAllHistoryItems();

        for (int i = 0; i < AndarBetBtns.Length; i++)
        {
            DCBetPos AndarBtn = AndarBetBtns[i].GetComponent<DCBetPos>();
            // The button index i is passed, not the item's list position, so indexes stay correct
            // when skipped zero bets leave gaps.
            if (AndarBtn.BetVal > 0)
                Instantiate(BetSingleHistoryPrefab, AndarContent).GetComponent<DCBetHisItem>().setValues(i, AndarBtn.BetVal);
            DCBetPos BaharBtn = BaharBetBtns[i].GetComponent<DCBetPos>();
            if (BaharBtn.BetVal > 0)
                Instantiate(BetSingleHistoryPrefab, BaharContent).GetComponent<DCBetHisItem>().setValues(i, BaharBtn.BetVal);

        }
        for (int i = 0; i < DoubleBetBtns.Length; i++)
        {
            DCBetPos DoubleBtn = DoubleBetBtns[i].GetComponent<DCBetPos>();
            if (DoubleBtn.BetVal > 0)
                Instantiate(BetDoubleHistoryPrefab, DoubleContent).GetComponent<DCBetHisItem>().setValues(i, DoubleBtn.BetVal);

        }

    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so old items still count as children until
    /// then.
    /// </summary>
    public void RemoveAllHistoryItems()
    {
        foreach (Transform item in AndarContent)
        {
            Destroy(item.gameObject);
        }
        foreach (Transform item in BaharContent)
        {
            Destroy(item.gameObject);
        }
        foreach (Transform item in DoubleContent)
        {
            Destroy(item.gameObject);
        }
    }
}
