/*
 * Animates a roulette wheel and a ball that orbits on its own pivot. Both share the same X/Y
 * perspective tilt and rotate only about Z. SetWheelPosition snaps the ball to a pocket with no
 * animation. SpinToNumber works out end angles for both and runs SpinRoutine, which eases them
 * over spinDuration. The final angles are then kept as the start of the next spin, and
 * funrouletteEuClass.WheelRotationCompleted is called half a second later.
 */
using System.Collections;
using UnityEngine;

public class RouletteController : MonoBehaviour
{
    [Header("References")]
    public RectTransform wheel;
    public RectTransform ballPivot;
    public RectTransform ball;
    [Header("Perspective")]
    public float wheelX = 59.22f;
    public float wheelY;
    float wheelAngle;
    float ballAngle;

    [Header("Spin")]
    public float spinDuration = 8f;
    public AnimationCurve speedCurve =
        AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("Settings")]
    public int wheelRounds = 6;
    public int minimumBallRounds = 10;
    public float ballRadius = 215f;

    /// <summary>
    /// Numbers in the order their pockets sit around the wheel. An entry's index times 360/37
    /// (about 9.73 degrees) gives its angle, so this order and count decide where the ball lands.
    /// </summary>
    readonly int[] wheelOrder =
    {
        0,32,15,19,4,21,2,25,17,34,6,
        27,13,36,11,30,8,23,10,5,24,
        16,33,1,20,14,31,9,22,18,29,7,
        28,12,35,3,26
    };

    int currentPocketIndex;
    bool isSpinning;

    public FunrltEuNeedleAnim needleAnimClass;

    public funrouletteEu funrouletteEuClass;
    /// <summary>
    /// Applies the tilt and places the ball ballRadius above its pivot's centre, so turning the
    /// pivot sweeps the ball around the wheel.
    /// </summary>
    void Awake()
    {
        wheel.localEulerAngles =
            new Vector3(wheelX, wheelY, wheelAngle);

        ballPivot.localEulerAngles =
            new Vector3(wheelX, wheelY, ballAngle);

        ball.localPosition =
            new Vector3(0, ballRadius, 0);
    }
    public void SetWheelPosition(int lastWinningNumber)
    {
        int index = System.Array.IndexOf(wheelOrder, lastWinningNumber);

        // A number not on the wheel is ignored and both angles stay as they were.
        if (index < 0)
            return;

        float pocketAngle = 360f / wheelOrder.Length;

        wheelAngle = 0;
        // The wheel is reset to zero, so the ball angle alone marks the pocket. For example, 15
        // sits at index 2, giving -2 × 9.73 ≈ -19.46 degrees.
        ballAngle = -(index * pocketAngle);

        wheel.localEulerAngles =
            new Vector3(wheelX, wheelY, wheelAngle);

        ballPivot.localEulerAngles =
            new Vector3(wheelX, wheelY, ballAngle);

        currentPocketIndex = index;
    }
    public void SpinToNumber(int winningNumber)
    {
        if (isSpinning)
            return;

        isSpinning = true;

        // Ends any earlier SpinRoutine still in its final half-second wait, which drops that
        // routine's WheelRotationCompleted call.
        StopAllCoroutines();

        int index =
            System.Array.IndexOf(wheelOrder,
            winningNumber);

        if (index < 0)
            return;

        float pocketAngle =
            360f / wheelOrder.Length;

        float wheelStart = wheelAngle;

        // The wheel turns a whole number of extra turns, so it finishes at the same visual angle
        // it started from.
        float wheelEnd =
            wheelStart +
            wheelRounds * 360f;

        float targetAngle =
            -(index * pocketAngle);

        float wheelEndMod =
            wheelEnd +
            targetAngle;

        // The pocket's angle on the final wheel rotation is lowered by whole turns until it is at
        // or below the ball's angle. Example with both starting at 0: 2160 - 19.46 = 2140.54,
        // which steps down to -19.46.
        while (wheelEndMod > ballAngle)
            wheelEndMod -= 360f;

        float ballStart = ballAngle;

        // The ball always travels at least minimumBallRounds full turns opposite the wheel, for
        // example -19.46 becomes -3619.46. Because ballEnd differs from wheelEnd by targetAngle
        // plus whole turns, the ball stops over the chosen pocket.
        float ballEnd =
            wheelEndMod -
            minimumBallRounds * 360f;

        StartCoroutine(
            SpinRoutine(
                wheelStart,
                wheelEnd,
                ballStart,
                ballEnd
            ));

        currentPocketIndex = index;
    }

    IEnumerator SpinRoutine(
        float wheelStart,
        float wheelEnd,
        float ballStart,
        float ballEnd)
    {
        AudioManager.Instance.FunrouletteEu_PlayWheelSound();

        needleAnimClass.PlayAnim();
        float timer = 0f;

        while (timer < spinDuration)
        {
            timer += Time.deltaTime;

            // t runs from 0 to 1 over spinDuration, and speedCurve maps it to eased progress. The
            // default ease-in-out starts and stops both rotations slowly.
            float t =
                Mathf.Clamp01(
                    timer / spinDuration);

            float eased =
                speedCurve.Evaluate(t);

            float currentWheel =
                Mathf.Lerp(
                    wheelStart,
                    wheelEnd,
                    eased);

            float currentBall =
                Mathf.Lerp(
                    ballStart,
                    ballEnd,
                    eased);

            wheel.localEulerAngles =
                new Vector3(
                    wheelX,
                    wheelY,
                    currentWheel);

            ballPivot.localEulerAngles =
                new Vector3(
                    wheelX,
                    wheelY,
                    currentBall);

            yield return null;
        }

        needleAnimClass.StopAnim();
        AudioManager.Instance.FunrouletteEu_PlayWheelEndSound();

        // The exact end angles are written so the stored wheelAngle and ballAngle match the screen
        // even if speedCurve does not end at 1.
        wheel.localEulerAngles =
            new Vector3(
                wheelX,
                wheelY,
                wheelEnd);

        ballPivot.localEulerAngles =
            new Vector3(
                wheelX,
                wheelY,
                ballEnd);

        wheelAngle = wheelEnd;
        ballAngle = ballEnd;

        // isSpinning is cleared before the half-second pause, so a new SpinToNumber can start
        // while WheelRotationCompleted is still pending.
        isSpinning = false;
        yield return new WaitForSeconds(0.5f);
        funrouletteEuClass.WheelRotationCompleted();
    }
}
