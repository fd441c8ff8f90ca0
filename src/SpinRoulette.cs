/*
 * Animates a tilted roulette wheel and a ball circling it, both as z rotations under an x/y tilt
 * of wheelX and wheelY. SpinWithoutNumber spins both at constant speed for resultSelectTime while
 * ReceiveServerResult is expected. Then they brake together so the ball ends over the winning
 * pocket, and manager.WheelRotationCompleted is called, or manager.closeThisGame if no result
 * came. SpinToNumber handles a number known in advance, and SetWheelPosition snaps to a number.
 * Every pose goes through ApplyPositions, which stores wheelAngle and ballAngle, and idle rotation
 * runs between spins.
 */
using System;
using System.Collections;
using UnityEngine;

public class SpinRoulette : MonoBehaviour
{
    [Header("REFERENCES")]
    public RectTransform wheel;
    public RectTransform ballPivot;
    public RectTransform ball;

    [Header("PERSPECTIVE")]
    public float wheelX = 64f;
    public float wheelY;

    [Header("KNOWN NUMBER SPIN")]
    public float spinDuration = 5f;

    public int wheelRounds = 6;
    public int minimumBallRounds = 10;

    [Header("BALL")]
    public float ballRadius = 130f;
    public float ballStartExtraRadius = 50f;

    [Header("UNKNOWN NUMBER SPIN")]
    public int unknownBallRounds = 5;
    /// <summary>
    /// Whole turns the ball makes during the brake beyond its first alignment with the pocket.
    /// </summary>
    public float finalBallExtraRounds = 2f;
    public float resultSelectTime = 4f;
    public float finalSettleTime = 3.5f;

    [Header("IDLE")]
    public bool idleRotate = true;
    public float idleWheelSpeed = 20f;

    [Header("RESULT")]
    [Range(0, 36)]
    public int winningNumber;

    /// <summary>
    /// Same single-zero pocket sequence as the round wheel; index*360/37 is a pocket's angle.
    /// </summary>
    private readonly int[] wheelOrder =
        new int[]
        {
            0, 32, 15, 19, 4, 21, 2, 25, 17, 34, 6, 27, 13,
            36, 11, 30, 8, 23, 10, 5, 24, 16, 33, 1, 20, 14,
            31, 9, 22, 18, 29, 7, 28, 12, 35, 3, 26
        };

    private float wheelAngle;
    private float ballAngle;
    private bool isSpinning;
    /// <summary>
    /// Set by ReceiveServerResult and checked once, when phase one of the unknown-number spin ends.
    /// </summary>
    private bool resultReceived;

    private int currentPocketIndex;

    /// <summary>
    /// Must be assigned: SpinWithoutNumber and SetWheelPosition call it with no null check.
    /// </summary>
    public BrownRoundRouletteWheel roundWheel;
    public BrownRoulette manager;
    
    /// <summary>
    /// Applies the initial angles and resting radius so all three transforms agree before any spin.
    /// </summary>
    private void Awake()
    {
        ApplyPositions(
            wheelAngle,
            ballAngle,
            ballRadius
        );
    }

    /// <summary>
    /// Idle rotation begins only when idleRotate is set.
    /// </summary>
    private void Start()
    {
        if (idleRotate)
            StartCoroutine(IdleRotation());
    }

    /// <summary>
    /// Puts the wheel at 0 and the ball at minus the pocket angle, so the ball sits over that
    /// pocket; e.g. number 4 (index 4) puts the ball at about -38.92 degrees. The round wheel is
    /// snapped to the same number.
    /// </summary>
    public void SetWheelPosition(int lastWinningNumber)
    {
        int targetIndex =
            Array.IndexOf(
                wheelOrder,
                lastWinningNumber
            );

        if (targetIndex < 0)
            return;

        float pocketSize =
            360f / wheelOrder.Length;

        wheelAngle = 0f;

        ballAngle =
            -(targetIndex * pocketSize);

        currentPocketIndex = targetIndex;
        winningNumber = lastWinningNumber;

        ApplyPositions(
            wheelAngle,
            ballAngle,
            ballRadius
        );

        roundWheel.SetWheelPosition(lastWinningNumber);
    }
    public void SpinToNumber(
        int number
    )
    {
        // Ignored while a spin runs; a number not on the wheel returns before any state changes.
        if (isSpinning)
            return;

        int targetIndex =
            Array.IndexOf(
                wheelOrder,
                number
            );

        if (targetIndex < 0)
            return;

        isSpinning = true;
        // Ends idle rotation and any earlier coroutine on this component before the new spin
        // starts.
        StopAllCoroutines();

        winningNumber = number;
        currentPocketIndex = targetIndex;

        // The ball jumps out to the start radius at once; the coroutine pulls it back in.
        ball.localPosition =
            new Vector3(
                0f,
                ballRadius
                + ballStartExtraRadius,
                0f
            );

        float pocketSize =
            360f /
            wheelOrder.Length;

        float startWheel =
            wheelAngle;

        // Whole turns in the negative direction, so the wheel ends at its starting orientation.
        float endWheel =
            startWheel
            - wheelRounds
            * 360f;

        float relativePocketAngle =
            -(
                targetIndex
                * pocketSize
            );

        // The ball is over the pocket when ball = wheel + pocket angle, because both rotate about
        // the same axis.
        float baseEndBall =
            endWheel
            + relativePocketAngle;

        // Lift the target by whole turns until it is ahead of the ball, so the ball only moves
        // forward; e.g. wheel -2160, pocket -38.92 and ball 100 give -2198.92, lifted 7 times to
        // 321.08.
        while (
            baseEndBall
            <= ballAngle
        )
        {
            baseEndBall +=
                360f;
        }

        // Continuing the example, 10 minimum rounds give 321.08 + 3600 = 3921.08.
        float endBall =
            baseEndBall
            + minimumBallRounds
            * 360f;

        StartCoroutine(
            KnownNumberSpin(
                startWheel,
                endWheel,
                ballAngle,
                endBall
            )
        );
    }

