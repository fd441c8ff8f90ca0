/*
 * Hides the coin's own GameObject when StopAnim is called.
 */
using UnityEngine;

public class rouletteCoinFlyAnim : MonoBehaviour
{
    public void StopAnim()
    {
        gameObject.SetActive(false);
    }
}
