/*
 * Animates a betting screen between a normal and a zoomed layout, and separately zooms a wheel
 * over a fading overlay, using DOTween sequences. Start records each element's resting position
 * and scale and copies zoom targets from placeholder transforms, so the layout methods only move
 * elements between these stored snapshots. ZoomLayout and RestoreLayout are paired through the
 * expanded flag, and ZoomInWheel and ZoomOutWheel are paired through the overlay's active state
 * and alpha.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BetLayoutController : MonoBehaviour
{
    [Header("Itesm To Animate")]
    public RectTransform table;
    public RectTransform wheel;
    public RectTransform chip1, chip2, chip3, chip4, chip5, chip6, chip7, chip8;
    public RectTransform zoomButton, cancelButton, cancelSpecificButton , takeButton ,betButton ,rebetButton;

    [Header("Normal Positions")]
    Vector2 normalTablePos, normalWheelPos;
    Vector2 normalChip1Pos, normalChip2Pos, normalChip3Pos, normalChip4Pos,
            normalChip5Pos, normalChip6Pos, normalChip7Pos, normalChip8Pos;
    Vector2 normalZoomButtonPos, normalCancelButtonPos, normalCancelSpecificButtonPos , normalBetButtonPos, normalRebetButtonPos;


    [Header("Zoomed Positions")]
    Vector2 zoomedTablePos, zoomedWheelPos;
    Vector2 zoomedChip1Pos, zoomedChip2Pos, zoomedChip3Pos, zoomedChip4Pos,
            zoomedChip5Pos, zoomedChip6Pos, zoomedChip7Pos, zoomedChip8Pos;
    Vector2 zoomedZoomButtonPos, zoomedCancelButtonPos, zoomedCancelSpecificButtonPos ,  zoomedBetButtonPos, zoomedRebetButtonPos;

    [Header("Zoomed Items")]
    public RectTransform zoomedTable;
    public RectTransform zoomedChip1, zoomedChip2, zoomedChip3, zoomedChip4, zoomedChip5, zoomedChip6, zoomedChip7, zoomedChip8;
    public RectTransform zoomedZoomButton, zoomedCancelButton, zoomedCancelSpecificButton , zoomedBetButton , zoomedRebetButton;

    /// <summary>
    /// Resting scales; zoomed scales are derived from these, e.g. a chip at (1,1,1) zooms to
    /// (1.3,1.3,1.3) and the table to 1.08 times its size, so repeated zooms do not compound.
    /// </summary>
    Vector3 normalWheelScale;
    Vector3 normalTableScale;
    Vector3 normalChip1Scale, normalChip2Scale, normalChip3Scale, normalChip4Scale,
            normalChip5Scale, normalChip6Scale, normalChip7Scale, normalChip8Scale;

    /// <summary>
    /// Overlay object with an Image whose alpha ZoomInWheel and ZoomOutWheel fade; Start hides it.
    /// </summary>
    public GameObject BlackImage;

    [Header("Animation")]
    public float duration = 0.45f;

    /// <summary>
    /// Set by ZoomLayout and cleared by RestoreLayout; only ZoomLayout checks it.
    /// </summary>
    bool expanded = false;

    void Start()
    {

        BlackImage.SetActive(false);

        normalTablePos = table.anchoredPosition;

        normalChip1Pos = chip1.anchoredPosition;
        normalChip2Pos = chip2.anchoredPosition;
        normalChip3Pos = chip3.anchoredPosition;
        normalChip4Pos = chip4.anchoredPosition;
        normalChip5Pos = chip5.anchoredPosition;
        normalChip6Pos = chip6.anchoredPosition;
        normalChip7Pos = chip7.anchoredPosition;
        normalChip8Pos = chip8.anchoredPosition;

        normalZoomButtonPos = zoomButton.anchoredPosition;
        normalCancelButtonPos = cancelButton.anchoredPosition;
        normalCancelSpecificButtonPos = cancelSpecificButton.anchoredPosition;
        normalBetButtonPos = betButton.anchoredPosition;
        normalRebetButtonPos = rebetButton.anchoredPosition;


        //wheel
        normalWheelPos = wheel.localPosition;


        zoomedTablePos = zoomedTable.localPosition;

        zoomedChip1Pos = zoomedChip1.localPosition;
        zoomedChip2Pos = zoomedChip2.localPosition;
        zoomedChip3Pos = zoomedChip3.localPosition;
        zoomedChip4Pos = zoomedChip4.localPosition;
        zoomedChip5Pos = zoomedChip5.localPosition;
        zoomedChip6Pos = zoomedChip6.localPosition;
        zoomedChip7Pos = zoomedChip7.localPosition;
        zoomedChip8Pos = zoomedChip8.localPosition;


        zoomedZoomButtonPos = zoomedZoomButton.localPosition;
        zoomedCancelButtonPos = zoomedCancelButton.localPosition;
        zoomedCancelSpecificButtonPos =zoomedCancelSpecificButton.localPosition;
        zoomedBetButtonPos = zoomedBetButton.localPosition;
        zoomedRebetButtonPos = zoomedRebetButton.localPosition;

        // The wheel has no placeholder, so ZoomInWheel moves it to this fixed local position.
        zoomedWheelPos = new Vector2(0, 22);

        normalWheelScale = wheel.localScale;
        normalTableScale = table.localScale;

        normalChip1Scale = chip1.localScale;
        normalChip2Scale = chip2.localScale;
        normalChip3Scale = chip3.localScale;
        normalChip4Scale = chip4.localScale;
        normalChip5Scale = chip5.localScale;
        normalChip6Scale = chip6.localScale;
        normalChip7Scale = chip7.localScale;
        normalChip8Scale = chip8.localScale;

    }

    public void ZoomLayout()
    {
        // A second call while already zoomed is ignored.
        if (expanded) return;
        expanded = true;

        // The wheel and take button stay hidden for the whole zoomed state; RestoreLayout shows
        // them again.
        wheel.gameObject.SetActive(false);
        takeButton.gameObject.SetActive(false);

        Sequence seq = DOTween.Sequence();
        // This 0.05 s lead-in delays every move below, since Append places chip1 after it and each
        // Join starts alongside chip1.
        seq.AppendInterval(0.05f);

        seq.Append(chip1.DOLocalMove(zoomedChip1Pos, duration));
        // Durations grow from duration + 0.02 for chip2 to duration + 0.08 for chip8, so with
        // duration 0.45 the chips arrive one after another between 0.45 s and 0.53 s after the
        // lead-in.
        seq.Join(chip2.DOLocalMove(zoomedChip2Pos, duration + 0.02f));
        seq.Join(chip3.DOLocalMove(zoomedChip3Pos, duration + 0.03f));
        seq.Join(chip4.DOLocalMove(zoomedChip4Pos, duration + 0.04f));
        seq.Join(chip5.DOLocalMove(zoomedChip5Pos, duration + 0.05f));
        seq.Join(chip6.DOLocalMove(zoomedChip6Pos, duration + 0.06f));
        seq.Join(chip7.DOLocalMove(zoomedChip7Pos, duration + 0.07f));
        seq.Join(chip8.DOLocalMove(zoomedChip8Pos, duration + 0.08f));

        seq.Join(table.DOLocalMove(zoomedTablePos, duration));
        seq.Join(zoomButton.DOLocalMove(zoomedZoomButtonPos, duration));
        seq.Join(cancelButton.DOLocalMove(zoomedCancelButtonPos, duration));
        seq.Join(cancelSpecificButton.DOLocalMove(zoomedCancelSpecificButtonPos, duration));
        seq.Join(betButton.DOLocalMove(zoomedBetButtonPos, duration));
        seq.Join(rebetButton.DOLocalMove(zoomedRebetButtonPos, duration));

        // zoom scale for chips
        seq.Join(chip1.DOScale(normalChip1Scale * 1.3f, duration));
        seq.Join(chip2.DOScale(normalChip2Scale * 1.3f, duration + 0.02f));
        seq.Join(chip3.DOScale(normalChip3Scale * 1.3f, duration + 0.03f));
        seq.Join(chip4.DOScale(normalChip4Scale * 1.3f, duration + 0.04f));
        seq.Join(chip5.DOScale(normalChip5Scale * 1.3f, duration + 0.05f));
        seq.Join(chip6.DOScale(normalChip6Scale * 1.3f, duration + 0.06f));
        seq.Join(chip7.DOScale(normalChip7Scale * 1.3f, duration + 0.07f));
        seq.Join(chip8.DOScale(normalChip8Scale * 1.3f, duration + 0.08f));

        seq.Join(table.DOScale(normalTableScale * 1.08f, duration));

        // The ease is applied to the sequence's whole timeline rather than to each tween
        // separately.
        seq.SetEase(Ease.OutBack);
    }

    public void RestoreLayout()
    {
        // The flag is cleared and the restore animation runs even when the layout was not zoomed.
        expanded = false;

        Sequence seq = DOTween.Sequence();

        // The first Join on an empty sequence starts at time 0, so restoring has no lead-in delay;
        // positions go back through anchoredPosition, the property Start recorded.
        seq.Join(chip1.DOAnchorPos(normalChip1Pos, duration));
        seq.Join(chip2.DOAnchorPos(normalChip2Pos, duration + 0.02f));
        seq.Join(chip3.DOAnchorPos(normalChip3Pos, duration + 0.03f));
        seq.Join(chip4.DOAnchorPos(normalChip4Pos, duration + 0.04f));
        seq.Join(chip5.DOAnchorPos(normalChip5Pos, duration + 0.05f));
        seq.Join(chip6.DOAnchorPos(normalChip6Pos, duration + 0.06f));
        seq.Join(chip7.DOAnchorPos(normalChip7Pos, duration + 0.07f));
        seq.Join(chip8.DOAnchorPos(normalChip8Pos, duration + 0.08f));

        seq.Join(table.DOAnchorPos(normalTablePos, duration));
        seq.Join(zoomButton.DOAnchorPos(normalZoomButtonPos, duration));
        seq.Join(cancelButton.DOAnchorPos(normalCancelButtonPos, duration));
        seq.Join(cancelSpecificButton.DOAnchorPos(normalCancelSpecificButtonPos, duration));
        seq.Join(betButton.DOAnchorPos(normalBetButtonPos, duration));
        seq.Join(rebetButton.DOAnchorPos(normalRebetButtonPos, duration));

        // Restore scales
        seq.Join(chip1.DOScale(normalChip1Scale, duration));
        seq.Join(chip2.DOScale(normalChip2Scale, duration + 0.02f));
        seq.Join(chip3.DOScale(normalChip3Scale, duration + 0.03f));
        seq.Join(chip4.DOScale(normalChip4Scale, duration + 0.04f));
        seq.Join(chip5.DOScale(normalChip5Scale, duration + 0.05f));
        seq.Join(chip6.DOScale(normalChip6Scale, duration + 0.06f));
        seq.Join(chip7.DOScale(normalChip7Scale, duration + 0.07f));
        seq.Join(chip8.DOScale(normalChip8Scale, duration + 0.08f));

        seq.Join(table.DOScale(normalTableScale, duration));

        seq.SetEase(Ease.OutBack);

        // The wheel reappears only after every restore tween plus 0.05 s, through a callback at
        // the end of the sequence.
        seq.AppendInterval(0.05f);
        seq.AppendCallback(() => { wheel.gameObject.SetActive(true); });
        // The take button, by contrast, is shown as soon as RestoreLayout is called.
        takeButton.gameObject.SetActive(true);
    }
    public void ZoomInWheel()
    {

        // The overlay is activated and its alpha forced to 0 before fading to 0.9 over 0.5 s, so
        // each zoom fades in from fully transparent whatever alpha it was left at.
        BlackImage.SetActive(true);

        Color temp = BlackImage.GetComponent<Image>().color;
        temp.a = 0;
        BlackImage.GetComponent<Image>().color = temp;

        BlackImage.GetComponent<Image>().DOFade(0.9f, 0.5f);


        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.04f);

        // After a 0.04 s delay the wheel moves to the fixed zoomed position and grows to 1.7 times
        // its resting scale, both over 0.7 s.
        seq.Append(wheel.DOLocalMove(zoomedWheelPos, 0.7f));
        seq.Join(wheel.DOScale(normalWheelScale * 1.7f, 0.7f));

        seq.SetEase(Ease.OutBack);

    }
    public void ZoomOutWheel()
    {
        Sequence seq = DOTween.Sequence();

        seq.Join(wheel.DOLocalMove(normalWheelPos, 0.7f));
        seq.Join(wheel.DOScale(normalWheelScale, 0.7f));
        seq.SetEase(Ease.OutBack);
        seq.AppendInterval(0.04f);
        // Once the wheel is back at its Start position and scale, plus 0.04 s, the overlay alpha
        // is set to 0 and a fade to 0 starts; 0.01 s later the overlay object is deactivated.
        seq.AppendCallback(() =>
        {
            Color temp = BlackImage.GetComponent<Image>().color;
            temp.a = 0;
            BlackImage.GetComponent<Image>().color = temp;

            BlackImage.GetComponent<Image>().DOFade(0f, 0.5f);
        });
        seq.AppendInterval(0.01f);
        seq.AppendCallback(() =>
        {
            BlackImage.SetActive(false);
        });
    }

}
