/*
 * Animates a bonus multiplier popup in three DOTween stages that chain through OnComplete
 * callbacks: a scale-up entrance, an opening stage that swaps the closed box for the open box
 * under an explosion and shows the multiplier text, then an endless float-and-pulse idle loop.
 * ShowBonus starts the chain, and HideBonus or KillAnimations stops whichever stage is running.
 * Awake records the popup's anchored position and the open box's scale, and every stage and the
 * hide step reset to those values. Awake must therefore run before ShowBonus is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class BonusPopupAnimator : MonoBehaviour
{
    [Header("References")]
    public RectTransform popup;
    public TMP_Text bonusTxt;

    public Image OpenBox;
    public Image ClosedBox;

    public GameObject explosion;

    [Header("Entrance")]
    public float startScale = 0.6f;
    public float overshootScale = 1.1f;
    public float entranceDuration = 0.65f;

    [Header("Explosion Animation")]
    public float explosionDelay = 0.15f;
    public float explosionDuration = 0.4f;
    public float openBoxStartScale = 0.7f;
    public float openBoxDuration = 0.35f;

    [Header("Idle Animation")]
    public float floatAmount = 5f;
    public float floatDuration = 1.5f;
    public float pulseScale = 1.015f;
    public float pulseDuration = 1.5f;

    private Sequence entranceSequence;
    private Sequence openingSequence;
    private Sequence idleSequence;
    private Tween hideTween;

    /// <summary>
    /// Recorded once in Awake. The idle loop always floats relative to this value, so repeated
    /// shows never drift the popup's resting height.
    /// </summary>
    private Vector2 originalPosition;
    private Vector3 originalOpenBoxScale;

    private int currentBonus;
    public popperEffect popper;

    private void Awake()
    {
        // Captured before any scale or position is changed, so these are the authored layout
        // values.
        originalPosition = popup.anchoredPosition;
        originalOpenBoxScale = OpenBox.rectTransform.localScale;

        popup.localScale = Vector3.zero;

        bonusTxt.text = "";
        explosion.SetActive(false);

        popup.gameObject.SetActive(false);
    }

    public void ShowBonus(int bonus)
    {
        // Stops any stage still running from an earlier call before the transforms are reset.
        // Without this, old tweens would keep driving the same popup and box.
        KillAnimations();

        currentBonus = bonus;

        popup.gameObject.SetActive(true);

        explosion.SetActive(false);

        OpenBox.enabled = false;
        ClosedBox.enabled = true;

        bonusTxt.text = "";

        popup.anchoredPosition = originalPosition;
        // With the defaults, the entrance eases out-back from 0.6 to 1.1 over 0.65s, then settles
        // to 1 over 0.2s, for 0.85s in total.
        popup.localScale = Vector3.one * startScale;

        OpenBox.rectTransform.localScale = originalOpenBoxScale;

        entranceSequence = DOTween.Sequence();

        entranceSequence.Append(
            popup.DOScale(overshootScale, entranceDuration)
                 .SetEase(Ease.OutBack)
        );

        entranceSequence.Append(
            popup.DOScale(1f, 0.2f)
                 .SetEase(Ease.OutQuad)
        );

        // The opening stage starts only after the entrance has fully played. A kill before that
        // point prevents it from ever starting.
        entranceSequence.OnComplete(StartOpeningAnimation);
    }

    void StartOpeningAnimation()
    {
        openingSequence = DOTween.Sequence();

        // Explosion appears
        openingSequence.AppendCallback(() =>
        {
            // Switching the object off and back on runs its components' disable and enable
            // handlers again, even when it was already active.
            explosion.SetActive(false);
            explosion.SetActive(true);
        });

        // Delay before swap
        openingSequence.AppendInterval(explosionDelay);

        // Swap images + number
        openingSequence.AppendCallback(() =>
        {
            ClosedBox.enabled = false;
            OpenBox.enabled = true;

            // With the default of 0.7, the open box starts at 70% of its authored scale and grows
            // back to full size with an out-back ease over 0.35s.
            OpenBox.rectTransform.localScale =
                originalOpenBoxScale * openBoxStartScale;

            // For example, a bonus of 5 displays "5X".
            bonusTxt.text = currentBonus.ToString() + "X";
        });

        // Smooth scale animation
        openingSequence.Append(
            OpenBox.rectTransform
                .DOScale(originalOpenBoxScale, openBoxDuration)
                .SetEase(Ease.OutBack)
        );

        // Keep explosion visible while animation plays
        openingSequence.AppendInterval(explosionDuration);

        // Remove explosion only after animation finishes
        openingSequence.AppendCallback(() =>
        {
            // With the defaults, the explosion is on from 0s, the swap happens at 0.15s, the box
            // grows until 0.5s, and the explosion is switched off at 0.9s.
            explosion.SetActive(false);
        });

        openingSequence.OnComplete(StartIdleAnimation);
    }
    void StartIdleAnimation()
    {
        idleSequence?.Kill();
        
        // The popper plays only for a bonus of exactly 50, and only when the round also won
        // something.
        if(currentBonus==50 && gameData.winAmount >0)
        {
            popper.Play();
        }

        // Snaps back to the base position and unit scale, so the loop starts from the same point
        // on every show.
        popup.anchoredPosition = originalPosition;
        popup.localScale = Vector3.one;

        idleSequence = DOTween.Sequence();

        idleSequence.Append(
            popup.DOAnchorPosY(
                    originalPosition.y + floatAmount,
                    floatDuration,
                    false)
                 .SetEase(Ease.InOutSine)
        );

        // Join runs the pulse alongside the rise just appended. Each half of the loop lasts the
        // longer of floatDuration and pulseDuration, which is 1.5s with the defaults.
        idleSequence.Join(
            popup.DOScale(pulseScale, pulseDuration)
                 .SetEase(Ease.InOutSine)
        );

        idleSequence.Append(
            popup.DOAnchorPosY(
                    originalPosition.y,
                    floatDuration,
                    false)
                 .SetEase(Ease.InOutSine)
        );

        idleSequence.Join(
            popup.DOScale(1f, pulseDuration)
                 .SetEase(Ease.InOutSine)
        );

        // A loop count of -1 repeats indefinitely. With the defaults each cycle lasts 3s, until
        // KillAnimations stops it.
        idleSequence.SetLoops(-1);
    }

    public void HideBonus()
    {
        KillAnimations();

        explosion.SetActive(false);

        // Shrinks the popup to zero over 0.25s with an in-back ease. The popup is deactivated and
        // its layout values restored only once the tween completes.
        hideTween =
            popup.DOScale(0f, 0.25f)
                 .SetEase(Ease.InBack)
                 .OnComplete(() =>
                 {
                     popup.gameObject.SetActive(false);

                     popup.anchoredPosition = originalPosition;
                     popup.localScale = Vector3.one;

                     OpenBox.rectTransform.localScale = originalOpenBoxScale;
                 });
    }

    /// <summary>
    /// Kills the stored sequences and also every tween targeting the two transforms. This also
    /// catches tweens that are not held in a field, such as those nested inside a sequence.
    /// </summary>
    void KillAnimations()
    {
        entranceSequence?.Kill();
        openingSequence?.Kill();
        idleSequence?.Kill();
        hideTween?.Kill();

        OpenBox.rectTransform.DOKill();
        popup.DOKill();
    }

    private void OnDestroy()
    {
        // Stops the tweens so none keep running against this popup after it is destroyed.
        KillAnimations();
    }
}
