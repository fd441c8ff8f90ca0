/*
 * Animates a tilted roulette wheel and an orbiting ball so that the ball ends over a requested
 * number's pocket. The wheel and ballPivot turn about Z with the fixed wheelX/wheelY tilt, so the
 * two Z angles decide which pocket the ball is over. SetWheelPosition places the ball without
 * motion. SpinToNumber works out end angles for SpinRoutine, which notifies manager and then
 * restarts idle turning. Every coroutine reads and writes the stored angles, so each entry point
 * stops running coroutines before starting another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class FunRltWheelNew : MonoBehaviour
{
    [Header("Perspective")]
    public float wheelX = 64f;     // 60-70 for perspective

    [Header("References")]
    public RectTransform wheel;
    public RectTransform ballPivot;
    public RectTransform ball;

    [Header("Main Spin")]
    public float spinDuration = 8f;
    public AnimationCurve speedCurve =
        AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("Spin Settings")]
    public int wheelRounds = 6;
    public int minimumBallRounds = 10;
    public float ballRadius = 130f;
    public float ballStartExtraRadius = 50f;
    public float wheelY;

    [Header("Idle Rotation")]
    public bool idleRotate = true;
    public float idleWheelSpeed = 20f;
    // Single-zero wheel order
    private readonly int[] wheelOrder = new int[]
    {
        0,32,15,19,4,21,2,25,17,34,
        6,27,13,36,11,30,8,23,10,5,
        24,16,33,1,20,14,31,9,22,18,
        29,7,28,12,35,3,26
    };

    /// <summary>
    /// These are degrees and are never wrapped. The ball is over pocket i when ballAngle minus
    /// wheelAngle equals -(i * 360/37) modulo 360.
    /// </summary>
    private float wheelAngle;
    private float ballAngle;
    private int currentPocketIndex;
    /// <summary>
    /// Set for the length of SpinRoutine. It is cleared when the spin ends or by StopIdleRotation.
    /// </summary>
    private bool isSpinning;

    public funrouletteEu manager;
    void Awake()
    {
        wheel.localEulerAngles =
            new Vector3(wheelX, wheelY, wheelAngle);

        ballPivot.localEulerAngles =
            new Vector3(wheelX, wheelY, ballAngle);

        ball.localPosition =
            new Vector3(0, ballRadius, 0);

        // The ball stays hidden until SetWheelPosition shows it.
        ball.gameObject.SetActive(false);
    }
    void Start()
    {
    }

    // ---------------------------------------------------
    // STATIC POSITION
    // ---------------------------------------------------

    public void SetWheelPosition(int lastWinningNumber)
    {
        int targetIndex =
            System.Array.IndexOf(wheelOrder, lastWinningNumber);

        // An unlisted number leaves the wheel and ball untouched.
        if (targetIndex < 0)
            return;

        float pocketAngle = 360f / wheelOrder.Length;

        // With the wheel at zero, the ball angle alone picks the pocket. For example, 19 sits at
        // index 3, so ballAngle becomes about -29.19.
        wheelAngle = 0;

        // ball top (12 o'clock)
        ballAngle = -(targetIndex * pocketAngle);

        wheel.localEulerAngles =
            new Vector3(wheelX, wheelY, wheelAngle);

        ballPivot.localEulerAngles =
            new Vector3(wheelX, wheelY, ballAngle);

        ball.localPosition =
            new Vector3(0, ballRadius, 0);

        currentPocketIndex = targetIndex;

        // Idle turning moves the wheel and ball by the same amount, so the ball stays over the
        // same pocket. An idle turn already running is stopped first, so only one turns it.
        if (idleRotate)
        {
            StopAllCoroutines();
            StartCoroutine(IdleRotation());
        }
        ball.gameObject.SetActive(true);
    }

    // ---------------------------------------------------
    // MAIN SPIN
    // ---------------------------------------------------

    public void SpinToNumber(int winningNumber)
    {
        // A call made during a spin is dropped. A call with an unlisted number is dropped before
        // any state changes.
        if (isSpinning)
            return;

        int targetIndex =
            System.Array.IndexOf(wheelOrder, winningNumber);

        if (targetIndex < 0)
            return;

        isSpinning = true;

        AudioManager.Instance.Roulette_PlayCommonWheelSound();

        // Stops idle turning, so that it does not write the angles while SpinRoutine animates
        // them.
        StopAllCoroutines();

        float startRadius =
            ballRadius + ballStartExtraRadius;

        ball.localPosition =
            new Vector3(0, startRadius, 0);

        float pocketAngle = 360f / wheelOrder.Length;

        float wheelStart = wheelAngle;

        // wheel clockwise
        float wheelEnd =
            wheelStart - (wheelRounds * 360f);

        // ball top
        float targetBallPosition =
            -(targetIndex * pocketAngle);


        // ==========================================
        // FIND NEXT MATCHING POSITION
        // ==========================================

        float d = wheelEnd + targetBallPosition;

        // Any value congruent to wheelEnd + target mod 360 aligns the ball. This finds the first
        // such value that is not below the current ballAngle. For example, ballAngle 0 with
        // wheelEnd -2160 and target -29.19 starts at -2189.19, and seven turns raise it to 330.81.
        while (d < ballAngle)
            d += 360f;


        float ballStart = ballAngle;

        // Whole turns keep the alignment. With 10 rounds, 330.81 becomes 3930.81.
        float ballEnd =
            d + (minimumBallRounds * 360f);

        // ==========================================

        currentPocketIndex = targetIndex;

        StartCoroutine(
            SpinRoutine(
                wheelStart,
                wheelEnd,
                ballStart,
                ballEnd
            )
        );
    }
    // ---------------------------------------------------
    // SPIN ROUTINE
    // ---------------------------------------------------

    IEnumerator SpinRoutine(
        float wheelStart,
        float wheelEnd,
        float ballStart,
        float ballEnd)
    {
        // Wheel, ball and radius all share one eased value, so they start and stop together. The
        // ball is over the target only at the end. The pose is snapped to the exact end values
        // after the loop, whatever speedCurve returns at 1.
        float timer = 0;

        while (timer < spinDuration)
        {
            timer += Time.deltaTime;

            float progress =
                Mathf.Clamp01(timer / spinDuration);

            float eased =
                speedCurve.Evaluate(progress);

            // wheel
            float wheelZ =
                Mathf.Lerp(
                    wheelStart,
                    wheelEnd,
                    eased
                );

            // ball
            float ballZ =
                Mathf.Lerp(
                    ballStart,
                    ballEnd,
                    eased
                );

            // dynamic radius
            float radius =
                Mathf.Lerp(
                    ballRadius + ballStartExtraRadius,
                    ballRadius,
                    eased
                );

            wheel.localEulerAngles =
                new Vector3(wheelX, wheelY, wheelZ);

            ballPivot.localEulerAngles =
                new Vector3(wheelX, wheelY, ballZ);

            ball.localPosition =
                new Vector3(0, radius, 0);

            yield return null;
        }

        wheelAngle = wheelEnd;
        ballAngle = ballEnd;

        wheel.localEulerAngles =
            new Vector3(wheelX, wheelY, wheelAngle);

        ballPivot.localEulerAngles =
            new Vector3(wheelX, wheelY, ballAngle);

        ball.localPosition =
            new Vector3(0, ballRadius, 0);

        isSpinning = false;

        AudioManager.Instance.BrownSpinRlt_PlayWheelEndSound();

        manager.WheelRotationCompleted();

        if (idleRotate)
            StartCoroutine(IdleRotation());
    }

    // ---------------------------------------------------
    // IDLE ROTATION
    // ---------------------------------------------------

    IEnumerator IdleRotation()
    {
        // idleWheelSpeed is in degrees per second, so 20 at 60 fps subtracts about 0.33 per frame.
        // Clearing idleRotate ends the loop on the next frame.
        while (idleRotate)
        {
            float delta =
                idleWheelSpeed * Time.deltaTime;

            wheelAngle -= delta;
            ballAngle -= delta;

            wheel.localEulerAngles =
                new Vector3(wheelX, wheelY, wheelAngle);

            ballPivot.localEulerAngles =
                new Vector3(wheelX, wheelY, ballAngle);

            ball.localPosition =
                new Vector3(0, ballRadius, 0);

            yield return null;
        }
    }

    /// <summary>
    /// This also cancels a spin in progress. manager is not notified, and the stored angles keep
    /// their pre-spin values while the transforms show the last frame.
    /// </summary>
    public void StopIdleRotation()
    {
        idleRotate = false;
        StopAllCoroutines();
        isSpinning = false;
    }

    public void StartIdleRotation()
    {
        if (isSpinning) return;

        idleRotate = true;
        StopAllCoroutines();
        StartCoroutine(IdleRotation());
    }
}
