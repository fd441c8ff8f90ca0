/*
 * Turns the round wheel that accompanies the main roulette: constant speed for resultSelectTime,
 * then deceleration onto a number. SpinWithoutNumber takes that number from
 * mainRoulette.winningNumber at the moment the constant phase ends, while SpinToNumber is given it
 * up front. Both wait on SettleToNumber before clearing isSpinning and showing the win ball.
 * ApplyWheel stores every angle it sets, so spins continue from the last resting angle.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class sideWheel1 : MonoBehaviour
{
   [Header("ROUND WHEEL")]
   public RectTransform roundWheel;

   [Header("WIN BALL")]
   public GameObject winBall;

   [Header("UNKNOWN NUMBER SPIN")]
   public float resultSelectTime = 5;

   [Header("FINAL SETTLE")]
   public float finalSettleTime = 3.4f;

   [Header("SPIN")]
   public int wheelRounds = 6;

   [Header("RESULT")]
   [Range(0, 36)]
   public int winningNumber;

   [Header("MAIN ROULETTE")]
   public BlueRouletteWheel1 mainRoulette;

   readonly int[] wheelOrder = new int[]
   {
       0,32,15,19,4,21,2,25,17,34,6,27,13,36,11,30,8,23,
       10,5,24,16,33,1,20,14,31,9,22,18,29,7,28,12,35,3,26
   };

   float wheelAngle;
   bool isSpinning;

   void Awake()
   {
      ApplyWheel(wheelAngle);

      if (winBall != null)
         winBall.SetActive(false);
   }
   

   /// <summary>
   /// Ignored while spinning; StopAllCoroutines clears anything still running before the new run
   /// starts.
   /// </summary>
   public void SpinWithoutNumber()
   {
      if (isSpinning)
         return;

      isSpinning = true;
      StopAllCoroutines();

      if (winBall != null)
         winBall.SetActive(false);

      float startAngle = wheelAngle;
      // Constant speed in degrees per second, turning the wheel backward; with defaults it is 6 ×
      // 360 / 5 = 432.
      float wheelSpeed =
          (wheelRounds * 360f) / resultSelectTime;

      StartCoroutine(SpinRoutine(startAngle, wheelSpeed));
   }

   public void SpinToNumber(int targetNumber)
   {
      if (isSpinning)
         return;

      int idx = Array.IndexOf(wheelOrder, targetNumber);

      if (idx < 0)
      {
         Debug.LogError("Invalid roulette number: " + targetNumber);
         return;
      }
      isSpinning = true;
      StopAllCoroutines();
      winningNumber = targetNumber;

      if (winBall != null)
         winBall.SetActive(false);

      float startAngle = wheelAngle;

      float wheelSpeed =
          (wheelRounds * 360f) / resultSelectTime;

      StartCoroutine(SpinToNumberRoutine(
          startAngle,
          wheelSpeed,
          targetNumber));
   }

   IEnumerator SpinRoutine(float startAngle, float wheelSpeed)
   {
      float timer = 0;
      while (timer < resultSelectTime)
      {
         timer += Time.deltaTime;

         float effectiveTime = Mathf.Min(timer, resultSelectTime);
         float wheel = startAngle - (wheelSpeed * effectiveTime);
         ApplyWheel(wheel);

         if (winBall != null)
            winBall.SetActive(false);

         yield return null;
      }
      // Snaps to the exact end of the constant phase so the settle is planned from a known angle.
      wheelAngle = startAngle - (wheelSpeed * resultSelectTime);
      ApplyWheel(wheelAngle);

      // AFTER RESULT ARRIVES
      UpdateWinningNumber();

      // CONTINUE TO FINAL NUMBER
      yield return StartCoroutine(
          SettleToNumber(winningNumber, wheelSpeed)
      );
      // Reached only after SettleToNumber finishes, because the nested coroutine is yielded on.
      isSpinning = false;
      if (winBall != null)
         winBall.SetActive(true);
   }

   /// <summary>
   /// Same constant phase as SpinRoutine, but it settles on the number passed in instead of reading
   /// mainRoulette.
   /// </summary>
   IEnumerator SpinToNumberRoutine(
  float startAngle,
  float wheelSpeed,
  int targetNumber)
   {
      float timer = 0;

      while (timer < resultSelectTime)
      {
         timer += Time.deltaTime;

         float effectiveTime = Mathf.Min(timer, resultSelectTime);

         float wheel =
            startAngle - (wheelSpeed * effectiveTime);

         ApplyWheel(wheel);

         if (winBall != null)
            winBall.SetActive(false);

         yield return null;
      }

      wheelAngle =
         startAngle - (wheelSpeed * resultSelectTime);

      ApplyWheel(wheelAngle);

      yield return StartCoroutine(
         SettleToNumber(targetNumber, wheelSpeed)
      );

      isSpinning = false;

      if (winBall != null)
         winBall.SetActive(true);

      Debug.Log("ROUND WHEEL STOPPED ON = " + targetNumber);
   }

   /// <summary>
   /// Decelerates from the current angle to the target's resting angle, +index × 360/37 mod 360. It
   /// always moves backward by the remaining offset plus one full turn. An invalid number leaves
   /// the wheel where it is and returns straight to the caller.
   /// </summary>
   IEnumerator SettleToNumber(int targetNumber, float wheelSpeed)
   {
      int idx = System.Array.IndexOf(wheelOrder, targetNumber);

      if (idx < 0)
      {
         Debug.LogError("Invalid target number: " + targetNumber);
         yield break;
      }

      float pocketAngle = 360f / wheelOrder.Length;

      // This number's center angle on the roulette wheel
      float numberAngle = idx * pocketAngle;

      // Current wheel position wrapped within 0-360
      float startAngle = Mathf.Repeat(wheelAngle, 360f);

      // Target angle wrapped within 0-360
      float targetAngle = Mathf.Repeat(numberAngle, 360f);

      // How far we must still rotate from current state
      // to reach the target number
      float deltaAngle =
          Mathf.Repeat(startAngle - targetAngle, 360f);

      // Guaranteed minimum extra rotation
      // This gives the wheel time to visibly slow down
      float minimumExtraRounds = 360f;

      // Final wheel angle
      // Always moves clockwise so direction never changes
      float finalAngle =
          wheelAngle - (deltaAngle + minimumExtraRounds);

      // Calculate how long deceleration should last
      float distance =
          Mathf.Abs(finalAngle - wheelAngle);

      // With the ease 2t − t², the starting speed is 2 × distance / settleTime, so this matches
      // the constant phase's speed. Distance lies in [360, 720), so at 432°/s this gives 1.67 to
      // 3.33 s; the 3.4 s default finalSettleTime therefore always wins, slightly lowering the
      // starting speed.
      float settleTime =
          (2f * distance) / wheelSpeed;

      // Keep a minimum settle duration for realism
      settleTime =
          Mathf.Max(settleTime, finalSettleTime);

      float settleTimer = 0;

      float phase2Start = wheelAngle;
      float phase2End = finalAngle;

      while (settleTimer < settleTime)
      {
         settleTimer += Time.deltaTime;

         float t =
             Mathf.Clamp01(settleTimer / settleTime);

         // Smooth deceleration
         float eased = 2f * t - (t * t);

         float angle =
             Mathf.Lerp(phase2Start, phase2End, eased);

         ApplyWheel(angle);

         if (winBall != null)
            winBall.SetActive(false);

         yield return null;
      }

      // Snaps to the exact planned end so frame timing cannot leave the wheel short of or past the
      // pocket.
      wheelAngle = phase2End;

      ApplyWheel(wheelAngle);

      Debug.Log("ROUND WHEEL FINAL NUMBER = " + targetNumber);
   }

   /// <summary>
   /// Reads the main roulette's winningNumber, so ReceiveServerResult has to have run there before
   /// this phase ends. Without a main roulette, a random number from 0 to 36 is used.
   /// </summary>
   void UpdateWinningNumber()
   {
      if (mainRoulette != null)
      {
         winningNumber = mainRoulette.winningNumber;
      }
      else
      {
         // Fallback when no main roulette is assigned
         winningNumber = UnityEngine.Random.Range(0, 37);
      }

      Debug.Log("ROUND WHEEL RESULT = " + winningNumber);
   }

   void ApplyWheel(float angle)
   {
      wheelAngle = angle;

      roundWheel.localEulerAngles =
          new Vector3(0f, 0f, wheelAngle);
   }

   /// <summary>
   /// Snaps to rest on a number with no animation and shows the win ball; invalid numbers are
   /// ignored. It does not stop coroutines, so a spin still running keeps writing angles on the
   /// next frame.
   /// </summary>
   public void SetWheelPosition(int number)
   {
      int idx = System.Array.IndexOf(wheelOrder, number);

      if (idx < 0) return;

      float pocketAngle = 360f / wheelOrder.Length;

      wheelAngle = idx * pocketAngle;

      winningNumber = number;

      ApplyWheel(wheelAngle);

      if (winBall != null)
         winBall.SetActive(true);
   }

   /// <summary>
   /// Cancels the constant or settle phase where it stands. The nested SettleToNumber runs on this
   /// component too, so it stops as well.
   /// </summary>
   public void StopWheel()
   {
      StopAllCoroutines();
      isSpinning = false;

      if (winBall != null)
         winBall.SetActive(true);
   }
}