    // ==========================================
    // UNKNOWN NUMBER FLOW
    // ==========================================

    public void SpinWithoutNumber()
    {
        // Ignored during a spin; otherwise resultReceived is reset, so ReceiveServerResult must
        // come after this call to count for the round.
        if (isSpinning)
            return;

        isSpinning = true;
        resultReceived = false;
        // The round wheel runs its own timing (resultSelectTime 5 s by default there, 4 s here),
        // so the two finish separately.
        roundWheel.SpinWithoutNumber();
        AudioManager.Instance.Roulette_PlayCommonWheelSound();

        // Stops only this component's coroutines, ending idle rotation; the round wheel's spin
        // keeps running.
        StopAllCoroutines();

        ball.localPosition =
            new Vector3(
                0f,
                ballRadius
                + ballStartExtraRadius,
                0f
            );

        float startWheel =
            wheelAngle;

        float startBall =
            ballAngle;

        // Defaults: the ball moves at 5*360/4 = 450 deg/s forward and the wheel at 6*360/5 = 432
        // deg/s backward; wheelSpeed uses spinDuration, so the wheel covers 1728 degrees in the 4
        // s phase.
        float ballSpeed =
            unknownBallRounds
            * 360f
            / resultSelectTime;

        float wheelSpeed =
            wheelRounds
            * 360f
            / spinDuration;

        StartCoroutine(
            UnknownNumberSpin(
                startWheel,
                startBall,
                ballSpeed,
                wheelSpeed
            )
        );
    }

