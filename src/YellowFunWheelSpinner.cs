/*
 * Animates the wheel so it comes to rest on a chosen number. setWheelPosition sets the angle at
 * once. SpinToNumber runs a coroutine that turns the wheel clockwise through extra full turns with
 * an ease-out, snaps to the exact end angle, plays the end sounds and calls
 * YellowFuntarget.WheelRotationCompleted. A flag ignores spin requests while a spin is running.
 */
using System.Collections;
using UnityEngine;

public class YellowFunWheelSpinner : MonoBehaviour
{
    [Header("Spin Settings")]
    public float spinDuration = 8f;
    public int extraSpins = 8;

    [Header("Wheel Layout")]
    //  ถ้าใช้รูปเรียงต่างจากนี้ ให้ปรับ array นี้ตาม layout จริงนะ
    public float[] numberAngles = new float[] { 0, 36f, 72f, 108f, 144f, 180f, 216f, 252f, 288f, 324f };

    void Start()
    {
    }

    private bool isSpinning;
    public YellowFunBonusAnim yellowFunBonusAnimClass;
    public YellowFuntarget yellowFuntargetClass;



    public void setWheelPosition(int winNumber)
	{
        float targetAngle = numberAngles[winNumber];
        transform.localRotation = Quaternion.Euler(0f, 0f, targetAngle);
    }

   public void SpinToNumber(int WinNo)
    {
        if (isSpinning)
        {
            return;
        }


        StartCoroutine(Spin(WinNo));
    }

    IEnumerator Spin(int WinNo)
    {
        isSpinning = true;

        AudioManager.Instance.Yellowfun_PlayWheelRotationSound();
        yellowFunBonusAnimClass.startBonusAnim();

        // The z angle is read as a clockwise angle, and the remaining distance is wrapped into
        // 0..360. For example, z 108 gives 252; target 180 gives Repeat(-72) = 288; the end angle
        // is 252 + 288 + 2880 = 3420, and -3420 lands on 180.
        float currentAngle = transform.localEulerAngles.z;

        // 1. หักล้างทิศ เพื่อให้ wheel flip ทำงานถูก
        currentAngle = (360f - currentAngle) % 360f;

        // 2. Target angle
        float targetAngle = numberAngles[WinNo];

        // 3. หมุน ตามเข็มเสมอ
        float angleDistance =
            Mathf.Repeat(360f - targetAngle - currentAngle, 360f);

        float startAngle = currentAngle;
        float endAngle =
            startAngle + angleDistance + extraSpins * 360f;


        float elapsed = 0f;

        while (elapsed < spinDuration)
        {
            elapsed += Time.deltaTime;

            float t = Mathf.Clamp01(elapsed / spinDuration);

            // Strong ease-out (เร็ว → ช้า)
            t = 1f - Mathf.Pow(1f - t, 4f);

            float angle = Mathf.Lerp(startAngle, endAngle, t);

            transform.localRotation = Quaternion.Euler(0f, 0f, -angle);

            yield return null;
        }

        // Snap แม่น
        transform.localRotation = Quaternion.Euler(0f, 0f, -endAngle);

        isSpinning = false;
        AudioManager.Instance.StopSFX();
        AudioManager.Instance.Yellowfun_PlayWheelRotationEndSound();
        yellowFuntargetClass.WheelRotationCompleted();
        Debug.Log("Stopped on : " + WinNo);
    }

}
