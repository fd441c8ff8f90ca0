/*
 * Animates this panel between the scale and position it had at load and a zoomed scale and
 * position, showing GreenBg only while zoomed in. StartZooming and StopZooming both go through
 * AnimateTo, which cancels any tween still running so the new one starts from wherever the panel
 * is now. Awake must run before either call, because it hides GreenBg and records the pose that
 * StopZooming returns to.
 */
using UnityEngine;
using System.Collections;

public class BettingTableZoom : MonoBehaviour
{
    [Header("Zoom Position")]
    public Vector2 zoomPosition;

    [Header("Zoom Settings")]
    public float zoomScaleX = 1.2f;
    public float zoomScaleY = 1.8f;
    public float animationTime = 0.35f;

    private RectTransform rect;
    private Vector3 originalScale;
    private Vector2 originalPosition;

    private Coroutine currentAnim;

    public GameObject GreenBg;
    void Awake()
    {
        GreenBg.SetActive(false);
        rect = GetComponent<RectTransform>();
        originalScale = rect.localScale;
        originalPosition = rect.anchoredPosition;
    }

    public void StartZooming()
    {
        GreenBg.SetActive(true);
        AnimateTo(
            new Vector3(zoomScaleX, zoomScaleY, originalScale.z),
            zoomPosition
        );
    }

    public void StopZooming()
    {
        GreenBg.SetActive(false);
        AnimateTo(originalScale, originalPosition);
    }

    void AnimateTo(Vector3 targetScale, Vector2 targetPos)
    {
        // Two coroutines left running would both write rect each frame and fight over it.
        if (currentAnim != null)
            StopCoroutine(currentAnim);

        currentAnim = StartCoroutine(Animate(targetScale, targetPos));
    }

    /// <summary>
    /// Each zoom in and zoom out plays the sound once. The eased progress reaches 1 on the last
    /// frame. The final assignments still set the exact target when animationTime is zero or less
    /// and the loop never runs.
    /// </summary>
    IEnumerator Animate(Vector3 targetScale, Vector2 targetPos)
    {
        AudioManager.Instance.FunrouletteEu_PlayTableZoomSound();
        Vector3 startScale = rect.localScale;
        Vector2 startPos = rect.anchoredPosition;

        float t = 0f;

        while (t < animationTime)
        {
            t += Time.deltaTime;
            float p = Mathf.SmoothStep(0, 1, t / animationTime);

            rect.localScale =
                Vector3.Lerp(startScale, targetScale, p);

            rect.anchoredPosition =
                Vector2.Lerp(startPos, targetPos, p);

            yield return null;
        }

        rect.localScale = targetScale;
        rect.anchoredPosition = targetPos;

        currentAnim = null;
    }
}
