using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spins the wheel to a given number with eased rotation and snaps to the same orientation
/// setWheelPosition would give.
/// </summary>
public class WheelSpinner : MonoBehaviour
{
    [Header("Spin Settings")]
    public float spinDuration = 8f;
    public int extraSpins = 6;

    [Header("Wheel Layout")]
    // Angle offsets (in degrees) where each number lands at the top pointer
    // Number i's angle = i * 36 degrees (since 360 / 10 = 36)
    public float[] numberAngles = { 0, 36, 72, 108, 144, 180, 216, 252, 288, 324 };

    private bool isSpinning;


    public winNumberboxController winNumberboxControllerClass;
    public funGreenBonusAnim funGreenBonusAnimClass;
    public funtargetGreen funtargetGreenClass;
    void Start()
    {

    }

    public void setWheelPosition(int winNumber)
    {
        // winNumber must be 0 to 9, an index into numberAngles.
        float finalAngle = numberAngles[winNumber];
        transform.localRotation = Quaternion.Euler(0f, 0f, finalAngle);
    }


    public void SpinToNumber(int WinNo)
    {
        winNumberboxControllerClass.hideWinNumberBoard();
        // The board is hidden even when a spin is already running, and a second request is dropped
        // rather than queued.
        if (isSpinning) { return; }
        StartCoroutine(Spin(WinNo));
    }


    IEnumerator Spin(int WinNo)
    {
        isSpinning = true;

         AudioManager.Instance.FunGreen_PlayWheelRotation();
        funGreenBonusAnimClass.startBonusAnim();

        // Get current angle normalized to 0-360
        float startAngle = transform.localEulerAngles.z;
        // The wheel turns with negative z, so this reads the clockwise angle, e.g. z = 324 gives
        // 36.
        startAngle = (360f - startAngle) % 360f;

        // Get the target angle for the chosen number
        float target = numberAngles[WinNo];

        // Calculate total rotation (always spin clockwise, add extra full spins)
        float diff = Mathf.Repeat(360f - target - startAngle, 360f);
        // Example: start 36 and target 72 give diff = 252, so endAngle = 36 + 252 + 2160 = 2448.
        // Then -2448 leaves z at 72, matching numberAngles.
        float endAngle = startAngle + diff + (extraSpins * 360f);

        float elapsed = 0f;

        while (elapsed < spinDuration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / spinDuration);
            // Ease out: slows down towards the end
            t = 1f - Mathf.Pow(1f - t, 4f);
            float currentAngle = Mathf.Lerp(startAngle, endAngle, t);
            transform.localRotation = Quaternion.Euler(0f, 0f, -currentAngle);
            yield return null;


        }

        // Snap to exact final angle
        transform.localRotation = Quaternion.Euler(0f, 0f, -endAngle);
        isSpinning = false;

        funtargetGreenClass.WheelRotationCompleted();

        Debug.Log("Stopped on : " + WinNo);
    }
}
