/*
 * Turns one wheel RectTransform about Z so a chosen segment ends up at the wheel's
 * zero-plus-offset angle. setWheelPosition places the wheel instantly. SpinTo tweens
 * currentRotation, an unwrapped angle, past a target corrected for direction plus several full
 * turns, then raises OnSpinFinished with the index. A separate delayed call fires 0.5 s before the
 * spin ends to play the end sound, and on the wheel named AndarWheel it also asks wheelContainer
 * to show the centre number. StopWheel cancels both tweens without raising the event.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class DCWheelController : MonoBehaviour
{
    #region ENUMS

    public enum SpinDirection
    {
        Clockwise,
        AntiClockwise
    }

    #endregion

    #region INSPECTOR FIELDS

    [Header("References")]
    [SerializeField] RectTransform wheel;
    /// <summary>
    /// Degrees added to every SpinTo target; setWheelPosition does not add it.
    /// </summary>
    [SerializeField] float wheelOffset;
    [Header("Wheel")]
    [SerializeField] int totalSegments = 10;

    [Header("Spin")]
    [SerializeField] SpinDirection direction = SpinDirection.AntiClockwise;
    [SerializeField] float spinDuration = 8.1f;
    /// <summary>
    /// Full turns added beyond the nearest target; 7 adds 2520°.
    /// </summary>
    [SerializeField] int minExtraSpins = 7;

    #endregion

    #region EVENTS

    public Action<int> OnSpinFinished;

    #endregion

    #region PRIVATE FIELDS

    /// <summary>
    /// Z angle in degrees, left unwrapped after spins so each later spin starts from the true tween
    /// value.
    /// </summary>
    private float currentRotation;
    private Tween spinTween;
    private Tween endSoundCall;
    public DCWheelContainer wheelContainer;

    #endregion

    #region PROPERTIES

    public bool IsSpinning { get; private set; }

    public int LastResult { get; private set; }

    #endregion

    #region UNITY METHODS

    void Awake()
    {

    }

    #endregion

    /// <summary>
    /// For winNumber 3 with 10 segments the angle is 108°. Unity reads back localEulerAngles in
    /// 0–360, so a value of 252 is folded to -108.
    /// </summary>
    public void setWheelPosition(int winNumber)
    {
        float segmentAngle = 360f / totalSegments;
        float targetRotation = winNumber * segmentAngle;
        wheel.localRotation = Quaternion.Euler(0, 0, targetRotation);
        currentRotation = wheel.localEulerAngles.z;
        if (currentRotation > 180f)
        {
            currentRotation -= 360f;
        }
    }
    #region PUBLIC METHODS
    public void SpinTo(int winIndex)
    {
        // A request made during a spin is dropped, not queued.
        if (IsSpinning)
            return;

        if (winIndex < 0 || winIndex >= totalSegments)
        {
            Debug.LogError(
                $"Invalid winIndex {winIndex}. " +
                $"It must be between 0 and {totalSegments - 1}.");
            return;
        }

        IsSpinning = true;
        LastResult = winIndex;

        spinTween?.Kill();

        // Calculate target rotation
        float segmentAngle = 360f / totalSegments;
        // With offset 0, index 4 and 10 segments, the target is 144.
        float targetRotation = wheelOffset + winIndex * segmentAngle;

        // Make sure rotation moves in the correct direction
        if (direction == SpinDirection.Clockwise)
        {
            // The target steps by whole turns until it is strictly past the current angle in the
            // spin direction. Equality still steps, so landing on the same segment makes at least
            // one turn.
            while (targetRotation >= currentRotation)
                targetRotation -= 360f;
        }
        else
        {
            // With current 500 and target 144, this gives 504; adding 7 extra turns then ends the
            // spin at 3024.
            while (targetRotation <= currentRotation)
                targetRotation += 360f;
        }

        // Add extra spins for visual effect
        float endRotation = direction == SpinDirection.Clockwise
            ? targetRotation - minExtraSpins * 360f
            : targetRotation + minExtraSpins * 360f;

        Debug.Log(
              $"Spin Result: {winIndex}\n" +
              $"Current Rotation: {currentRotation}\n" +
              $"Target Rotation: {targetRotation}\n" +
              $"End Rotation: {endRotation}"
        );

        // The setter writes the wheel's rotation every frame. Quaternion.Euler wraps the angle for
        // display while currentRotation keeps the unwrapped value.
        spinTween = DOTween.To(
                () => currentRotation,
                value =>
                {
                    currentRotation = value;

                    wheel.localRotation =
                        Quaternion.Euler(0f, 0f, currentRotation);
                },
                endRotation,
                spinDuration
            )
            .SetEase(Ease.OutCubic)
            .OnComplete(() =>
            {
                // Snap cleanly to final position
                currentRotation = endRotation;

                wheel.localRotation =
                    Quaternion.Euler(0f, 0f, endRotation);

                // IsSpinning is cleared before the event, so a listener may start a new spin.
                IsSpinning = false;

                OnSpinFinished?.Invoke(winIndex);
            });

        // The call fires at spinDuration minus 0.5 s, which is 7.6 s by default, and is clamped to
        // 0 for short durations. It is timed separately from spinTween, not tied to it.
        endSoundCall = DOVirtual.DelayedCall(Mathf.Max(0, spinDuration - 0.5f), () =>
        {
            // The behaviour is chosen by the wheel object's name; a wheel with any other name
            // plays nothing here.
            if (wheel.name == "BaharWheel")
            {
                AudioManager.Instance.Play_DCWheelEndSound(); Debug.Log("bahar stoped");
            }
            if (wheel.name == "AndarWheel")
            {
                AudioManager.Instance.StopSFX();
                AudioManager.Instance.Play_DCWheelEndSound();
                Debug.Log("Andar stoped");
                wheelContainer.showCenterWinNumber();

            }
        });
    }

    /// <summary>
    /// Kill does not complete the tweens, so OnSpinFinished is not raised, and neither the end sound
    /// nor the centre number comes.
    /// </summary>
    public void StopWheel()
    {
        spinTween?.Kill();
        endSoundCall?.Kill();
        // currentRotation keeps its mid-spin value, so the next SpinTo measures from where the
        // wheel stopped.
        IsSpinning = false;
    }

    #endregion
}
