/*
 * Spins a UI wheel of totalSegments equal segments to a chosen segment with a DOTween tween and
 * reports the result. SpinTo picks an end angle at least minExtraSpins full turns away in the set
 * direction and tweens the z rotation with an ease-out. OnComplete pins the final angle and raises
 * OnSpinFinished. currentRotation carries the angle between spins so each spin starts where the
 * last one stopped, and setWheelPosition can set it directly. Shortly before the end, a delayed
 * call plays the end sound for the wheel named Wheel3.
 */
using UnityEngine;
using DG.Tweening;
using System;

/// <summary>
/// Classic Roulette Wheel Controller (Stable – No Tilt / No Roll)
/// </summary>
public class TplFunWheelController : MonoBehaviour
{
    public enum SpinDirection
    {
        Clockwise,
        AntiClockwise
    }

    [Header("Wheel")]
    [SerializeField] private int totalSegments = 12;

    [Header("References")]
    [SerializeField] private RectTransform wheel;
    [SerializeField] private float wheelOffset;

    [Header("Spin")]
    [SerializeField] private SpinDirection direction = SpinDirection.AntiClockwise;
    [SerializeField] private float spinDuration = 8.1f;
    [SerializeField] private int minExtraSpins = 7;

    /// <summary>
    /// Raised with the winning index once the tween completes.
    /// </summary>
    public Action<int> OnSpinFinished;

    /// <summary>
    /// Unwrapped z angle in degrees. Each spin adds or subtracts whole turns, so the value can grow
    /// far past ±360.
    /// </summary>
    private float currentRotation;
    private Tween spinTween;
    private Tween endCallTween;
    public TplFun TplFunClass;

    public bool IsSpinning { get; private set; }
    public int LastResult { get; private set; }

    void Awake()
    {
        
    }

    /// <summary>
    /// Places the wheel at the segment angle with no offset or animation. It then syncs
    /// currentRotation, in the range -180 to 180, so the next spin starts from it.
    /// </summary>
    public void setWheelPosition(int winNumber)
    {
        float segmentAngle = 360f / totalSegments;
        float winAngle = winNumber * segmentAngle;

        wheel.localRotation = Quaternion.Euler(0f, 0f, winAngle);
        currentRotation = wheel.localEulerAngles.z;

        if (currentRotation > 180f)
            currentRotation -= 360f;
    }

    public void SpinTo(int winIndex)
    {
        // A call made during a spin is ignored rather than restarting the spin.
        if (IsSpinning) return;

        if (winIndex < 0 || winIndex >= totalSegments)
        {
            Debug.LogError(
                $"Invalid winIndex {winIndex}. " +
                $"It must be between 0 and {totalSegments - 1}."
            );
            return;
        }

        IsSpinning = true;
        LastResult = winIndex;

        spinTween?.Kill();

        float segmentAngle = 360f / totalSegments;
        // With 12 segments each one is 30 degrees, so index 3 aims at wheelOffset + 90.
        float targetAngle = wheelOffset + winIndex * segmentAngle;

        float endRotation;

        if (direction == SpinDirection.AntiClockwise)
        {
            // Steps the target down by whole turns until it is strictly below the current angle,
            // then adds minExtraSpins more turns. Starting from 0 with a target of 90, the target
            // becomes -270, and with 7 extra spins the end is -270 - 2520 = -2790.
            while (targetAngle >= currentRotation)
                targetAngle -= 360f;

            endRotation = targetAngle - minExtraSpins * 360f;
        }
        else
        {
            // Mirror case: starting from 0 with a target of 90, the target stays 90, so the end is
            // 90 + 2520 = 2610.
            while (targetAngle <= currentRotation)
                targetAngle += 360f;

            endRotation = targetAngle + minExtraSpins * 360f;
        }

        Debug.Log(
            $"Spin Result: {winIndex}\n" +
            $"Current Rotation: {currentRotation}\n" +
            $"Target Rotation: {targetAngle}\n" +
            $"End Rotation: {endRotation}"
        );

        // The getter and setter work on currentRotation, so it follows the wheel every frame and
        // stays correct even if the spin is stopped partway.
        spinTween = DOTween.To(
                () => currentRotation,
                value =>
                {
                    currentRotation = value;
                    wheel.localRotation = Quaternion.Euler(0f, 0f, currentRotation);
                },
                endRotation,
                spinDuration
            )
            .SetEase(Ease.OutCubic)
            .OnComplete(() =>
            {
                // Sets the exact end angle again before clearing IsSpinning, so the wheel rests
                // exactly on the target.
                currentRotation = endRotation;
                wheel.localRotation = Quaternion.Euler(0f, 0f, endRotation);
                IsSpinning = false;
                OnSpinFinished?.Invoke(winIndex);
            });
        // Fires 0.4 s before the tween ends, clamped at 0 for short durations; with 8.1 s it fires
        // at 7.7 s.
        endCallTween = DOVirtual.DelayedCall(Mathf.Max(0f, spinDuration-0.4f), () =>
        {
            // Only the wheel whose object is named Wheel3 plays the end sound and stops the centre
            // animation; other wheels that use this controller stay silent.
            if(wheel.name=="Wheel3")
            {
                AudioManager.Instance.TplFun_PlayWheelEndSound();
                TplFunClass.stopCenterAnim();
            }
        });
    }

    /// <summary>
    /// Killing the tween skips OnComplete, so OnSpinFinished is not raised and currentRotation
    /// stays where the tween left it. The end sound's delayed call is killed with it.
    /// </summary>
    public void StopWheel()
    {
        spinTween?.Kill();
        endCallTween?.Kill();
        IsSpinning = false;
    }
}