    private IEnumerator UnknownNumberSpin(
        float startWheel,
        float startBall,
        float ballSpeed,
        float wheelSpeed
    )
    {
        float timer = 0f;

        // PHASE 1
        while (
            timer
            < resultSelectTime
        )
        {
            timer += Time.deltaTime;

            float elapsed =
                Mathf.Min(
                    timer,
                    resultSelectTime
                );

            // The wheel turns negative and the ball positive, so they counter-rotate.
            float wheel =
                startWheel
                - wheelSpeed
                * elapsed;

            float ball =
                startBall
                + ballSpeed
                * elapsed;

            float t =
                Mathf.Clamp01(
                    elapsed
                    / resultSelectTime
                );

            // The ball spirals in linearly from the start radius to ballRadius over phase one.
            float radius =
                Mathf.Lerp(
                    ballRadius
                    + ballStartExtraRadius,
                    ballRadius,
                    t
                );

            ApplyPositions(
                wheel,
                ball,
                radius
            );

            yield return null;
        }

        // Snap to the exact phase-one end values to drop frame-timing error.
        ballAngle =
            startBall
            + unknownBallRounds
            * 360f;

        wheelAngle =
            startWheel
            - wheelSpeed
            * resultSelectTime;

        ApplyPositions(
            wheelAngle,
            ballAngle,
            ballRadius
        );

        // ==========================================
        // NO SERVER RESULT
        // ==========================================

        if (!resultReceived)
        {
            // With no result, the manager is told to close the game and the coroutine ends without
            // a brake phase.
            Debug.Log("No result");
            manager.closeThisGame();
            yield break;
        }

        // ==========================================
        // RESULT RECEIVED
        // ==========================================

        int targetIndex =
            Array.IndexOf(
                wheelOrder,
                winningNumber
            );

        // A number not on the wheel clears isSpinning and leaves the pose where phase one ended,
        // with no completion callback.
        if (targetIndex < 0)
        {
            isSpinning = false;
            yield break;
        }

        currentPocketIndex =
            targetIndex;

        float pocketSize =
            360f /
            wheelOrder.Length;

        float relativePocketAngle =
            -(
                targetIndex
                * pocketSize
            );

        // ==========================================
        // CURRENT PHYSICS SPEED
        // ==========================================

        float currentWheelSpeed =
            wheelSpeed;

        float currentBallSpeed =
            ballSpeed;

        // ==========================================
        // SPEND TIME AVAILABLE
        // ==========================================

        float spendTime =
            finalSettleTime;

        // ==========================================
        // WHEEL ANGLE SPENT
        //
        // Braking from the current speed to rest
        // within spendTime covers V0 t / 2.
        // ==========================================

        float wheelTravel =
            (currentWheelSpeed * spendTime) / 2;

        // Example: 432 deg/s braking over 3.5 s covers 756 degrees.
        float predictedWheel =
            wheelAngle
            - wheelTravel;

        // ==========================================
        // RELATIVE BALL POSITION
        //
        // pocket = -(index × pocketSize)
        //
        // target = predictedWheel + pocket
        //
        // Expand upward until:
        //
        // target > currentBallAngle
        //
        // Then add finalBallExtraRounds full
        // rounds so the ball remains visibly
        // rotating before final approach.
        // ==========================================

        float predictedBallAngle =
            predictedWheel
            + relativePocketAngle;

        // Same forward-only rule as SpinToNumber: the pocket target is lifted by whole turns until
        // it is ahead of the ball.
        while (
            predictedBallAngle
            <= ballAngle
        )
        {
            predictedBallAngle +=
                360f;
        }

        // Example with start angles 0 and number 4: phase one ends at wheel -1728 and ball 1800,
        // the wheel stop is -2484, and target -2522.92 is lifted 13 turns to 2157.08. Adding 720
        // gives 2877.08, a travel of 1077.08 that needs 2*1077.08/450, about 4.79 s.
        predictedBallAngle +=
            finalBallExtraRounds * 360f;

        // ==========================================
        // REQUIRED BALL TRAVEL
        // ==========================================

        float ballTravel =
            predictedBallAngle
            - ballAngle;

        // ==========================================
        // BALL SETTLE TIME
        //
        // Time for the ball to brake from its
        // current speed to rest over ballTravel:
        //
        // t = 2S / V0
        //
        // at least 2 seconds.
        // ==========================================

        float ballSettleTime =
            2f
            * ballTravel
            / currentBallSpeed;

        ballSettleTime =
            Mathf.Max(
                ballSettleTime,
                2f
            );

        // ==========================================
        // MINIMUM SETTLE TIME
        // ==========================================

        float settleTime =
            Mathf.Max(
                spendTime,
                ballSettleTime
            );

        // ==========================================
        // RECOMPUTE TRAVEL USING FINAL TIME
        // ==========================================

        wheelTravel =
        (
            currentWheelSpeed
            *
            settleTime
        )
        /
        2f;

        // The longer time moves the wheel's stop point, so the ball target is rebuilt from it; the
        // ball's braking start speed is then 2*(end - start)/settleTime.
        predictedWheel =
            wheelAngle
            - wheelTravel;

        // Continuing the example: over 4.79 s the wheel travels about 1034 degrees to -2762, and
        // the ball target becomes 1879.09 + 720 = 2599.09.
        predictedBallAngle =
            predictedWheel
            + relativePocketAngle;

        while (
            predictedBallAngle
            <= ballAngle
        )
        {
            predictedBallAngle +=
                360f;
        }

        predictedBallAngle +=
            finalBallExtraRounds * 360f;

        // ==========================================
        // PHASE 2
        //
        // FULL BRAKING MODEL
        //
        // NOT CONSTANT VELOCITY.
        //
        // CONSTANT DECELERATION.
        // ==========================================

        float phase2Timer = 0f;

        float phase2StartWheel =
            wheelAngle;

        float phase2StartBall =
            ballAngle;

        float phase2EndWheel =
            predictedWheel;

        float phase2EndBall =
            predictedBallAngle;

        // ==========================================
        // FINAL RUNTIME BRAKING FLOW
        // ==========================================

        while (
            phase2Timer
            < settleTime
        )
        {
            phase2Timer +=
                Time.deltaTime;

            float rawT =
                Mathf.Clamp01(
                    phase2Timer
                    / settleTime
                );

            // ======================================
            // CONSTANT DECELERATION
            //
            // eased01 = 2t − t²
            //
            // applied to both wheel and ball.
            // ======================================

            float eased01 =
                2f * rawT
                - rawT * rawT;

            // Both use the same eased time, so the offset between ball and wheel moves smoothly to
            // the pocket angle and ends exactly on it.
            float wheel =
                Mathf.Lerp(
                    phase2StartWheel,
                    phase2EndWheel,
                    eased01
                );

            float ball =
                Mathf.Lerp(
                    phase2StartBall,
                    phase2EndBall,
                    eased01
                );

            ApplyPositions(
                wheel,
                ball,
                ballRadius
            );

            yield return null;
        }

        // ==========================================
        // FINAL SNAP
        // ==========================================

        wheelAngle =
            phase2EndWheel;

        // Snap to the planned end so the ball rests exactly over the pocket.
        ballAngle =
            phase2EndBall;

        ApplyPositions(
            wheelAngle,
            ballAngle,
            ballRadius
        );

        isSpinning = false;

        // The end sound and WheelRotationCompleted fire only on this path, after the final pose is
        // applied.
        AudioManager.Instance.BrownSpinRlt_PlayWheelEndSound();
        manager.WheelRotationCompleted();

        if (idleRotate)
            StartCoroutine(
                IdleRotation()
            );
    }

