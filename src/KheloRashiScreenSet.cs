using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KheloRashiScreenSet : MonoBehaviour
{
    [Header ("Animation Duration")]
    public float animationDuration = 0.5f;

    [Header("Transform References for Positions")]
    public RectTransform WheelItems;
    public RectTransform BetItems;
    public RectTransform PlayWinBox;
    public RectTransform CoinItems;
    public RectTransform ButtonItems;
    public RectTransform Clock;

    private Sequence layoutSequence;

    private void Start()
    {
        // Starts in the betting layout with no animation.
        BetCondition();
    }

    // Switches all elements to the Bet Condition layout immediately
    public void BetCondition()
    {
        // The wheel sits 800 units up, hidden in the betting layout; this matches the target in
        // AnimatedBetCondition.
        WheelItems.anchoredPosition = new Vector3(0, 800, 0);
        BetItems.anchoredPosition = new Vector3(-194.6f, 0, 0);
        BetItems.GetComponent<GridLayoutGroup>().spacing = new Vector2(140, 95);

        PlayWinBox.anchoredPosition = new Vector2(-191.7f, 0);
        CoinItems.anchoredPosition = new Vector3(-340, -13.8f, 0);
        ButtonItems.anchoredPosition = new Vector3(-142.4f, 81.8f, 0);
        Clock.anchoredPosition = new Vector3(-53.69995f, 12, 0);
    }

    // Switches all elements to the Rotation Condition layout immediately
    public void RotationCondition()
    {
        // These targets must match those in AnimatedRotationCondition, or instant and animated
        // layouts end up different.
        WheelItems.anchoredPosition = new Vector3(0, 0, 0);
        BetItems.anchoredPosition = new Vector3(420, 0, 0);
        BetItems.GetComponent<GridLayoutGroup>().spacing = new Vector2(80, 95);

        PlayWinBox.anchoredPosition = new Vector2(335, 0);
        CoinItems.anchoredPosition = new Vector3(500, -13.8f, 0);
        ButtonItems.anchoredPosition = new Vector3(500, 81.8f, 0);
        Clock.anchoredPosition = new Vector3(500, 12, 0);
    }

    // Animates the layout transition to the Rotation Condition
    public void AnimatedRotationCondition()
    {
        // Kills the running transition and any tweens on these rects first, so a transition started
        // mid-way through the other one does not keep pulling the same panels back.
        layoutSequence?.Kill();
        WheelItems.DOKill();
        BetItems.DOKill();
        PlayWinBox.DOKill();
        CoinItems.DOKill();
        ButtonItems.DOKill();
        Clock.DOKill();

        Sequence rotationSequence = DOTween.Sequence();
        layoutSequence = rotationSequence;

        // Each Join lands at time zero, so all six moves run together and finish after
        // animationDuration.
        rotationSequence.Join(WheelItems.DOAnchorPos(new Vector2(0, 0), animationDuration));
        rotationSequence.Join(BetItems.DOAnchorPos(new Vector2(420, 0), animationDuration));
        rotationSequence.Join(PlayWinBox.DOAnchorPos(new Vector2(335, 0), animationDuration));
        rotationSequence.Join(CoinItems.DOAnchorPos(new Vector2(500, -13.8f), animationDuration));
        rotationSequence.Join(ButtonItems.DOAnchorPos(new Vector2(500, 81.8f), animationDuration));
        rotationSequence.Join(Clock.DOAnchorPos(new Vector2(500, 12), animationDuration));

        // The ease applies to the whole sequence, not to each joined tween.
        rotationSequence.SetEase(Ease.OutCubic); // Optional: For a smoother animation

        // Grid spacing is not tweened; it snaps at the start while the panels are still sliding.
        BetItems.GetComponent<GridLayoutGroup>().spacing = new Vector2(80, 95);
    }

    // Animates the layout transition to the Bet Condition
    public void AnimatedBetCondition()
    {
        layoutSequence?.Kill();
        WheelItems.DOKill();
        BetItems.DOKill();
        PlayWinBox.DOKill();
        CoinItems.DOKill();
        ButtonItems.DOKill();
        Clock.DOKill();

        Sequence betSequence = DOTween.Sequence();
        layoutSequence = betSequence;

        betSequence.Join(WheelItems.DOAnchorPos(new Vector2(0, 800), animationDuration));
        betSequence.Join(BetItems.DOAnchorPos(new Vector2(-194.6f, 0), animationDuration));
        betSequence.Join(PlayWinBox.DOAnchorPos(new Vector2(-191.7f, 0), animationDuration));
        betSequence.Join(CoinItems.DOAnchorPos(new Vector2(-340, -13.8f), animationDuration));
        betSequence.Join(ButtonItems.DOAnchorPos(new Vector2(-142.4f, 81.8f), animationDuration));
        betSequence.Join(Clock.DOAnchorPos(new Vector2(-53.69995f, 12), animationDuration));

        betSequence.SetEase(Ease.OutCubic); // Optional: For a smoother animation

        // Spacing snaps back to 140 at once, before the panels arrive.
        BetItems.GetComponent<GridLayoutGroup>().spacing = new Vector2(140, 95);
    }

    private void OnDestroy()
    {
        // Ensure any ongoing animations are stopped when the object is destroyed
        layoutSequence?.Kill();
        WheelItems.DOKill();
        BetItems.DOKill();
        PlayWinBox.DOKill();
        CoinItems.DOKill();
        ButtonItems.DOKill();
        Clock.DOKill();
    }
}
