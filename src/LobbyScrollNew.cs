/*
 * Adds left and right arrow buttons to a horizontal ScrollRect. Each arrow is shown only when
 * there is room to scroll that way. Clicking an arrow tweens the scroll position by one step. The
 * arrows are checked again when the scroll changes, when the widths of content or viewport change,
 * and on every frame of a tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#pragma warning disable CS0618

public class LobbyScrollNew : MonoBehaviour
{
    [Header("References")]
    public ScrollRect scrollRect;
    public GameObject leftArrow;
    public GameObject rightArrow;

    [Header("Settings")]
    public float scrollDuration = 0.4f;
    public float scrollStep = 0.85f;

    [Header("Detection")]
    public float edgeThreshold = 2f;
    public float scrollableThreshold = 2f;

    private Tween scrollTween;
    private RectTransform content;
    private RectTransform viewport;
    private float lastContentWidth;
    private float lastViewportWidth;
    private bool canScrollLeft;
    private bool canScrollRight;

    void Start()
    {
        if (scrollRect == null)
            return;

        content = scrollRect.content;
        // If no viewport is assigned, the ScrollRect's own RectTransform is used for the visible
        // width.
        viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();

        scrollRect.onValueChanged.AddListener(OnScrollChanged);

        // Layout is forced first so the widths are correct on the first check, before Unity's own
        // layout pass has run.
        Canvas.ForceUpdateCanvases();
        RefreshArrows();
    }

    void LateUpdate()
    {
        if (content == null || viewport == null)
            return;

        // This catches changes in width, such as items being added to content, which do not raise
        // onValueChanged.
        if (!Mathf.Approximately(lastContentWidth, content.rect.width) ||
            !Mathf.Approximately(lastViewportWidth, viewport.rect.width))
        {
            Canvas.ForceUpdateCanvases();
            RefreshArrows();
        }
    }

    void OnScrollChanged(Vector2 value)
    {
        RefreshArrows();
    }

    private void RefreshArrows()
    {
        if (content == null || viewport == null)
            return;

        float totalWidth = content.rect.width;
        float viewWidth = viewport.rect.width;

        lastContentWidth = totalWidth;
        lastViewportWidth = viewWidth;

        float scrollableWidth = totalWidth - viewWidth;
        // If the content is at most scrollableThreshold wider than the view, nothing can move, so
        // both arrows are hidden.
        if (scrollableWidth <= scrollableThreshold)
        {
            canScrollLeft = false;
            canScrollRight = false;
        }
        else
        {
            float normalized = scrollRect.horizontalNormalizedPosition;
            // The small margins at each end keep an arrow hidden when the position stops just
            // short of 0 or 1.
            canScrollLeft = normalized > 0.001f;
            canScrollRight = normalized < 0.999f;
        }

        // SetActive is called only when the state actually changes, because this method runs every
        // frame of a tween.
        if (leftArrow.activeSelf != canScrollLeft)
            leftArrow.SetActive(canScrollLeft);

        if (rightArrow.activeSelf != canScrollRight)
            rightArrow.SetActive(canScrollRight);
    }

    public void ScrollLeft() => Scroll(-1);
    public void ScrollRight() => Scroll(1);

    private void Scroll(int direction)
    {
        if (content == null || viewport == null)
            return;

        Canvas.ForceUpdateCanvases();

        float totalWidth = content.rect.width;
        float viewWidth = viewport.rect.width;
        float scrollableWidth = totalWidth - viewWidth;
        if (scrollableWidth <= scrollableThreshold)
            return;

        float currentNormalized = scrollRect.horizontalNormalizedPosition;
        // The step is scrollStep times the view width, turned into a normalized amount. Example:
        // content 2000 wide and view 800 gives a scrollable width of 1200 and a step of 0.85 × 800
        // / 1200 ≈ 0.567. Scrolling right from 0 lands at about 0.567, and the next click is
        // clamped to 1.
        float stepNormalized = (viewWidth * scrollStep) / scrollableWidth;
        float target = Mathf.Clamp01(currentNormalized + stepNormalized * direction);

        // If already at the target position, stop early.
        if (Mathf.Approximately(currentNormalized, target))
            return;

        // The running tween is killed without jumping to its end, so the new tween starts from
        // wherever the scroll stands now.
        scrollTween?.Kill(false);

        scrollTween = DOTween.To(
            () => scrollRect.horizontalNormalizedPosition,
            x => scrollRect.horizontalNormalizedPosition = x,
            target,
            scrollDuration)
            .SetEase(Ease.OutCubic)
            .OnUpdate(() => RefreshArrows())
            .OnComplete(() => RefreshArrows());
    }

    private void OnDisable()
    {
        scrollTween?.Kill(false);
    }

    private void OnDestroy()
    {
        if (scrollRect != null)
        {
            scrollRect.onValueChanged.RemoveListener(OnScrollChanged);
        }
    }
}
