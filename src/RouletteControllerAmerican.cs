/*
 * Spins a tilted roulette wheel and a ball pivot by driving their Z rotations in a coroutine so
 * the ball ends over a requested number. Both public methods turn the number's index in wheelOrder
 * into an angle of index times 360/38 degrees. wheelAngle and ballAngle carry end angles from one
 * spin to the next, and SpinRoutine notifies AmericanFunRltClass once the spin settles.
 */
using UnityEngine;
using System.Collections;

public class RouletteControllerAmerican : MonoBehaviour
{
    [Header("Perspective")]
    public float wheelX = 51f;

    [Header("References")]
    public RectTransform wheel;       // TABLE1
    public RectTransform ballPivot;   // Ball (RectTransform)
    public RectTransform ball;        // BallImage

    [Header("Spin")]
    public float spinDuration = 8f;
    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("Settings")]
    public int wheelRounds = 7;
    public int minimumBallRounds = 10;
    public float ballRadius = 98f;

    public float wheelY;

    // American wheel order (official):
    // 0, 28, 9, 26, 30, 11, 7, 20, 32, 17, 5, 22, 34, 15, 3, 24, 36, 13, 1,
    // 37, 27, 10, 25, 29, 12, 8, 19, 31, 18, 6, 21, 33, 16, 4, 23, 35, 14, 2
    readonly int[] wheelOrder = new int[]
    {
        0,28,9,26,30,11,7,20,32,17,5,22,34,15,3,24,36,13,1,
        37,27,10,25,29,12,8,19,31,18,6,21,33,16,4,23,35,14,2
    };

    /// <summary>
    /// Accumulated Z angles, never wrapped, so each spin starts where the last ended.
    /// </summary>
    float wheelAngle;
    float ballAngle;
    int currentPocketIndex;
    bool isSpinning;

    void Awake()
    {
        wheel.localEulerAngles = new Vector3(wheelX, wheelY, wheelAngle);
        ballPivot.localEulerAngles = new Vector3(wheelX, wheelY, ballAngle);
        // The ball sits ballRadius units along the pivot's local Y axis, so rotating the pivot
        // carries it around a circle.
        ball.localPosition = new Vector3(0, ballRadius, 0);
    }


    public void SetWheelPosition(int lastWinningNumber)
    {
        int index = System.Array.IndexOf(wheelOrder, lastWinningNumber);

        if (index < 0)
        {
            return;
        }

        float step = 360f / wheelOrder.Length;

        wheelAngle= 0;
        // Example: 28 is index 1 and the step is about 9.47, so the wheel resets to 0 and the ball
        // pivot goes to -9.47.
        ballAngle = -(index * step);

        wheel.localEulerAngles = new Vector3(wheelX, wheelY,wheelAngle);
        ballPivot.localEulerAngles = new Vector3(wheelX, wheelY,ballAngle);

        currentPocketIndex = index;
    }
    public void SpinToNumber(int winningNumber)
    {
        if (isSpinning)
        {
            return;
        }



        isSpinning = true;
        StopAllCoroutines();
        int index = System.Array.IndexOf(wheelOrder, winningNumber);

        if (index < 0)
        {
            return;
        }

        float step = 360f / wheelOrder.Length;

        float wheelStart = wheelAngle;
        float wheelEnd = wheelStart + (wheelRounds * 360f);

        float targetAngle = -(index * step);

        float ballTarget = wheelEnd + targetAngle;

        // Example: from wheelAngle 0, wheelEnd is 2520; for index 1 ballTarget is 2510.53, and
        // subtracting 360 until it is not above ballAngle -9.47 gives -9.47, so the ball turns
        // backward.
        while (ballTarget > ballAngle)
            ballTarget -= 360f;

        float ballStart = ballAngle;
        // With 10 rounds, -9.47 becomes -3609.47, the same direction after extra full turns.
        float ballEnd = ballTarget - (minimumBallRounds * 360f);

        StartCoroutine(SpinRoutine(wheelStart, wheelEnd, ballStart, ballEnd));

        currentPocketIndex = index;
    }
    public AmericanFnrltDiamondAnim diamondAnimClass;
    public AmericanFunRlt AmericanFunRltClass;

    IEnumerator SpinRoutine(
        float wheelStart,
        float wheelEnd,
        float ballStart,
        float ballEnd
    )
    {
        AudioManager.Instance.FunrouletteEu_PlayWheelSound();
        diamondAnimClass.PlayAnim();
        float timer = 0f;

        while (timer < spinDuration)
        {
            timer += Time.deltaTime;
            // Both rotations share one eased fraction, so wheel and ball start and stop together.
            float t = Mathf.Clamp01(timer / spinDuration);
            float curve = speedCurve.Evaluate(t);

            float wheelZ = Mathf.Lerp(wheelStart, wheelEnd, curve);
            float ballZ = Mathf.Lerp(ballStart, ballEnd, curve);

            wheel.localEulerAngles = new Vector3(wheelX,wheelY, wheelZ);
            ballPivot.localEulerAngles = new Vector3(wheelX,wheelY, ballZ);

            yield return null;
        }
        diamondAnimClass.StopAnim();

        AudioManager.Instance.FunrouletteEu_PlayWheelEndSound();

        wheel.localEulerAngles = new Vector3(wheelX, wheelY,wheelEnd);
        ballPivot.localEulerAngles = new Vector3(wheelX, wheelY, ballEnd);

        wheelAngle = wheelEnd;
        ballAngle = ballEnd;

        // A new spin can start during the 0.5 s wait before the completion callback.
        isSpinning = false;

        yield return new WaitForSeconds(0.5f);
        AmericanFunRltClass.WheelRotationCompleted();
    }
}
