/*
 * Spins a flat UI wheel in two phases when no result is known up front: a constant-speed spin for
 * resultSelectTime, then an eased brake that lands the pocket of winningNumber at a set
 * orientation. The result is read from mainRoulette, or drawn at random, only after the first
 * phase ends. SetWheelPosition snaps straight to a number and StopWheel aborts a spin. wheelAngle
 * holds the current rotation and every ApplyWheel call rewrites it. winBall is hidden while the
 * wheel moves and shown again whenever it comes to rest.
 */
using System;
using System.Collections;
using UnityEngine;

public class BrownRoundRouletteWheel : MonoBehaviour
{
    [Header("ROUND WHEEL")]
    public RectTransform roundWheel;

    [Header("WIN BALL")]
    public GameObject winBall;

    [Header("MAIN ROULETTE")]
    public SpinRoulette mainRoulette;

    [Header("RESULT")]
    [Range(0, 36)]
    public int winningNumber;

    /// <summary>
    /// European single-zero pocket sequence; a number's index times 360/37 (about 9.73 degrees) is
    /// its angle on the wheel.
    /// </summary>
    private readonly int[] wheelOrder = new int[]
    {
        0, 32, 15, 19, 4, 21, 2, 25, 17, 34, 6, 27, 13,
        36, 11, 30, 8, 23, 10, 5, 24, 16, 33, 1, 20, 14,
        31, 9, 22, 18, 29, 7, 28, 12, 35, 3, 26
    };

    [Header("UNKNOWN NUMBER SPIN")]
    public float resultSelectTime = 5f;

    [Header("FINAL SETTLE")]
    public float finalSettleTime = 3.4f;

    [Header("SPIN")]
    public int wheelRounds = 6;

    /// <summary>
    /// Current rotation in degrees; it is never wrapped, so it keeps decreasing across spins.
    /// </summary>
    private float wheelAngle;
    /// <summary>
    /// Blocks a second SpinWithoutNumber while one runs; cleared when a spin ends, when it aborts
    /// on an unknown number, or by StopWheel.
    /// </summary>
    private bool isSpinning;

    private void Awake()
    {
        ApplyWheel(wheelAngle);

        if (winBall != null)
            winBall.SetActive(true);
    }

    public void SpinWithoutNumber()
    {
        if (isSpinning)
            return;

        isSpinning = true;
        StopAllCoroutines();

        if (winBall != null)
            winBall.SetActive(false);

        float startWheel = wheelAngle;
        // Example: 6 rounds over 5 s gives 6*360/5 = 432 degrees per second, applied in the
        // negative direction.
        float initialWheelSpeed = wheelRounds * 360f / resultSelectTime;

        StartCoroutine(SpinRoutine(startWheel, initialWheelSpeed));
    }

