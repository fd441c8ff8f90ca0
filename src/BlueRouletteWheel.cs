/*
 * Animates a tilted roulette wheel and its ball. SetWheelPosition places the ball on a given
 * number at rest. SpinToNumber runs a timed spin that ends with the ball in the winning pocket,
 * and between spins both turn slowly together. wheelAngle and ballAngle hold the resting Z
 * rotations that every routine starts from and writes back. Each spin is mirrored on roundWheel;
 * when it finishes, the end sound plays, manager.WheelRotationCompleted is called and idle
 * rotation resumes if enabled.
 */
using UnityEngine;
using System.Collections;

public class BlueRouletteWheel : MonoBehaviour
{
    [Header("References")]
    public RectTransform wheel;
    public RectTransform ballPivot;
    public RectTransform ball;
    public float wheelY = 0;

    [Header("Perspective")]
    public float wheelX = 64f;

    [Header("Main Spin")]
    public float spinDuration = 8f;
    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Spin Settings")]
    public int wheelRounds = 6;
    public int minimumBallRounds = 10;
    public float ballRadius = 130f;
    public float ballStartExtraRadius = 50f;

    [Header("Idle Rotation")]
    public bool idleRotate = true;
    public float idleWheelSpeed = 20f;

    // European French roulette wheel order
    private readonly int[] wheelOrder = new int[]
    {
        0,32,15,19,4,21,2,25,17,34,6,27,13,36,11,30,8,23,10,
        5,24,16,33,1,20,14,31,9,22,18,29,7,28,12,35,3,26
    };

    /// <summary>
    /// The pocket under the ball is given by ballAngle minus wheelAngle, which equals minus the
    /// pocket index times 360/37, modulo 360.
    /// </summary>
    private float wheelAngle;
    private float ballAngle;
    private int currentPocketIndex;
    private bool isSpinning;
    public sideWheel roundWheel;

    public managerBlueRoulette manager;

    /// <summary>
    /// Applies the tilt and starting angles and keeps the ball hidden until SetWheelPosition shows
    /// it.
    /// </summary>
    private void Awake()
    {
        wheel.localEulerAngles = new Vector3(wheelX, wheelY, wheelAngle);
        ballPivot.localEulerAngles = new Vector3(wheelX, wheelY, ballAngle);

        ball.localPosition = new Vector3(0f, ballRadius, 0f);

        ball.gameObject.SetActive(false);
    }

    void Start()
    {
    }


    public void SetWheelPosition(int lastWinningNumber)
    {
        // For example, number 19 is at index 3, so with 37 pockets of about 9.73° the ball is set
        // to about -29.19° while the wheel is reset to 0. An unknown number leaves everything
        // unchanged, including the hidden ball.
        int pocketIndex = System.Array.IndexOf(wheelOrder, lastWinningNumber);
        
        if (pocketIndex < 0)
            return;

        float pocketAngle = 360f / wheelOrder.Length;

        wheelAngle = 0f;
        ballAngle = -(pocketIndex * pocketAngle);

        wheel.localEulerAngles = new Vector3(wheelX, wheelY, wheelAngle);
        ballPivot.localEulerAngles = new Vector3(wheelX, wheelY, ballAngle);
        ball.localPosition = new Vector3(0f, ballRadius, 0f);

        currentPocketIndex = pocketIndex;

        if (idleRotate)
            StartCoroutine(IdleRotation());

        ball.gameObject.SetActive(true);
        roundWheel.SetWheelPosition(lastWinningNumber);
    }


