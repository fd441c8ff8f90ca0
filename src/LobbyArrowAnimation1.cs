/*
 * Plays an endless sideways-and-pop DOTween loop on a UI arrow, with no alpha fade. OnEnable
 * re-reads the RectTransform and its current anchored position each time, then builds the
 * sequence. OnDisable kills it and restores that position and unit scale, so the next OnEnable
 * reads the position the arrow had before it animated.
 */
using UnityEngine;
using DG.Tweening;

public class LobbyArrowAnimation1 : MonoBehaviour
{
    public bool isRightArrow = true;

    public float moveDistance = 12f;
    public float duration = 0.7f;

    public float scaleAmount = 1.08f; // very subtle

    private RectTransform rectTransform;
    private Vector2 originalPosition;
    private Sequence arrowSequence;

    private void OnEnable()
    {
        rectTransform = GetComponent<RectTransform>();
        originalPosition = rectTransform.anchoredPosition;
        StartAnimation();
    }

    private void StartAnimation()
    {
        // Kill old tween
        arrowSequence?.Kill();

        // Reset state
        rectTransform.anchoredPosition = originalPosition;
        rectTransform.localScale = Vector3.one;

        // With the defaults a right arrow moves to x+12 over 0.7 s and back over 0.7 s. That makes
        // a 1.4 s cycle that ends where it began, so each restart of the loop is seamless.
        float direction = isRightArrow ? 1f : -1f;

        arrowSequence = DOTween.Sequence();

        // Move outward + slight pop
        arrowSequence.Append(
            rectTransform
                .DOAnchorPosX(
                    originalPosition.x + moveDistance * direction,
                    duration
                )
                .SetEase(Ease.InOutSine)
        );

        arrowSequence.Join(
            rectTransform
                .DOScale(scaleAmount, duration)
                .SetEase(Ease.InOutSine)
        );

        // Return to original + scale down
        arrowSequence.Append(
            rectTransform
                .DOAnchorPosX(
                    originalPosition.x,
                    duration
                )
                .SetEase(Ease.InOutSine)
        );

        arrowSequence.Join(
            rectTransform
                .DOScale(1f, duration)
                .SetEase(Ease.InOutSine)
        );

        // Infinite loop
        arrowSequence.SetLoops(-1);
    }

    private void OnDisable()
    {
        arrowSequence?.Kill();

        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = originalPosition;
            rectTransform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Only kills the tween; the pose is restored by OnDisable, which Unity calls before OnDestroy
    /// on an enabled object.
    /// </summary>
    private void OnDestroy()
    {
        arrowSequence?.Kill();
    }
}