    private IEnumerator SpinRoutine(float startAngle, float wheelSpeed)
    {
        float timer = 0f;

        // WHEEL SPIN
        while (timer < resultSelectTime)
        {
            timer += Time.deltaTime;

            // Clamping stops the last frame from overshooting when deltaTime pushes timer past
            // resultSelectTime.
            float elapsed =
                Mathf.Min(timer, resultSelectTime);

            float wheel =
                startAngle - wheelSpeed * elapsed;

            ApplyWheel(wheel);

            if (winBall != null)
                winBall.SetActive(false);

            yield return null;
        }

        // Snap to the exact end of phase one so frame timing adds no drift before the brake is
        // planned.
        wheelAngle = startAngle - wheelSpeed * resultSelectTime;
        ApplyWheel(wheelAngle);

        // CURRENT WIN NUMBER
        UpdateWinningNumber();

        int index =
            Array.IndexOf(wheelOrder, winningNumber);

        // A number outside the pocket list ends the spin where phase one stopped, with the ball
        // shown.
        if (index < 0)
        {
            isSpinning = false;

            if (winBall != null)
                winBall.SetActive(true);

            yield break;
        }

        // FINAL BRAKING
        float pocketSize =
            360f / wheelOrder.Length;

        float targetLocalAngle =
            index * pocketSize;

        float currentLocalAngle =
            Mathf.Repeat(wheelAngle, 360f);

        float targetLocalMod =
            Mathf.Repeat(targetLocalAngle, 360f);

        // Example: wheelAngle -2160 wraps to 0, and number 21 (index 5) sits at 48.65, so
        // deltaForward = Repeat(-48.65, 360) = 311.35. Adding 360 makes 671.35, and the wheel ends
        // at -2831.35, which wraps back to 48.65.
        float deltaForward =
            Mathf.Repeat(
                currentLocalAngle - targetLocalMod,
                360f
            );

        // One extra full turn, so the brake is never a tiny nudge, even when the pocket is already
        // lined up.
        float settleFullRounds = 360f;

        float adjustment =
            deltaForward + settleFullRounds;

        float finalAngle =
            wheelAngle - adjustment;

        float delta =
            Mathf.Abs(finalAngle - wheelAngle);

        // Braking from speed v to rest covers d = v t / 2, so t = 2d/v. In the example,
        // 2*671.35/432 is about 3.1 s, which the next line raises to finalSettleTime (3.4 s).
        float settleTime =
            2f * delta / wheelSpeed;

        settleTime =
            Mathf.Max(settleTime, finalSettleTime);

        float settleTimer = 0f;

        float phase2Start = wheelAngle;
        float phase2End = finalAngle;

        while (settleTimer < settleTime)
        {
            settleTimer += Time.deltaTime;

            float rawT =
                Mathf.Clamp01(
                    settleTimer / settleTime
                );

            // 2t - t^2 starts at speed 2*delta/settleTime and ends at zero speed. The start speed
            // matches phase one's unless settleTime was raised to finalSettleTime.
            float easedT =
                2f * rawT - rawT * rawT;

            float wheel =
                Mathf.Lerp(
                    phase2Start,
                    phase2End,
                    easedT
                );

            ApplyWheel(wheel);

            if (winBall != null)
                winBall.SetActive(false);

            yield return null;
        }

        // Snap to the exact target so the resting angle is not off by a partial last frame.
        wheelAngle = phase2End;
        ApplyWheel(wheelAngle);

        isSpinning = false;

        if (winBall != null)
            winBall.SetActive(true);
    }

    /// <summary>
    /// Takes the result from mainRoulette when it is assigned; otherwise draws 0 to 36, since the
    /// int upper bound of Random.Range is exclusive.
    /// </summary>
    private void UpdateWinningNumber()
    {
        if (mainRoulette != null)
        {
            winningNumber =
                mainRoulette.winningNumber;
        }
        else
        {
            winningNumber =
                UnityEngine.Random.Range(0, 37);
        }

        Debug.Log(
            "ROUND WHEEL RESULT = " +
            winningNumber
        );
    }

    /// <summary>
    /// Only place that writes roundWheel's rotation; it also stores the angle so the next spin
    /// starts from it.
    /// </summary>
    private void ApplyWheel(float angle)
    {
        wheelAngle = angle;

        roundWheel.localEulerAngles =
            new Vector3(
                0f,
                0f,
                wheelAngle
            );
    }

    /// <summary>
    /// Places the pocket at index*pocketSize with no animation, e.g. number 32 (index 1) at about
    /// 9.73 degrees; numbers not on the wheel are ignored.
    /// </summary>
    public void SetWheelPosition(int number)
    {
        int index =
            Array.IndexOf(wheelOrder, number);

        if (index < 0)
            return;

        float pocketSize =
            360f / wheelOrder.Length;

        wheelAngle =
            index * pocketSize;

        winningNumber = number;

        ApplyWheel(wheelAngle);

        if (winBall != null)
            winBall.SetActive(true);
    }

    /// <summary>
    /// Aborts any spin and leaves the wheel at its last angle, with the ball shown.
    /// </summary>
    public void StopWheel()
    {
        StopAllCoroutines();
        isSpinning = false;

        if (winBall != null)
            winBall.SetActive(true);
    }
}
