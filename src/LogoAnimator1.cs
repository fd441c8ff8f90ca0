/*
 * Fades in and zooms a UI logo along a smoothstep curve over fadeDuration, then on later frames
 * pulses its scale and floats it vertically with sine waves. The idle motions read Time.time, so
 * their phase follows the time since startup rather than starting from zero when the intro ends.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class LogoAnimator1 : MonoBehaviour
{
    [Header("References")]
    public RectTransform logo;

    [Header("Fade")]
    public float fadeDuration = 2f;

    [Header("Zoom")]
    public float startScale = 0.85f;
    public float endScale = 1f;

    [Header("Pulse")]
    public bool enablePulse = true;
    public float pulseSpeed = 2f;
    public float pulseAmount = 0.02f;

    [Header("Float")]
    public bool enableFloat = true;
    public float floatSpeed = 1.2f;
    public float floatDistance = 8f;


    private CanvasGroup canvasGroup;
    /// <summary>
    /// Starts as the intro's start scale and is replaced by the reached end scale when the intro
    /// finishes; the pulse multiplies it.
    /// </summary>
    private Vector3 baseScale;
    private Vector2 startPos;

    private float timer;

    private bool introFinished;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        if (logo == null)
            logo = GetComponent<RectTransform>();

        baseScale = Vector3.one * startScale;
        startPos = logo.anchoredPosition;

        logo.localScale = baseScale;
        canvasGroup.alpha = 0;
    }

    void Update()
    {
        if (!introFinished)
        {
            timer += Time.deltaTime;

            float lerp = Mathf.Clamp01(timer / fadeDuration);

            lerp = Mathf.SmoothStep(0, 1, lerp);

            // Fade In
            canvasGroup.alpha = lerp;

            // Zoom
            logo.localScale =
                Vector3.Lerp(
                    Vector3.one * startScale,
                    Vector3.one * endScale,
                    lerp
                );

            // SmoothStep returns exactly 1 once the clamped ratio reaches 1, so this ends the
            // intro.
            if (lerp >= 1f)
            {
                introFinished = true;
                baseScale = logo.localScale;
            }
        }
        else
        {
            AnimatePulse();
            AnimateFloat();
        }
    }
    void AnimatePulse()
    {
        if (!enablePulse)
            return;

        // Example: a pulseAmount of 0.02 keeps the factor between 0.98 and 1.02.
        float pulseValue =
            1f + Mathf.Sin(Time.time * pulseSpeed) * pulseAmount;

        logo.localScale =
            baseScale * pulseValue;
    }

    void AnimateFloat()
    {
        if (!enableFloat)
            return;

        Vector2 pos = startPos;

        pos.y +=
            Mathf.Sin(Time.time * floatSpeed) * floatDistance;

        logo.anchoredPosition = pos;
    }
}
