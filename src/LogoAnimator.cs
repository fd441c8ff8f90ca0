/*
 * Animates a UI logo in two phases driven from Update. During the intro it fades the CanvasGroup
 * in and grows the logo from startScale to endScale along a smoothstep curve, then switches
 * permanently to an idle phase. The idle phase holds still for idleStartDelay. After that it adds
 * a sine pulse to the scale and a sine vertical float to the position, with both amplitudes ramped
 * in over idleBlendDuration. The rest position and final scale are captured once in Awake, and
 * every frame rewrites scale and position from them.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class LogoAnimator : MonoBehaviour
{
    [Header("References")]
    public RectTransform logo;

    [Header("Intro")]
    public float introDuration = 2f;

    public float startScale = 0.85f;

    public float endScale = 1f;

    [Header("After Intro")]
    public float idleStartDelay = 0.25f;

    public float idleBlendDuration = 0.8f;

    [Header("Pulse")]
    public bool enablePulse = true;

    public float pulseSpeed = 2f;

    public float pulseAmount = 0.02f;

    [Header("Float")]
    public bool enableFloat = true;

    public float floatSpeed = 1.2f;

    public float floatDistance = 8f;

    private CanvasGroup canvasGroup;

    private Vector3 finalScale;

    /// <summary>
    /// The anchored position at Awake; float offsets are always added to this, so they never
    /// accumulate.
    /// </summary>
    private Vector2 startPosition;

    private float introTimer;

    private float idleTimer;

    private bool introFinished;

    void Awake()
    {
        canvasGroup =
            GetComponent<CanvasGroup>();

        // Falls back to this object's own RectTransform when no logo is assigned.
        if (logo == null)
            logo =
                GetComponent<RectTransform>();

        startPosition =
            logo.anchoredPosition;

        finalScale =
            Vector3.one * endScale;

        logo.localScale =
            Vector3.one * startScale;

        logo.anchoredPosition =
            startPosition;

        canvasGroup.alpha = 0;

        introTimer = 0;

        idleTimer = 0;

        introFinished = false;
    }

    void Update()
    {
        if (!introFinished)
        {
            PlayIntro();
        }
        else
        {
            PlayIdle();
        }
    }

    void PlayIntro()
    {
        introTimer += Time.deltaTime;

        // Example: with introDuration 2, after 1 second the ratio is 0.5, smoothstep gives 0.5,
        // alpha is 0.5 and scale is 0.925.
        float lerpValue =
            Mathf.Clamp01(
                introTimer / introDuration
            );

        float smooth =
            Mathf.SmoothStep(
                0,
                1,
                lerpValue
            );

        canvasGroup.alpha = smooth;

        float currentScale =
            Mathf.Lerp(
                startScale,
                endScale,
                smooth
            );

        logo.localScale =
            Vector3.one * currentScale;

        logo.anchoredPosition =
            startPosition;

        // Snaps to exact final values and restarts the idle clock for PlayIdle.
        if (lerpValue >= 1f)
        {
            logo.localScale = finalScale;

            logo.anchoredPosition =
                startPosition;

            canvasGroup.alpha = 1;

            introFinished = true;

            idleTimer = 0;
        }
    }

    void PlayIdle()
    {
        idleTimer += Time.deltaTime;

        if (idleTimer < idleStartDelay)
        {
            logo.localScale = finalScale;

            logo.anchoredPosition =
                startPosition;

            return;
        }

        float activeTime =
            idleTimer - idleStartDelay;

        float blendValue =
            Mathf.Clamp01(
                activeTime /
                idleBlendDuration
            );

        // Smoothing the ramp lets the pulse and float grow from zero amplitude instead of starting
        // at full swing.
        blendValue =
            Mathf.SmoothStep(
                0,
                1,
                blendValue
            );

        float pulseOffset = 0f;

        if (enablePulse)
        {
            // With the default settings and a blend of 1, the scale swings between 0.98 and 1.02
            // of endScale.
            pulseOffset =
                Mathf.Sin(
                    activeTime * pulseSpeed
                )
                * pulseAmount
                * blendValue;
        }

        float pulseScale =
            1f + pulseOffset;

        logo.localScale =
            finalScale * pulseScale;

        Vector2 targetPosition =
            startPosition;

        if (enableFloat)
        {
            float floatOffset =
                Mathf.Sin(
                    activeTime * floatSpeed
                )
                * floatDistance
                * blendValue;

            targetPosition.y += floatOffset;
        }

        logo.anchoredPosition =
            targetPosition;
    }
}
