/*
 * Hides its GameObject when the scene starts and whenever StopCoinFlowAnim is called.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CoinFlowAnim : MonoBehaviour
{
    void Start()
    {
        this.gameObject.SetActive(false);
    }

    public void StopCoinFlowAnim()
    {
        this.gameObject.SetActive(false);
    }
}
