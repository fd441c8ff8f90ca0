/*
 * Hides the marker's own GameObject when StopHighlightAnim is called.
 */
using UnityEngine;

public class funrouletteEuWinMarker : MonoBehaviour
{
    public void StopHighlightAnim()
    {
        gameObject.SetActive(false);
    }
}
