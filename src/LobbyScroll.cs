/*
 * Drives a horizontal ScrollRect one viewport-width page at a time with DOTween, and shows the
 * left and right arrow objects only when there is room to scroll that way. The arrow buttons call
 * ScrollLeft or ScrollRight, which compute a clamped normalized target and tween
 * horizontalNormalizedPosition toward it. Each tween step fires onValueChanged, so UpdateArrows
 * runs throughout the motion.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LobbyScroll : MonoBehaviour
{
    public ScrollRect scrollRect;

    public GameObject leftArrow;
    public GameObject rightArrow;

    public float scrollDuration = 0.4f;

    private Tween scrollTween;

    void Start()
    {
        scrollRect.onValueChanged.AddListener(OnScrollChanged);
        UpdateArrows();
    }

    void OnScrollChanged(Vector2 value)
    {
        UpdateArrows();
    }

    void UpdateArrows()
    {
        // A 1% margin at each end counts as the end, e.g. position 0.995 already hides the right
        // arrow. Content that fits the viewport cannot scroll, so it shows no right arrow.
        bool showLeft = scrollRect.horizontalNormalizedPosition > 0.01f;
        bool showRight = scrollRect.content.rect.width > scrollRect.viewport.rect.width && scrollRect.horizontalNormalizedPosition < 0.99f;

        leftArrow.SetActive(showLeft);
        rightArrow.SetActive(showRight);
    }

    // CALLED BY LEFT BUTTON
    public void ScrollLeft()
    {
        float target = GetNextScrollPosition(-1);
        MoveScroll(target);
    }

    // CALLED BY RIGHT BUTTON
    public void ScrollRight()
    {
        float target = GetNextScrollPosition(1);
        MoveScroll(target);
    }

    float GetNextScrollPosition(int direction)
    {
        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport;

        float contentWidth = content.rect.width;
        float viewportWidth = viewport.rect.width;

        float scrollableDistance = contentWidth - viewportWidth;

        if (scrollableDistance <= 0)
            return scrollRect.horizontalNormalizedPosition;

        // One page in normalized units. Example: content 1500 and viewport 500 give 1000
        // scrollable and a page of 0.5. From 0.2 a right step targets 0.7, and the next step is
        // clamped to 1.
        float pageSize = viewportWidth / scrollableDistance;

        return Mathf.Clamp01(
            scrollRect.horizontalNormalizedPosition + pageSize * direction
        );
    }

    void MoveScroll(float target)
    {
        // Killing the running tween lets a quick second click start again from the current
        // position instead of competing with the first tween.
        scrollTween?.Kill();

        scrollTween = DOTween.To(
            () => scrollRect.horizontalNormalizedPosition,
            x => scrollRect.horizontalNormalizedPosition = x,
            target,
            scrollDuration
        )
        .SetEase(Ease.OutCubic);
    }

    void OnDestroy()
    {
        scrollTween?.Kill();

        if (scrollRect != null)
            scrollRect.onValueChanged.RemoveListener(OnScrollChanged);
    }
}
