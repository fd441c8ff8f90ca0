/*
 * Zooms one of three betting panels, or a wheel, into focus over a dimmed backdrop, then animates
 * it back. Start records each element's anchored position, scale and sibling index, along with
 * zoom targets read from placeholder transforms. Each Zoom and Restore method tweens between those
 * records using DOTween sequences eased with OutBack. A Zoom method sets its expanded flag, shows
 * and fades in the shared dim image, and moves the dim layer and then the focused items to the end
 * of their sibling lists. The matching Restore method clears the flag, hides the dim image at once
 * and returns the elements to their recorded indices.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TplFunBetLayoutChanger : MonoBehaviour
{
    /// <summary>
    /// Shown and faded to dim whatever sits behind a zoomed element. It needs an Image component,
    /// because every Zoom method and ZoomOutWheel read its colour through
    /// GetComponent&lt;Image&gt;().
    /// </summary>
    public GameObject BlackImage;
    public RectTransform wheel;

    [Header("Itesm To Animate")]
    public RectTransform singlePanel;
    public RectTransform doublePanel;
    public RectTransform triplePanel;
    public RectTransform singleTitle;
    public RectTransform doubleTitle;
    public RectTransform tripleTitle;
    public RectTransform timerBox;
    public RectTransform cancelButton;
    public RectTransform cancelSpecificButton;
    /// <summary>
    /// Only reordered in the hierarchy. This Transform is handled separately from the BlackImage
    /// GameObject, which is the one that gets activated and faded.
    /// </summary>
    public Transform blackImage;
    public Transform coinPanel;
    public Transform exitButton;

    [Header("Normal Positions")]
    Vector2 normalSinglePanelPos;
    Vector2 normalDoublePanelPos;
    Vector2 normalTriplePanelPos;
    Vector2 normalSingleTitlePos;
    Vector2 normalDoubleTitlePos;
    Vector2 normalTripleTitlePos;
    Vector2 normalCancelButtonPos;
    Vector2 normalCancelSpecificButtonPos;
    Vector2 normaltimerBoxPos;

    [Header("Zoomed Positions")]
    Vector2 zoomedSinglePanelPos;
    Vector2 zoomedDoublePanelPos;
    Vector2 zoomedTriplePanelPos;
    Vector2 zoomedSingleTitlePos;
    Vector2 zoomedDoubleTitlePos;
    Vector2 zoomedTripleTitlePos;

    /// <summary>
    /// Targets for the timer box and both cancel buttons. Set 1 is used by the double layout and
    /// set 2 by the triple layout; the single layout leaves these controls where they are.
    /// </summary>
    Vector2 zoomedTimerBoxPos1;
    Vector2 zoomedCancelButtonPos1;
    Vector2 zoomedCancelSpecificButtonPos1;
    Vector2 zoomedTimerBoxPos2;
    Vector2 zoomedCancelButtonPos2;
    Vector2 zoomedCancelSpecificButtonPos2;

    [Header("Zoomed Items")]
    public RectTransform zoomedCancelButton1;
    public RectTransform zoomedCancelSpecificButton1;
    public RectTransform zoomedTimerBox1;

    public RectTransform zoomedCancelButton2;
    public RectTransform zoomedCancelSpecificButton2;
    public RectTransform zoomedTimerBox2;

    /// <summary>
    /// Captured scales that each Restore method tweens back to exactly, and that each Zoom method
    /// multiplies.
    /// </summary>
    Vector3 normalSinglePanelScale, normalDoublePanelScale, normalTriplePanelScale;
    Vector3 normalSingleTitleScale, normalDoubleTitleScale, normalTripleTitleScale;
    Vector3 normalCancelButtonScale, normalCancelSpecificButtonScale, normalTimerBoxScale;

    [Header("Animation")]
    public float duration = 0.45f;
    /// <summary>
    /// Stops a zoom from re-entering. Because the flags are public, a true value set in the
    /// Inspector makes the matching Zoom method return early until its Restore clears it. The three
    /// flags are independent, so more than one layout can be expanded at the same time.
    /// </summary>
    public bool SingleExpanded = false;
    public bool DoubleExpanded = false;
    public bool TripleExpanded = false;

    /// <summary>
    /// Captured at Start. Restore returns elements to the order they had at Start, not the order
    /// they had just before the zoom.
    /// </summary>
    int siblingIndexSinglePanel, siblingIndexSingleTitle;
    int siblingIndexDoublePanel, siblingIndexDoubleTitle;
    int siblingIndexTriplePanel, siblingIndexTripleTitle;

    int siblingIndexBlackImage, siblingIndexCoinPanel, siblingIndexExitButton, siblingIndexCancelButton, siblingIndexCancelSpecificButton, siblingIndexWheel;

    /// <summary>
    /// Must run before any public method, since every one of them tweens toward, or reapplies,
    /// values recorded here.
    /// </summary>
    void Start()
    {
        // Store normal positions
        normalSinglePanelPos = singlePanel.anchoredPosition;
        normalDoublePanelPos = doublePanel.anchoredPosition;
        normalTriplePanelPos = triplePanel.anchoredPosition;
        normalSingleTitlePos = singleTitle.anchoredPosition;
        normalDoubleTitlePos = doubleTitle.anchoredPosition;
        normalTripleTitlePos = tripleTitle.anchoredPosition;
        normalCancelButtonPos = cancelButton.anchoredPosition;
        normalCancelSpecificButtonPos = cancelSpecificButton.anchoredPosition;
        normaltimerBoxPos = timerBox.anchoredPosition;

        // Store zoomed positions
        zoomedSingleTitlePos = new Vector2(0f, -130f);
        zoomedSinglePanelPos = new Vector2(0f, -195f);

        zoomedDoubleTitlePos = new Vector2(0, 360f);
        zoomedDoublePanelPos = new Vector2(30, 32);

        zoomedTripleTitlePos = new Vector2(0, 360f);
        zoomedTriplePanelPos = new Vector2(-30, 32);

        // The Vector3 localPosition converts to Vector2 here, dropping z.
        zoomedTimerBoxPos1 = zoomedTimerBox1.localPosition;
        zoomedCancelButtonPos1 = zoomedCancelButton1.localPosition;
        zoomedCancelSpecificButtonPos1 = zoomedCancelSpecificButton1.localPosition;

        zoomedTimerBoxPos2 = zoomedTimerBox2.localPosition;
        zoomedCancelButtonPos2 = zoomedCancelButton2.localPosition;
        zoomedCancelSpecificButtonPos2 = zoomedCancelSpecificButton2.localPosition;

        // Store normal scales
        normalSinglePanelScale = singlePanel.localScale;
        normalDoublePanelScale = doublePanel.localScale;
        normalTriplePanelScale = triplePanel.localScale;
        normalSingleTitleScale = singleTitle.localScale;
        normalDoubleTitleScale = doubleTitle.localScale;
        normalTripleTitleScale = tripleTitle.localScale;
        normalCancelButtonScale = cancelButton.localScale;
        normalCancelSpecificButtonScale = cancelSpecificButton.localScale;
        normalTimerBoxScale = timerBox.localScale;

        // Store sibling indices
        siblingIndexSinglePanel = singlePanel.GetSiblingIndex();
        siblingIndexSingleTitle = singleTitle.GetSiblingIndex();
        siblingIndexDoublePanel = doublePanel.GetSiblingIndex();
        siblingIndexDoubleTitle = doubleTitle.GetSiblingIndex();
        siblingIndexTriplePanel = triplePanel.GetSiblingIndex();
        siblingIndexTripleTitle = tripleTitle.GetSiblingIndex();

        siblingIndexBlackImage = blackImage.GetSiblingIndex();
        siblingIndexCoinPanel = coinPanel.GetSiblingIndex();
        siblingIndexExitButton = exitButton.GetSiblingIndex(); 
        siblingIndexCancelButton = cancelButton.GetSiblingIndex();
        siblingIndexCancelSpecificButton = cancelSpecificButton.GetSiblingIndex();
        siblingIndexWheel = wheel.GetSiblingIndex();
        // The dim image starts hidden, and each Zoom method reactivates it.
        BlackImage.SetActive(false);
    }

    public void ZoomSingleLayout()
    {
        if (SingleExpanded) return; // already zoomed

        SingleExpanded = true;

        // Alpha is forced to zero before the fade, so the dim always rises from transparent to 0.4
        // over 0.2 s, even if an earlier fade left it partly opaque.
        BlackImage.SetActive(true);
        var color = BlackImage.GetComponent<Image>().color;
        color.a = 0f;
        BlackImage.GetComponent<Image>().color = color;
        BlackImage.GetComponent<Image>().DOFade(0.4f, 0.2f);

        // Each SetAsLastSibling moves its element to the end of its sibling list, so later calls
        // end up later. The dim layer goes first and cancelSpecificButton ends last, which leaves
        // the panel, title and controls after the dim layer.
        blackImage.SetAsLastSibling();
        singlePanel.SetAsLastSibling();
        singleTitle.SetAsLastSibling();
        coinPanel.SetAsLastSibling();
        exitButton.SetAsLastSibling();
        cancelButton.SetAsLastSibling();
        cancelSpecificButton.SetAsLastSibling();

        // Every tween is joined at the start of the sequence, so they all run in parallel for
        // duration seconds. SetEase then eases the whole sequence with OutBack, which overshoots
        // the targets slightly before settling.
        Sequence expandSequence = DOTween.Sequence();

        expandSequence.Join(singlePanel.DOLocalMove(zoomedSinglePanelPos, duration));
        expandSequence.Join(singleTitle.DOLocalMove(zoomedSingleTitlePos, duration));

        // Example: a panel at scale (1,1,1) grows to (2,2,2), while its title at (1,1,1) grows to
        // (1.5,1.5,1.5).
        expandSequence.Join(singlePanel.DOScale(normalSinglePanelScale * 2f, duration));
        expandSequence.Join(singleTitle.DOScale(normalSingleTitleScale * 1.5f, duration));

        expandSequence.SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Has no expanded check, so it still runs when the single layout is not zoomed: it tweens back
    /// to the Start values and reapplies the stored indices.
    /// </summary>
    public void RestoreSingleLayout()
    {
        
        SingleExpanded = false;

        // The dim image is hidden immediately rather than faded. This happens even if another
        // layout is still expanded, because all layouts share one dim image.
        BlackImage.SetActive(false);

        Sequence restoreSequence = DOTween.Sequence();

        // The zoom moved localPosition, but this restore tweens anchoredPosition back to the value
        // captured at Start.
        restoreSequence.Join(singlePanel.DOAnchorPos(normalSinglePanelPos, duration));
        restoreSequence.Join(singleTitle.DOAnchorPos(normalSingleTitlePos, duration));

        restoreSequence.Join(singlePanel.DOScale(normalSinglePanelScale, duration));
        restoreSequence.Join(singleTitle.DOScale(normalSingleTitleScale, duration));

        restoreSequence.SetEase(Ease.OutBack);

        // Sibling indices are restored right away, not when the tweens finish, so the panel
        // returns to its old draw order while it is still animating back.
        blackImage.SetSiblingIndex(siblingIndexBlackImage);
        coinPanel.SetSiblingIndex(siblingIndexCoinPanel);
        exitButton.SetSiblingIndex(siblingIndexExitButton);

        singlePanel.SetSiblingIndex(siblingIndexSinglePanel);
        singleTitle.SetSiblingIndex(siblingIndexSingleTitle);

        cancelButton.SetSiblingIndex(siblingIndexCancelButton);
        cancelSpecificButton.SetSiblingIndex(siblingIndexCancelSpecificButton);
    }


    /// <summary>
    /// Follows the same steps as ZoomSingleLayout, but scales the panel by 1.53 and also moves the
    /// timer box and both cancel buttons to placeholder set 1.
    /// </summary>
    public void ZoomDoubleLayout()
    {
        if (DoubleExpanded) return; // already zoomed

        DoubleExpanded = true;

        BlackImage.SetActive(true);
        var color = BlackImage.GetComponent<Image>().color;
        color.a = 0f;
        BlackImage.GetComponent<Image>().color = color;
        BlackImage.GetComponent<Image>().DOFade(0.4f, 0.2f);

        blackImage.SetAsLastSibling();
        doublePanel.SetAsLastSibling();
        doubleTitle.SetAsLastSibling();
        coinPanel.SetAsLastSibling();
        exitButton.SetAsLastSibling();
        cancelButton.SetAsLastSibling();
        cancelSpecificButton.SetAsLastSibling();

        Sequence expandSequence = DOTween.Sequence();

        // The double and triple panels use mirrored x offsets (30 and -30) with the same y of 32.
        expandSequence.Join(doublePanel.DOLocalMove(zoomedDoublePanelPos, duration));
        expandSequence.Join(doubleTitle.DOLocalMove(zoomedDoubleTitlePos, duration));

        expandSequence.Join(doublePanel.DOScale(normalDoublePanelScale * 1.53f, duration));
        expandSequence.Join(doubleTitle.DOScale(normalDoubleTitleScale * 1.5f, duration));

        // Both the double and triple zooms move these shared controls, each to different targets,
        // so whichever zoom ran last decides where they sit.
        expandSequence.Join(timerBox.DOLocalMove(zoomedTimerBoxPos1, duration));
        expandSequence.Join(cancelButton.DOLocalMove(zoomedCancelButtonPos1, duration));
        expandSequence.Join(cancelSpecificButton.DOLocalMove(zoomedCancelSpecificButtonPos1, duration));

        expandSequence.SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Also returns the timer box and cancel buttons to their Start anchored positions. The single
    /// restore never touches these.
    /// </summary>
    public void RestoreDoubleLayout()
    {
        DoubleExpanded = false;

        BlackImage.SetActive(false);

        Sequence restoreSequence = DOTween.Sequence();

        restoreSequence.Join(doublePanel.DOAnchorPos(normalDoublePanelPos, duration));
        restoreSequence.Join(doubleTitle.DOAnchorPos(normalDoubleTitlePos, duration));

        restoreSequence.Join(doublePanel.DOScale(normalDoublePanelScale, duration));
        restoreSequence.Join(doubleTitle.DOScale(normalDoubleTitleScale, duration));

        restoreSequence.Join(timerBox.DOAnchorPos(normaltimerBoxPos, duration));
        restoreSequence.Join(cancelButton.DOAnchorPos(normalCancelButtonPos, duration));
        restoreSequence.Join(cancelSpecificButton.DOAnchorPos(normalCancelSpecificButtonPos, duration));

        restoreSequence.SetEase(Ease.OutBack);

        blackImage.SetSiblingIndex(siblingIndexBlackImage);
        coinPanel.SetSiblingIndex(siblingIndexCoinPanel);
        exitButton.SetSiblingIndex(siblingIndexExitButton);
        doublePanel.SetSiblingIndex(siblingIndexDoublePanel);
        doubleTitle.SetSiblingIndex(siblingIndexDoubleTitle);
        cancelButton.SetSiblingIndex(siblingIndexCancelButton);
        cancelSpecificButton.SetSiblingIndex(siblingIndexCancelSpecificButton);
    }

    /// <summary>
    /// Mirrors ZoomDoubleLayout, using the triple panel, the triple title and placeholder set 2.
    /// </summary>
    public void ZoomTripleLayout()
    {
        if (TripleExpanded) return; // already zoomed

        TripleExpanded = true;

        BlackImage.SetActive(true);
        var color = BlackImage.GetComponent<Image>().color;
        color.a = 0f;
        BlackImage.GetComponent<Image>().color = color;
        BlackImage.GetComponent<Image>().DOFade(0.4f, 0.2f);

        blackImage.SetAsLastSibling();
        triplePanel.SetAsLastSibling();
        tripleTitle.SetAsLastSibling();
        coinPanel.SetAsLastSibling();
        exitButton.SetAsLastSibling();
        cancelButton.SetAsLastSibling();
        cancelSpecificButton.SetAsLastSibling();

        Sequence expandSequence = DOTween.Sequence();

        expandSequence.Join(triplePanel.DOLocalMove(zoomedTriplePanelPos, duration));
        expandSequence.Join(tripleTitle.DOLocalMove(zoomedTripleTitlePos, duration));

        expandSequence.Join(triplePanel.DOScale(normalTriplePanelScale * 1.53f, duration));
        expandSequence.Join(tripleTitle.DOScale(normalTripleTitleScale * 1.5f, duration));

        expandSequence.Join(timerBox.DOLocalMove(zoomedTimerBoxPos2, duration));
        expandSequence.Join(cancelButton.DOLocalMove(zoomedCancelButtonPos2, duration));
        expandSequence.Join(cancelSpecificButton.DOLocalMove(zoomedCancelSpecificButtonPos2, duration));

        expandSequence.SetEase(Ease.OutBack);
    }

    public void RestoreTripleLayout()
    {
        TripleExpanded = false;

        BlackImage.SetActive(false);

        Sequence restoreSequence = DOTween.Sequence();

        restoreSequence.Join(triplePanel.DOAnchorPos(normalTriplePanelPos, duration));
        restoreSequence.Join(tripleTitle.DOAnchorPos(normalTripleTitlePos, duration));

        restoreSequence.Join(triplePanel.DOScale(normalTriplePanelScale, duration));
        restoreSequence.Join(tripleTitle.DOScale(normalTripleTitleScale, duration));

        restoreSequence.Join(timerBox.DOAnchorPos(normaltimerBoxPos, duration));
        restoreSequence.Join(cancelButton.DOAnchorPos(normalCancelButtonPos, duration));
        restoreSequence.Join(cancelSpecificButton.DOAnchorPos(normalCancelSpecificButtonPos, duration));

        restoreSequence.SetEase(Ease.OutBack);

        // Each SetSiblingIndex shifts its neighbours, so the order of these calls affects the
        // final arrangement. This method restores the triple items before the coin panel and exit
        // button, which differs from the double restore.
        blackImage.SetSiblingIndex(siblingIndexBlackImage);
        triplePanel.SetSiblingIndex(siblingIndexTriplePanel);
        tripleTitle.SetSiblingIndex(siblingIndexTripleTitle);
        coinPanel.SetSiblingIndex(siblingIndexCoinPanel);
        exitButton.SetSiblingIndex(siblingIndexExitButton);
        cancelButton.SetSiblingIndex(siblingIndexCancelButton);
        cancelSpecificButton.SetSiblingIndex(siblingIndexCancelSpecificButton);
    }

    /// <summary>
    /// No flag guards this method, so calling it again restarts the dim fade from zero. It fades to
    /// 0.9 over 0.5 s, darker than the 0.4 the layouts use.
    /// </summary>
    public void ZoomInWheel()
    {
        BlackImage.SetActive(true);
        var color = BlackImage.GetComponent<Image>().color;
        color.a = 0f;
        BlackImage.GetComponent<Image>().color = color;
        BlackImage.GetComponent<Image>().DOFade(0.9f, 0.5f);

        // Only the dim layer and the wheel are moved to the end of their sibling lists, with the
        // wheel last.
        blackImage.SetAsLastSibling();
        wheel.SetAsLastSibling();

        Sequence expandSequence = DOTween.Sequence();
        expandSequence.AppendInterval(0.04f);
        // The wheel moves to its parent's local origin and scales uniformly to 2.6 over 0.7 s,
        // regardless of duration.
        expandSequence.Join(wheel.DOLocalMove(new Vector2(0, 0), 0.7f));
        expandSequence.Join(wheel.DOScale(2.6f, 0.7f));
        expandSequence.SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Returns the wheel to fixed values, local (0, 25) and scale 1, rather than to recorded ones,
    /// so it ends there whatever its state was before the zoom.
    /// </summary>
    public void ZoomOutWheel()
    {
        Sequence restoreSequence = DOTween.Sequence();

        restoreSequence.Join(wheel.DOLocalMove(new Vector2(0, 25), 0.7f));
        restoreSequence.Join(wheel.DOScale(1f, 0.7f));
        restoreSequence.SetEase(Ease.OutBack);

        // These steps are appended after the 0.7 s tweens. At 0.74 s on the sequence timeline the
        // dim image's alpha is set to zero, and at 0.75 s the dim layer and wheel return to their
        // Start indices and the dim image is deactivated.
        restoreSequence.AppendInterval(0.04f);
        restoreSequence.AppendCallback(() =>
        {
            var color = BlackImage.GetComponent<Image>().color;
            color.a = 0f;
            BlackImage.GetComponent<Image>().color = color;
            BlackImage.GetComponent<Image>().DOFade(0f, 0.5f);
        });

        restoreSequence.AppendInterval(0.01f);
        restoreSequence.AppendCallback(() =>
        {
            // Reordering waits until the wheel has shrunk, so the wheel stays drawn after the dim
            // layer for the whole zoom-out.
            blackImage.SetSiblingIndex(siblingIndexBlackImage);
            wheel.SetSiblingIndex(siblingIndexWheel);
            BlackImage.SetActive(false);
        });
    }

}
