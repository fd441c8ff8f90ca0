/*
 * Clicks on the Image on this object pass through pixels whose alpha is below alphahitIntensity.
 */
using UnityEngine;
using UnityEngine.UI;
public class AlphaHitTest : MonoBehaviour
{
    public float alphahitIntensity;
    void Awake()
    {
        Image image = GetComponent<Image>();
        image.alphaHitTestMinimumThreshold = alphahitIntensity;
    }
}
