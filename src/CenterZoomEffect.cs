using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales each item by its horizontal offset from the viewport centre. With the defaults, an item
/// 150 px away gets t 0.5 and scale 1.0. At 300 px or more it stays at minScale.
/// </summary>
public class CenterZoomEffect : MonoBehaviour
{
    public ScrollRect scrollRect;
    public RectTransform viewport; // Usually scrollRect.viewport
    public RectTransform[] items;

    public float minScale = 0.8f;
    public float maxScale = 1.2f;
    public float zoomDistance = 300f; // Distance from center to reach min scale

    void Update()
    {
        Vector3 viewportCenter = viewport.position;

        foreach (RectTransform item in items)
        {
            // Convert item center position to local viewport coordinates
            Vector3 localPos = viewport.InverseTransformPoint(item.position);

            // Distance from center in X, measured from the viewport rect's centre whatever its pivot
            float distance = Mathf.Abs(localPos.x - viewport.rect.center.x);

            // Normalize
            float t = Mathf.Clamp01(distance / zoomDistance);

            // Scale: max at center, min at edges
            float scale = Mathf.Lerp(maxScale, minScale, t);

            item.localScale = Vector3.one * scale;
        }
    }
}
