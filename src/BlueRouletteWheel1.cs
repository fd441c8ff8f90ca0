/*
 * Drives a tilted roulette wheel and its ball as two rotating UI transforms, and keeps a second
 * round wheel in step with it. A spin either knows its number up front (SpinToNumber, one eased
 * run over spinDuration) or starts blind (SpinWithoutNumber). A blind spin runs at constant speed
 * for resultSelectTime, then reads the number ReceiveServerResult stored and decelerates onto it.
 * Every frame goes through ApplyPositions, which also stores wheelAngle and ballAngle, so each
 * later spin starts from where the last one stopped. When a spin completes it plays the end sound,
 * notifies the manager and restarts idle rotation if enabled.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BlueRouletteWheel1 : MonoBehaviour
{
   [Header("REFERENCES")]
   public RectTransform wheel;
   public RectTransform ballPivot;
   public RectTransform ball;
   public float wheelY;

   [Header("PERSPECTIVE")]
   public float wheelX = 64f;

   [Header("KNOWN NUMBER SPIN")]
   public float spinDuration = 8f;
   public int wheelRounds = 6;
   public int minimumBallRounds = 10;

   [Header("RESULT")]
   [Range(0, 36)] public int winningNumber;

   [Header("BALL")]
   public float ballRadius = 130f;
   public float ballStartExtraRadius = 50f;

   [Header("UNKNOWN NUMBER SPIN")]
   public int unknownBallRounds = 5;
   public float finalBallExtraRounds = 2f;
   public float resultSelectTime = 4f;
   public float finalSettleTime = 3.5f;

   [Header("IDLE")]
   public bool idleRotate = true;
   public float idleWheelSpeed = 20f;

   /// <summary>
   /// Current Z angles in degrees, left unwrapped so they can grow well past ±360 across spins. At
   /// rest, ballAngle minus wheelAngle equals -(pocket index × 360/37) modulo 360, and that offset
   /// is what puts the ball in the winning pocket.
   /// </summary>
   float wheelAngle;
   float ballAngle;
   bool isSpinning;
   /// <summary>
   /// Set by ReceiveServerResult and checked only once, when the blind spin's constant-speed phase
   /// ends; it is cleared after the settle finishes.
   /// </summary>
   bool resultReceived;
   int currentPocketIndex;

   public sideWheel1 roundWheel;
   public managerBlueRoulette manager;

   /// <summary>
   /// Single-zero pocket sequence. Index × 360/37 (about 9.73°) gives each number's offset, so 15
   /// at index 2 sits about 19.46° round.
   /// </summary>
   readonly int[] wheelOrder = new int[]
   {
      0,32,15,19,4,21,2,25,17,34,6,27,13,36,11,30,8,23,10,5,24,16,33,
      1,20,14,31,9,22,18,29,7,28,12,35,3,26
   };

   void Awake()
   {
      // Draws the default zero angles before the first frame; the ball stays hidden until
      // SetWheelPosition shows it.
      ApplyPositions(wheelAngle, ballAngle, ballRadius);
      ball.gameObject.SetActive(false);
   }

    void Start()
    {
    }

   /// <summary>
   /// Snaps to rest on a previous result with no animation: the wheel goes to 0 and the ball to the
   /// pocket offset, so 15 gives a ballAngle of about -19.46. Numbers not in wheelOrder return
   /// before anything changes, including the round wheel.
   /// </summary>
   public void SetWheelPosition(int lastWinningNumber)
   {
      int idx = System.Array.IndexOf(wheelOrder, lastWinningNumber);

      if (idx < 0) return;

      float pocketAngle = 360f / wheelOrder.Length;

      wheelAngle = 0;
      ballAngle = -(idx * pocketAngle);

      currentPocketIndex = idx;
      winningNumber = lastWinningNumber;

      ApplyPositions(wheelAngle, ballAngle, ballRadius);
        
      if (idleRotate) StartCoroutine(IdleRotation());
      ball.gameObject.SetActive(true);

      roundWheel.SetWheelPosition(lastWinningNumber);
   }

   /// <summary>
   /// Starts a spin whose result is already known. It is ignored while another spin runs or for a
   /// number not on the wheel.
   /// </summary>
   public void SpinToNumber(int number)
   {
      if (isSpinning) return;

      int idx = System.Array.IndexOf(wheelOrder, number);

      if (idx < 0) return;

      winningNumber = number;
      isSpinning = true;
      roundWheel.SpinToNumber(winningNumber);

      AudioManager.Instance.BrownSpinRlt_PlayWheelSound();


      // Stops idle rotation and any other coroutine here, so nothing keeps changing the angles the
      // spin is planned from.
      StopAllCoroutines();

      currentPocketIndex = idx;

      // The ball begins on the outer track at ballRadius + ballStartExtraRadius (180 with
      // defaults), and the spin draws it in to ballRadius.
      ball.localPosition = new Vector3(0, ballRadius + ballStartExtraRadius, 0);

      float pocketAngle = 360f / wheelOrder.Length;
      float wheelStart = wheelAngle;

      // The wheel turns negative by whole rounds only, so its final angle mod 360 is unchanged.
      float wheelEnd = wheelStart - (wheelRounds * 360f);
      float target = -(idx * pocketAngle);

      // Adding only whole turns keeps ball minus wheel equal to the target offset. Example from
      // both angles at 0, number 15 and defaults: wheelEnd is -2160 and the start value is
      // -2179.46. The loop lifts it to 340.54 so the ball travels forward, and ten more rounds
      // give 3940.54.
      float finalBallAngle = wheelEnd + target;

      while (finalBallAngle <= ballAngle)
         finalBallAngle += 360f;

      finalBallAngle += minimumBallRounds * 360f;

      StartCoroutine(KnownNumberSpin(
         wheelStart,
         wheelEnd,
         ballAngle,
         finalBallAngle
      ));
   }

   /// <summary>
   /// Starts a spin before the result is known. The number has to arrive through
   /// ReceiveServerResult before resultSelectTime runs out.
   /// </summary>
   public void SpinWithoutNumber()
   {
      if (isSpinning) return;

      isSpinning = true;
      roundWheel.SpinWithoutNumber();
      AudioManager.Instance.BrownSpinRlt_PlayWheelSound();


      StopAllCoroutines();

      ball.localPosition = new Vector3(0, ballRadius + ballStartExtraRadius, 0);

      float wheelStart = wheelAngle;
      float ballStart = ballAngle;
      // Constant phase-one speeds in degrees per second. With defaults the ball runs 5×360/4 = 450
      // forward and the wheel 6×360/8 = 270 backward.
      float ballSpeed = (unknownBallRounds * 360f) / resultSelectTime;
      float wheelSpeed = (wheelRounds * 360f) / spinDuration;

      StartCoroutine(UnknownNumberSpin(
         wheelStart,
         ballStart,
         ballSpeed,
         wheelSpeed
      ));
   }

   IEnumerator UnknownNumberSpin(float startWheel, float startBall, float ballSpeed, float wheelSpeed)
   {
      float timer = 0;

      while (timer < resultSelectTime)
      {
         timer += Time.deltaTime;
         // Clamping the time stops the last frame from overshooting the planned end angles.
         float effectiveTime = Mathf.Min(timer, resultSelectTime);

         float wheel = startWheel - (wheelSpeed * effectiveTime);
         float ball = startBall + (ballSpeed * effectiveTime);

         float t = Mathf.Clamp01(effectiveTime / resultSelectTime);
         float radiusAni = Mathf.Lerp(ballRadius + ballStartExtraRadius, ballRadius, t);

         ApplyPositions(wheel, ball, radiusAni);

         yield return null;
      }
      // Snaps to the exact phase-one end, so the settle plan starts from known values rather than
      // from the last frame's.
      ballAngle = startBall + (unknownBallRounds * 360f);
      wheelAngle = startWheel - (wheelSpeed * resultSelectTime);
      ApplyPositions(wheelAngle, ballAngle, ballRadius);

      // Without a result the spin ends here and the manager closes the game; no settle, end sound
      // or idle restart follows.
      if (!resultReceived)
      {
         Debug.Log("No result");
         manager.closeThisGame();
         yield break;
      }

      int idx = System.Array.IndexOf(wheelOrder, winningNumber);

      // For a number not on the wheel, the spin is abandoned where it stands and can be started
      // again.
      if (idx < 0)
      {
         isSpinning = false;
         yield break;
      }

      currentPocketIndex = idx;

      float pocketAngle = 360f / wheelOrder.Length;
      float target = -(idx * pocketAngle);


      float phase2EndWheel;
      float phase2EndBall;

      float wheelStart = wheelAngle;
      float ballStart = ballAngle;

      // Wheel travel while slowing down over the settle time
      float finalWheelEnd = wheelStart - (wheelSpeed * finalSettleTime / 2);

      // Target angle for the selected number
      float tTarget = target;

      // Make sure the ball lands on the same target
      float finalBallEnd = finalWheelEnd + tTarget;
      while (finalBallEnd <= ballStart) finalBallEnd += 360f;

      // finalBallEnd is only used to size ballDistance. The loop leaves it within one turn above
      // the ball, so with the two extra rounds the distance lies between 720° and 1080°.
      finalBallEnd += finalBallExtraRounds * 360f;

      // ------------------------------------------------------------
      // PHASE 2:
      // Settle duration derived from the ball distance
      // ------------------------------------------------------------

      float ballDistance = finalBallEnd - ballAngle;

      // Decelerating to zero gives an average speed of half the start speed:
      // distance = (ballSpeed / 2) * time

      float requiredTime = (2f * ballDistance) / ballSpeed;

      // Clamp so rotation never collapses
      requiredTime = Mathf.Max(requiredTime, 2f);

      // With the ease below, the starting speed is 2 × distance / settleTime, so requiredTime
      // makes the ball begin at its phase-one speed. For example, 900° at 450°/s needs 4 s, which
      // beats the 3.5 s default; a longer finalSettleTime lowers the starting speed instead.
      float settleTime = Mathf.Max(finalSettleTime, requiredTime);

      // Recalculate wheel targets so they stay synchronized

      float wheelDistance = wheelSpeed * settleTime / 2;

      // Half of wheelSpeed × settleTime likewise starts the wheel at its phase-one speed, because
      // the same ease is used.
      phase2EndWheel = wheelAngle - wheelDistance;

      // The ball end is rebuilt from the new wheel end, so ball minus wheel still lands on the
      // pocket offset; as before, only whole turns are added.
      phase2EndBall = phase2EndWheel + tTarget;

      while (phase2EndBall <= ballAngle)
         phase2EndBall += 360f;
      
      phase2EndBall += finalBallExtraRounds * 360f;

      float phase2Timer = 0;

      float phase2StartWheel = wheelAngle;
      float phase2StartBall = ballAngle;

      // ------------------------------------------------------------
      // PHASE 3:
      // Final deceleration phase
      // Wheel and ball gradually decelerate until they stop at the target.
      // ------------------------------------------------------------

      while (phase2Timer < settleTime)
      {
         phase2Timer += Time.deltaTime;

         // Quadratic ease-out: speed reduces until reaching zero velocity.
         float t = Mathf.Clamp01(phase2Timer / settleTime);
         // 2t − t² runs from 0 to 1 with slope 2 at the start and 0 at the end, so wheel and ball
         // stop at the same moment.
         float eased = 2 * t - (t * t);

         float wheelCurrent =
            Mathf.Lerp(phase2StartWheel, phase2EndWheel, eased);

         float ballCurrent =
            Mathf.Lerp(phase2StartBall, phase2EndBall, eased);

         ApplyPositions(wheelCurrent, ballCurrent, ballRadius);

         yield return null;
      }

      wheelAngle = phase2EndWheel;
      ballAngle = phase2EndBall;
      ApplyPositions(wheelAngle, ballAngle, ballRadius);

      isSpinning = false;
      
      AudioManager.Instance.BrownSpinRlt_PlayWheelEndSound();
      manager.WheelRotationCompleted();
      // Cleared only after a completed blind spin, so the next blind spin waits on a new
      // ReceiveServerResult call.
      resultReceived = false;

      if (idleRotate) StartCoroutine(IdleRotation());
   }
   // ------------------------------------------------------------
   // KNOWN NUMBER SPIN
   // ------------------------------------------------------------

   IEnumerator KnownNumberSpin(float startWheel, float endWheel, float startBall, float endBall)
   {
      // SmoothStep eases in and out over spinDuration. The radius shrinks on the same curve, so
      // the ball reaches its pocket track as the motion stops.
      float timer = 0;

      while (timer < spinDuration)
      {
         timer += Time.deltaTime;

         float t = Mathf.Clamp01(timer / spinDuration);
         float eased = Mathf.SmoothStep(0, 1, t);

         float wheel = Mathf.Lerp(startWheel, endWheel, eased);
         float ball = Mathf.Lerp(startBall, endBall, eased);

         float radiusAni = Mathf.Lerp(
            ballRadius + ballStartExtraRadius,
            ballRadius,
            eased);

         ApplyPositions(wheel, ball, radiusAni);

         yield return null;
      }

      wheelAngle = endWheel;
      ballAngle = endBall;

      ApplyPositions(wheelAngle, ballAngle, ballRadius);

      isSpinning = false;
      
      AudioManager.Instance.BrownSpinRlt_PlayWheelEndSound();
      manager.WheelRotationCompleted();

      if (idleRotate) StartCoroutine(IdleRotation());
   }

   /// <summary>
   /// Stores the result for UnknownNumberSpin and for the round wheel, which reads winningNumber
   /// when its own constant phase ends. The value is not checked here.
   /// </summary>
   public void ReceiveServerResult(int winNo)
   {
      resultReceived = true;
      winningNumber = winNo;
      Debug.Log("Winning Number Selected = " + winningNumber);
   }

   /// <summary>
   /// Only place the angles are written: it stores them and applies them as Z rotations under the
   /// fixed wheelX/wheelY tilt, with the ball set radius units up its local Y axis.
   /// </summary>
   void ApplyPositions(float newWheelAngle, float newBallAngle, float radius)
   {
      wheelAngle = newWheelAngle;
      ballAngle = newBallAngle;

      wheel.localEulerAngles = new Vector3(wheelX, wheelY, wheelAngle);

      ballPivot.localEulerAngles = new Vector3(wheelX, wheelY, ballAngle);

      ball.localPosition = new Vector3(
         0,
         radius,
         0
      );
   }

   /// <summary>
   /// Subtracting the same amount from both angles turns wheel and ball together, which keeps the
   /// ball in its pocket. The loop ends once idleRotate is false.
   /// </summary>
   IEnumerator IdleRotation()
   {
      while (idleRotate)
      {
         float rotateAmount = idleWheelSpeed * Time.deltaTime;

         wheelAngle -= rotateAmount;
         ballAngle -= rotateAmount;
         ApplyPositions(wheelAngle, ballAngle, ballRadius);
         
         yield return null;
      }
   }

   /// <summary>
   /// StopAllCoroutines also cancels a spin in progress, leaving the wheel mid-turn with no end
   /// sound or manager callback.
   /// </summary>
   public void StopIdleRotation()
   {
      idleRotate = false;
      StopAllCoroutines();
      isSpinning = false;
   }

   public void StartIdleRotation()
   {
      if (isSpinning)
         return;   // Never interrupt an active spin

      idleRotate = true;

      // Important: stop any partially running idle cycle
      StopAllCoroutines();

      // Immediately resume idle rotation
      StartCoroutine(IdleRotation());
   }
}
