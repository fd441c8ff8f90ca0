/*
 * Spins a UI wheel in two phases while it waits for a server result, then shows the bonus and the
 * win number. StartSpin starts the Spin coroutine, which turns the wheel at a fixed speed for
 * resultWaitTime seconds. ReceiveServerResult must deliver the number within that window, or the
 * game is closed. Once a result is in, the wheel eases out over the rest of spinDuration to the
 * angle that numberAngles stores for that number. AfterWheelEnd then plays the reveal tween and
 * reports completion to S2WProClass, and RePositionBonusAndWinPos returns the reveal elements to
 * the layout captured in Awake before each spin.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class S2WProWheelSpinner : MonoBehaviour
{
    public float spinDuration = 9f;
    public float resultWaitTime = 5.5f;
    public int initialRounds = 5;

    /// <summary>
    /// Wheel rotation in degrees for each number index: ten slots, 36 degrees apart, indexed by the
    /// win number in setWheelPosition and Spin.
    /// </summary>
    public float[] numberAngles = new float[10] { 0, 36, 72, 108, 144, 180, 216, 252, 288, 324 };

    /// <summary>
    /// True for the whole Spin coroutine; StartSpin and ReceiveServerResult both check it.
    /// </summary>
    private bool spinning = false;
    private bool resultReceived;
    /// <summary>
    /// -1 means no result yet; it is reset at the start of every spin.
    /// </summary>
    private int winNumber = -1;

    private float currentAngle;

    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public S2WPro S2WProClass;


    public GameObject BonusAnim, FinalBonus;
    public TMP_Text FinalWinNoTxt;
    public Sprite[] bonusSprites;

    public RectTransform RectFinalBonus, RectFinalWinNoTxt;

    private Vector2 FinalbonusStartPos;
    private Vector3 FinalbonusStartScale;

    private Vector2 FinalwinStartPos;
    private Vector3 FinalwinStartScale;


    void Awake()
    {
        // Captured in Awake, before any tween moves them, so later resets return to the scene
        // layout.
        FinalbonusStartPos = RectFinalBonus.anchoredPosition;
        FinalbonusStartScale = RectFinalBonus.localScale;

        FinalwinStartPos = RectFinalWinNoTxt.anchoredPosition;
        FinalwinStartScale = RectFinalWinNoTxt.localScale;
    }

    private void Start() {
        BonusAnim.SetActive(false);
        FinalBonus.SetActive(false);

        FinalWinNoTxt.text = "";
        FinalWinNoTxt.gameObject.SetActive(false);
    }
    public void RePositionBonusAndWinPos()
    {
        RectFinalBonus.DOKill();
        RectFinalWinNoTxt.DOKill();

        RectFinalBonus.anchoredPosition = FinalbonusStartPos;
        RectFinalBonus.localScale = FinalbonusStartScale;
        FinalBonus.SetActive(false);

        RectFinalWinNoTxt.anchoredPosition = FinalwinStartPos;
        // Held at zero scale instead of the captured start scale, because the reveal tween grows
        // it from zero.
        RectFinalWinNoTxt.localScale = Vector3.zero;

        FinalWinNoTxt.text = "";
        FinalWinNoTxt.gameObject.SetActive(false);
    }

    public void setWheelPosition(int winNumber) {
        // Sets the wheel at once, with no animation; winNumber must be a valid index into
        // numberAngles.
        float angle = numberAngles[winNumber];
        transform.localRotation = Quaternion.Euler(0, 0, angle);
    }

    public void StartSpin()
    {
        if (spinning)
        {
            return;
        }

        StartCoroutine(Spin());
    }

    IEnumerator Spin()
    {
        spinning = true;
        resultReceived = false;
        winNumber = -1;

        BonusAnim.SetActive(true);
        RePositionBonusAndWinPos();

        AudioManager.Instance.S2WPro_PlayWheelRotation();

        // Turns the wheel's z rotation into the clockwise angle that Spin tracks, since the wheel
        // is drawn at -angle; a z of 90 gives 270.
        float angle = (360f - transform.localEulerAngles.z) % 360f;

        float elapsed = 0f;
        // 540 degrees per second; over the default 5.5 second wait this is about 2970 degrees,
        // roughly eight and a quarter turns.
        float speed = 360f * 1.5f; // fast rotating speed

        while (elapsed < resultWaitTime)
        {
            elapsed += Time.deltaTime;

            angle += speed * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0, 0, -angle);

            yield return null;
        }

        if (!resultReceived)
        {
            Debug.Log("No result");
            S2WProClass.closeThisGame();

            yield break;
        }

        // winNumber is read only once, here, so a result that arrives during the ease-out does not
        // change where the wheel stops.
        float targetAngle = numberAngles[winNumber];

        // delta is the extra turn, from 0 to under 360, that brings angle to 360 minus the target;
        // drawn as -angle, that equals the target rotation. Example: angle 1000 and target 72 give
        // Repeat(-712, 360) = 8 and finalAngle 1368, and 1368 mod 360 = 288 = 360 - 72.
        float delta = Mathf.Repeat(360f - targetAngle - angle, 360f);
        // The added 360 makes the ease-out phase cover at least one full turn.
        float finalAngle = angle + delta + 360f;

        // ease-out action
        float remainingTime = spinDuration - resultWaitTime;
        // With the defaults the ease-out lasts 3.5 seconds; if spinDuration is not greater than
        // resultWaitTime, the loop below is skipped and the wheel jumps to finalAngle.
        float startAngle = angle;

        float t = 0f;

        while (t < remainingTime)
        {
            t += Time.deltaTime;

            float normalizedTimeStamp = Mathf.Clamp01(t / remainingTime);
            // Quartic ease-out: at half the time, 1 - 0.5^4 = 0.9375 of the distance is already
            // covered.
            normalizedTimeStamp = 1f - Mathf.Pow(1f - normalizedTimeStamp, 4f);
            angle = Mathf.Lerp(startAngle, finalAngle, normalizedTimeStamp);
            transform.localRotation = Quaternion.Euler(0, 0, -angle);
            yield return null;
        }

        // Sets the exact end angle, because the last frame's time step may not land the curve on
        // exactly 1.
        angle = finalAngle;
        transform.localRotation = Quaternion.Euler(0, 0, -angle);

        spinning = false;

        AfterWheelEnd();
    }

    void AfterWheelEnd() {
        AudioManager.Instance.S2WPro_PlayWheelEndSound();
        BonusAnim.SetActive(false);

        // A sprite is set only for bonus values up to 10; above that, FinalBonus stays hidden as
        // RePositionBonusAndWinPos left it.
        if (gameData.bonus <= 10) {
            FinalBonus.SetActive(true);
            FinalBonus.GetComponent<Image>().sprite = bonusSprites[gameData.bonus];
        }

        // Timeline: after a 0.2 s pause, the bonus slides to y -60 and shrinks to 0.55 by 0.6 s.
        // The win number grows from 0 to 1.2 between 0.3 and 0.6 s, and a scale back to 1 starts
        // at 0.55 s.
        Sequence seq = DG.Tweening.DOTween.Sequence();
        seq.AppendInterval(0.2f);
        seq.Append(RectFinalBonus.DOAnchorPosY(-60, 0.4f));
        seq.Join(RectFinalBonus.DOScale(0.55f, 0.4f));
        FinalWinNoTxt.gameObject.SetActive(true);
        FinalWinNoTxt.text = gameData.winNumber.ToString();
        seq.Insert(0.3f, RectFinalWinNoTxt.DOScale(1.2f, 0.3f).From(0f).SetEase(Ease.OutBack));
        seq.Insert(0.55f, RectFinalWinNoTxt.DOScale(1f, 0.1f));

        // Called at once, without waiting for the reveal sequence to finish.
        S2WProClass.WheelRotationCompleted();
    }

    public void ReceiveServerResult(int number) {
        
        // Results are accepted only while a spin is running.
        if (!spinning) return;

        winNumber = number;
        resultReceived = true;

        Debug.Log("Received : " + number);
    }
}
