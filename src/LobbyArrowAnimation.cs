/*
 * Runs an endless DOTween pulse on a UI arrow: each cycle slides it sideways by moveDistance,
 * scales it up and fades it toward glowAlpha, then eases everything back. Awake caches the
 * RectTransform, the optional Image and the resting anchored position. OnEnable builds a fresh
 * sequence from that resting state. OnDisable or OnDestroy kill it and put position, scale and
 * alpha back, so a re-enabled arrow starts again from the same pose.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LobbyArrowAnimation : MonoBehaviour
{
    [Header("Direction")]
    public bool isRightArrow = true;

    [Header("Movement")]
    public float moveDistance = 12f;
    public float moveDuration = 0.65f;

    [Header("Scale")]
    public float scaleAmount = 1.08f;

    [Header("Glow")]
    public float glowAlpha = 1f;
    public float normalAlpha = 0.65f;


    private RectTransform rectTransform;
    private Image arrowImage;
    /// <summary>
    /// Captured once in Awake; every reset and both halves of the loop use this value, so moving
    /// the arrow after Awake does not change where it comes to rest.
    /// </summary>
    private Vector2 originalPosition;
    private Sequence arrowSequence;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        arrowImage = GetComponent<Image>();
        originalPosition = rectTransform.anchoredPosition;
    }

    private void OnEnable()
    {
        StartArrowAnimation();
    }

    private void StartArrowAnimation()
    {
        // Kill existing tween
        arrowSequence?.Kill();

        // Reset state
        rectTransform.anchoredPosition = originalPosition;
        rectTransform.localScale = Vector3.one;

        // The Image is optional; without it the arrow only moves and scales, and no fade is added
        // to the sequence.
        if (arrowImage != null)
        {
            Color c = arrowImage.color;
            c.a = normalAlpha;
            arrowImage.color = c;
        }

        // Sign applied to moveDistance: with the defaults a right arrow travels to x+12 and a left
        // arrow to x-12.
        float direction = isRightArrow ? 1f : -1f;

        // Animation sequence
        arrowSequence = DOTween.Sequence();

        // 1. Move outward + scale + glow in
        arrowSequence.Append(
            rectTransform
                .DOAnchorPosX(
                    originalPosition.x + moveDistance * direction,
                    moveDuration
                )
                .SetEase(Ease.InOutSine)
        );

        // Join runs with the move just appended, so position, scale and fade share one
        // moveDuration; a full cycle is two halves, 1.3 s with the defaults.
        arrowSequence.Join(
            rectTransform
                .DOScale(scaleAmount, moveDuration)
                .SetEase(Ease.InOutSine)
        );

        if (arrowImage != null)
        {
            arrowSequence.Join(
                arrowImage
                    .DOFade(glowAlpha, moveDuration)
                    .SetEase(Ease.InOutSine)
            );
        }

        // 2. Return to original + scale + glow out
        arrowSequence.Append(
            rectTransform
                .DOAnchorPosX(
                    originalPosition.x,
                    moveDuration
                )
                .SetEase(Ease.InOutSine)
        );

        arrowSequence.Join(
            rectTransform
                .DOScale(1f, moveDuration)
                .SetEase(Ease.InOutSine)
        );

        if (arrowImage != null)
        {
            arrowSequence.Join(
                arrowImage
                    .DOFade(normalAlpha, moveDuration)
                    .SetEase(Ease.InOutSine)
            );
        }

        // Perfect loop with glow sync
        arrowSequence.SetLoops(-1);
    }

    private void OnDisable()
    {
        StopArrowAnimation();
    }

    private void OnDestroy()
    {
        StopArrowAnimation();
    }

    /// <summary>
    /// Shared by OnDisable and OnDestroy. It kills the sequence before restoring, so the sequence
    /// cannot overwrite the restored position, scale and alpha on its next update.
    /// </summary>
    private void StopArrowAnimation()
    {
        arrowSequence?.Kill();

        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = originalPosition;
            rectTransform.localScale = Vector3.one;
        }

        if (arrowImage != null)
        {
            Color c = arrowImage.color;
            c.a = normalAlpha;
            arrowImage.color = c;
        }
    }
}
