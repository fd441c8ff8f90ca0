/*
 * Spins the wheel in one eased motion to a number that is known before the spin starts.
 * SpinToNumber ignores calls made during a spin. Spin turns the wheel by extraSpins full turns
 * plus the offset to the target slot over spinDuration, then plays the end sound and calls
 * S2WProClass.WheelRotationCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S2WProWheelSpinner1 : MonoBehaviour
{
    [Header("Spin Settings")]
    public float spinDuration = 9f;
    public int extraSpins = 6;

    [Header("Wheel Layout")]
    public float[] numberAngles = new float[10] { 0, 36, 72, 108, 144, 180, 216, 252, 288, 324 };

    private bool isSpinning = false;

    public S2WPro S2WProClass;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void setWheelPosition(int winNumber) {
        float angle = numberAngles[winNumber];
        transform.localRotation = Quaternion.Euler(0, 0, angle);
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

        AudioManager.Instance.S2WPro_PlayWheelRotation();

        float currentAngle = transform.localEulerAngles.z;

        currentAngle = (360f - currentAngle) % 360f;

        float targetAngle = numberAngles[WinNo];

        // Landing math: from angle 0 to target 108, delta is 252 and endAngle is 252 + 6 × 360 =
        // 2412, which drawn as -2412 equals 108.
        float delta = Mathf.Repeat(360f - targetAngle - currentAngle, 360f);

        float startAngle = currentAngle;
        float endAngle = currentAngle + delta + extraSpins * 360f;

        float elapsed = 0f;

        while (elapsed < spinDuration)
        {
            elapsed += Time.deltaTime;

            float t = Mathf.Clamp01(elapsed / spinDuration);
            // Quartic ease-out: a fast start that slows to a stop at endAngle.
            t = 1f - Mathf.Pow(1f - t, 4f);

            float angle = Mathf.Lerp(startAngle, endAngle, t);

            transform.localRotation = Quaternion.Euler(0, 0, -angle);

            yield return null;
        }

        // Sets endAngle exactly in case the last frame stopped short of it.
        transform.localRotation = Quaternion.Euler(0, 0, -endAngle);

        isSpinning = false;

        AudioManager.Instance.S2WPro_PlayWheelEndSound();
        S2WProClass.WheelRotationCompleted();

        Debug.Log("Stopped on : " + WinNo);
    }
}