    public void SpinToNumber(int winningNumber)
    {
        if (isSpinning)
            return;

        int winningPocketIndex =
            System.Array.IndexOf(wheelOrder, winningNumber);

        if (winningPocketIndex < 0)
            return;

        isSpinning = true;


        roundWheel.SpinToNumber(winningNumber);
        AudioManager.Instance.Roulette_PlayCommonWheelSound();

        // Stops idle rotation so it cannot overwrite the angles the spin sets each frame.
        StopAllCoroutines();

        float startBallRadius = ballRadius + ballStartExtraRadius;
        ball.localPosition = new Vector3(0f, startBallRadius, 0f);

        float pocketAngle = 360f / wheelOrder.Length;

        float wheelStart = wheelAngle;

        // Wheel spins clockwise => decreasing angle
        float wheelEnd = wheelStart - wheelRounds * 360f;

        // Pocket offset
        float winningOffset =
            -(winningPocketIndex * pocketAngle);

        // The loop below adds full turns to this target until it is at or above the ball's current
        // angle; whole turns leave the pocket offset unchanged.
        float finalWheelAngle =
            wheelEnd + winningOffset;

        // Bring current wheel angle near target
        while (finalWheelAngle < ballAngle)
        {
            finalWheelAngle += 360f;
        }

        float ballStart = ballAngle;

        // The ball ends minimumBallRounds turns beyond that target, so its end angle minus
        // wheelEnd is the pocket offset plus whole turns. Example: both angles at 0, 6 wheel
        // rounds and number 0. wheelEnd is -2160, the loop lifts the target to 0, and the ball
        // runs from 0 to 3600 while the wheel runs to -2160.
        float finalBallAngle =
            finalWheelAngle +
            (minimumBallRounds * 360f);

        currentPocketIndex = winningPocketIndex;

        StartCoroutine(
            SpinRoutine(
                wheelStart,
                wheelEnd,
                ballStart,
                finalBallAngle
            )
        );
    }

    private IEnumerator SpinRoutine(
        float wheelStart,
        float wheelEnd,
        float ballStart,
        float ballEnd)
    {
        float timer = 0f;

        // Both angles and the ball's radius follow the same eased value, so the ball drops from
        // its extra radius to ballRadius as the spin slows.
        while (timer < spinDuration)
        {
            timer += Time.deltaTime;

            float t =
                Mathf.Clamp01(timer / spinDuration);

            float eased =
                speedCurve.Evaluate(t);

            float newWheelAngle =
                Mathf.Lerp(wheelStart, wheelEnd, eased);

            float newBallAngle =
                Mathf.Lerp(ballStart, ballEnd, eased);

            float newBallRadius =
                Mathf.Lerp(
                    ballRadius + ballStartExtraRadius,
                    ballRadius,
                    eased
                );

            wheel.localEulerAngles =
                new Vector3(
                    wheelX,
                    wheelY,
                    newWheelAngle
                );

            ballPivot.localEulerAngles =
                new Vector3(
                    wheelX,
                    wheelY,
                    newBallAngle
                );

            ball.localPosition =
                new Vector3(
                    0f,
                    newBallRadius,
                    0f
                );

            yield return null;
        }

        // Writes the end values and stores them as the resting angles that idle rotation and the
        // next spin start from.
        wheelAngle = wheelEnd;
        ballAngle = ballEnd;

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
                ballRadius,
                0f
            );

        // Cleared before WheelRotationCompleted runs, so a SpinToNumber call made from inside it
        // is not ignored.
        isSpinning = false;

        AudioManager.Instance.BrownSpinRlt_PlayWheelEndSound();

        manager.WheelRotationCompleted();

        if (idleRotate)
            StartCoroutine(IdleRotation());
    }

    private IEnumerator IdleRotation()
    {
        while (idleRotate)
        {
            // Wheel and ball turn by the same amount, 20° per second by default, so the ball stays
            // in the same pocket.
            float delta = idleWheelSpeed * Time.deltaTime;

            // Wheel rotates clockwise
            wheelAngle -= delta;

            // Ball also continues slowly
            ballAngle -= delta;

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
                    ballRadius,
                    0f
                );

            yield return null;
        }
    }

    /// <summary>
    /// Also halts a spin in progress. That spin then never plays its end sound or calls
    /// WheelRotationCompleted, and the stored angles keep their pre-spin values.
    /// </summary>
    public void StopIdleRotation()
    {
        idleRotate = false;
        StopAllCoroutines();
        isSpinning = false;
    }

    /// <summary>
    /// Ignored while a spin runs; otherwise restarts idle rotation, replacing any coroutines still
    /// active.
    /// </summary>
    public void StartIdleRotation()
    {
        if (isSpinning)
            return;

        idleRotate = true;

        StopAllCoroutines();

        StartCoroutine(IdleRotation());
    }
}
