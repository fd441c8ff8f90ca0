/*
 * Rotates a flat wheel sprite about Z so that a chosen, already known number ends at the reference
 * angle. SetWheelPosition snaps straight to a number, while SpinToNumber plans a run of whole
 * rounds plus the remaining offset and SpinRoutine plays it through speedCurve. Every frame goes
 * through ApplyWheel, which stores wheelAngle, so the next spin starts from where the last one
 * ended. The win ball is hidden while the wheel moves and shown once it rests.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class sideWheel : MonoBehaviour
{
    [Header("ROUND WHEEL")]
    public RectTransform roundWheel;

    [Header("MAIN SPIN")]
    public float spinDuration = 8;
    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("SPIN SETTINGS")]
    public int wheelRounds = 6;

    [Header("WIN BALL")]
    public GameObject winBall;

    [Header("RESULT")]
    [Range(0, 36)]
    public int winningNumber;

    readonly int[] wheelOrder = new int[]
    {
       0,32,15,19,4,21,2,25,17,34,6,27,13,36,11,30,8,23,
       10,5,24,16,33,1,20,14,31,9,22,18,29,7,28,12,35,3,26
    };

    float wheelAngle;
    int currentPocketIndex;
    bool isSpinning;

    void Awake()
    {
        ApplyWheel(wheelAngle);

        if (winBall != null)
            winBall.SetActive(false);
    }

   

    /// <summary>
    /// The number at index idx rests at +idx × 360/37, so 15 gives about 19.46°. Invalid numbers
    /// are logged and leave the wheel as it is.
    /// </summary>
    public void SetWheelPosition(int lastWinningNumber)
    {
        int idx = System.Array.IndexOf(wheelOrder, lastWinningNumber);

        if (idx < 0)
        {
            Debug.LogError("Invalid roulette number: " + lastWinningNumber);
            return;
        }

        float pocketAngle = 360f / wheelOrder.Length;

        wheelAngle = idx * pocketAngle;

        winningNumber = lastWinningNumber;

        currentPocketIndex = idx;

        ApplyWheel(wheelAngle);

        if (winBall != null)
            winBall.SetActive(true);

        Debug.Log("Round wheel positioned at = " + lastWinningNumber);
    }

   public void SpinToNumber(int number)
   {
      if (isSpinning)
         return;

      int idx = Array.IndexOf(wheelOrder, number);

      if (idx < 0)
      {
         Debug.LogError("Invalid roulette number: " + number);
         return;
      }
      
      winningNumber = number;
      
      currentPocketIndex = idx;
      isSpinning = true;

      StopAllCoroutines();

      if (winBall != null)
         winBall.SetActive(false);

      float pocketAngle = 360f / wheelOrder.Length;
      float targetAngle = idx * pocketAngle;

      float startAngle = Mathf.Repeat(wheelAngle, 360f);
      float normalizedTarget = Mathf.Repeat(targetAngle, 360f);

      // deltaAngle is how far the wheel must still turn backward to reach the target, in [0, 360).
      // From 0 to number 15: delta is 340.54, the total is 2500.54 and the end is -2500.54, which
      // is 19.46 mod 360.
      float deltaAngle = Mathf.Repeat(
          startAngle - normalizedTarget,
          360f
      );

      float totalRotation = (wheelRounds * 360f) + deltaAngle;

      float wheelEnd = wheelAngle - totalRotation;

      StartCoroutine(SpinRoutine(wheelAngle, wheelEnd));
   }

   IEnumerator SpinRoutine(float wheelStart, float wheelEnd)
   {
      float timer = 0;

      while (timer < spinDuration)
      {
         timer += Time.deltaTime;

         float time01 = Mathf.Clamp01(timer / spinDuration);
         // speedCurve maps elapsed time to progress; the default ease-in-out starts and ends at
         // rest. The assignment after the loop snaps to wheelEnd whatever the curve returns at
         // time 1.
         float eased = speedCurve.Evaluate(time01);

         float wheel = Mathf.Lerp(wheelStart, wheelEnd, eased);

         ApplyWheel(wheel);

         if (winBall != null)
            winBall.SetActive(false);

         yield return null;
      }

      wheelAngle = wheelEnd;
      ApplyWheel(wheelAngle);

      isSpinning = false;

      if (winBall != null)
         winBall.SetActive(true);

      Debug.Log("ROUND WHEEL STOPPED ON = " + winningNumber);
   }

   void ApplyWheel(float angle)
   {
      wheelAngle = angle;

      roundWheel.localEulerAngles = new Vector3(
          0f,
          0f,
          wheelAngle
      );
   }

   /// <summary>
   /// Only records the number; the wheel is not moved.
   /// </summary>
   public void SetWinningNumber(int number)
   {
      int idx = System.Array.IndexOf(wheelOrder, number);

      if (idx < 0)
         return;

      winningNumber = number;
      currentPocketIndex = idx;
   }

   /// <summary>
   /// Cancels a spin where it stands and shows the win ball; wheelAngle keeps the last applied
   /// angle.
   /// </summary>
   public void StopWheel()
   {
      StopAllCoroutines();

      isSpinning = false;

      if (winBall != null)
         winBall.SetActive(true);
   }

   public bool IsSpinning()
   {
      return isSpinning;
   }
}