    // ==========================================
    // KNOWN NUMBER FLOW
    // ==========================================

    private IEnumerator KnownNumberSpin(
        float startWheel,
        float endWheel,
        float startBall,
        float endBall
    )
    {
        float timer = 0f;

        while (
            timer < spinDuration
        )
        {
            timer += Time.deltaTime;

            float t =
                Mathf.Clamp01(
                    timer
                    / spinDuration
                );

            // SmoothStep eases in and out, so this spin starts and ends at rest.
            float eased =
                Mathf.SmoothStep(
                    0f,
                    1f,
                    t
                );

            float wheel =
                Mathf.Lerp(
                    startWheel,
                    endWheel,
                    eased
                );

            float ballPosition =
                Mathf.Lerp(
                    startBall,
                    endBall,
                    eased
                );

            float radius =
                Mathf.Lerp(
                    ballRadius
                    + ballStartExtraRadius,
                    ballRadius,
                    eased
                );

            ApplyPositions(
                wheel,
                ballPosition,
                radius
            );

            yield return null;
        }

        wheelAngle = endWheel;
        ballAngle = endBall;

        ApplyPositions(
            wheelAngle,
            ballAngle,
            ballRadius
        );

        // No manager callback on this path; only idle rotation resumes, if enabled.
        isSpinning = false;

        if (idleRotate)
            StartCoroutine(
                IdleRotation()
            );
    }

    // ==========================================
    // SERVER RESULT
    // ==========================================

    public void ReceiveServerResult(
        int winNo
    )
    {
        // Only records the number; it must arrive before phase one of SpinWithoutNumber ends to be
        // used.
        resultReceived = true;
        winningNumber = winNo;

        Debug.Log("Winning Number Selected = "+winningNumber);
    }

    // ==========================================
    // APPLY
    // ==========================================

    private void ApplyPositions(
        float newWheelAngle,
        float newBallAngle,
        float radius
    )
    {
        wheelAngle = newWheelAngle;
        ballAngle = newBallAngle;

        // ballPivot carries the ball around the wheel centre, and the ball sits radius units along
        // the pivot's local y axis.
        wheel.localEulerAngles =
            new Vector3(
                wheelX,
                wheelY,
                wheelAngle
            );

        ballPivot.localEulerAngles =
            new Vector3(
                wheelX,
                wheelY,
                ballAngle
            );

        ball.localPosition =
            new Vector3(
                0f,
                radius,
                0f
            );
    }

    // ==========================================
    // IDLE
    // ==========================================

    private IEnumerator IdleRotation()
    {
        // Wheel and ball turn by the same delta, so the ball keeps its pocket; 20 deg/s at 60 fps
        // is about 0.33 degrees a frame.
        while (idleRotate)
        {
            float delta =
                idleWheelSpeed
                * Time.deltaTime;

            wheelAngle -= delta;
            ballAngle -= delta;

            ApplyPositions(
                wheelAngle,
                ballAngle,
                ballRadius
            );

            yield return null;
        }
    }
    /// <summary>
    /// Also cancels any spin in progress, leaving wheel and ball where they are, and clears
    /// isSpinning.
    /// </summary>
    public void StopIdleRotation()
    {
        idleRotate = false;

        StopAllCoroutines();

        isSpinning = false;
    }

    public void StartIdleRotation()
    {
        // Refused during a spin so idle rotation never cuts a spin short.
        if (isSpinning)
            return;

        idleRotate = true;

        StopAllCoroutines();

        StartCoroutine(IdleRotation());
    }
}
