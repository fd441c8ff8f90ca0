/*
 * Sets up the CanvasScaler once, at Awake, to scale with screen size against referenceResolution,
 * and picks the width/height match from the screen's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class DynamicCanvasScaler : MonoBehaviour
{
    [Header("Reference")]
    public Vector2 referenceResolution = new Vector2(1366, 768);

    [Header("Aspect Ratios")]
    [Tooltip("Typical phone landscape (16:9)")]
    public float phoneAspect = 16f / 9f;
    [Tooltip("Typical tablet landscape (4:3)")]
    public float tabletAspect = 4f / 3f;

    [Header("Match Values")]
    public float phoneMatch = 1f;
    public float tabletMatch = 0.5f;


    void Awake()
    {
        CanvasScaler scaler = GetComponent<CanvasScaler>();

        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = referenceResolution;
        scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;

        // The aspect is read only here, so a resolution or orientation change after load does not
        // pick the match again.
        float currentAspect = (float)Screen.width / Screen.height;

        // Interpolation ratio between phone & tablet
        float t = Mathf.InverseLerp(tabletAspect, phoneAspect, currentAspect);

        // Custom logic (you can modify)
        float finalMatch = 1f;
        // With the defaults, a 1.6 aspect (16:10) falls between 1.333 and 1.778 and gets
        // tabletMatch 0.5. A 2.0 aspect gets phoneMatch 1. Anything narrower than 4:3 keeps 1.
        if(currentAspect >= tabletAspect && currentAspect < phoneAspect)
        {
            finalMatch = tabletMatch;
        }
        else if(currentAspect >= phoneAspect)
        {
            finalMatch = phoneMatch;
        }

        scaler.matchWidthOrHeight = finalMatch;

        Debug.Log($"Resolution: {Screen.width}x{Screen.height}");
        Debug.Log($"Aspect: {currentAspect:F3}");
        Debug.Log($"Match: {scaler.matchWidthOrHeight:F2}");
    }
}
