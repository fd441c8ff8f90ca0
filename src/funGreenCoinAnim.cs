/*
 * Shows or hides the coin animation object and enables or disables its Animator together, starting
 * hidden.
 */
using UnityEngine;

public class funGreenCoinAnim : MonoBehaviour
{
    public GameObject coinAnimImg;

    public Animator coinAnimator;

    void Start()
    {
        coinAnimImg.SetActive(false);
        coinAnimator.enabled = false;
    }

    public void startCoinAnim()
    {
        coinAnimImg.SetActive(true);
        coinAnimator.enabled = true;
    }

    public void stopCoinAnim()
    {
        coinAnimImg.SetActive(false);
        coinAnimator.enabled = false;
    }
}
