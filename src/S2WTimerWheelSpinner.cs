/*
 * Spins a wheel in two timed phases, lands it on a number supplied by the server, then plays the
 * bonus and win-number reveal. StartSpin launches the Spin coroutine, which turns at a fixed speed
 * for resultWaitTime seconds. ReceiveServerResult must arrive within that window, otherwise the
 * manager closes the game. With a result, the wheel decelerates over the rest of spinDuration onto
 * numberAngles[winNumber], and AfterWheelEnd runs the reveal and notifies the manager.
 * RePositionBonusAndWinPos restores both reveal elements to the layout captured in Awake before
 * each spin.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class S2WTimerWheelSpinner : MonoBehaviour
{
    public float spinDuration = 9f;
    public float resultWaitTime = 5.5f;
    public int initialRounds = 5;
    /// <summary>
    /// Ten slots 36 degrees apart; a win number is used directly as the index.
    /// </summary>
    public float[] numberAngles = { 0, 36, 72, 108, 144, 180, 216, 252, 288, 324 };

    private bool spinning = false;
    private bool resultReceived = false;
    private int winNumber = -1;
    private float currentAngle = 0f;

    public S2WTimer manager;
    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public GameObject BonusAnim;
    public GameObject FinalBonus;
    public TMPro.TMP_Text FinalWinNoTxt;
    public Sprite[] bonusSprites;
    public RectTransform RectFinalBonus;
    public RectTransform RectFinalWinNoTxt;
    /// <summary>
    /// Starting layout captured in Awake, so each spin can undo the tweens of the previous reveal.
    /// </summary>
    private Vector2 FinalbonusStartPos;
    private Vector3 FinalbonusStartScale;

    private Vector2 FinalwinStartPos;
    private Vector3 FinalwinStartScale;

    void Awake()
    {

        // Store initial state when the project starts (in Awake or Start)
        FinalbonusStartPos = RectFinalBonus.anchoredPosition;
        FinalbonusStartScale = RectFinalBonus.localScale;
        FinalwinStartPos = RectFinalWinNoTxt.anchoredPosition;
        FinalwinStartScale = RectFinalWinNoTxt.localScale;
    }

    // Start is called before the first frame update
    void Start()
    {
        BonusAnim.SetActive(false);
        FinalBonus.SetActive(false);
        FinalWinNoTxt.text = "";
        FinalWinNoTxt.gameObject.SetActive(false);
    }

    public void RePositionBonusAndWinPos()
    {
        // Kill all tweens (optional, to ensure smoothness)
        RectFinalBonus.DOKill();
        RectFinalWinNoTxt.DOKill();

        // Reset Position.....
        RectFinalBonus.anchoredPosition = FinalbonusStartPos;
        RectFinalBonus.localScale = FinalbonusStartScale;
        FinalBonus.SetActive(false);

        RectFinalWinNoTxt.anchoredPosition = FinalwinStartPos;
        // The win number is hidden by zero scale rather than by its stored scale; the reveal
        // tweens scale it back up.
        RectFinalWinNoTxt.localScale = Vector3.zero;
        FinalWinNoTxt.text = "";
        FinalWinNoTxt.gameObject.SetActive(false);
    }

    public void setWheelPosition(int winNumber)
    {
        // Uses the same angle convention as the end of a spin, so a wheel set here matches one
        // that landed on the same number.
        float targetAngle = numberAngles[winNumber];
        transform.localRotation = Quaternion.Euler(0, 0, targetAngle);

    }

    public void StartSpin()
    {
        // Prevents two coroutines from driving the same transform at once.
        if (spinning) return;
        StartCoroutine(Spin());
    }

    IEnumerator Spin()
    {
        spinning = true;
        resultReceived = false;
        winNumber = -1;

        BonusAnim.SetActive(true);

        RePositionBonusAndWinPos();

        // --- Phase 1: Accelerate & spin clockwise until result arrives or timeout ---
        AudioManager.Instance.S2WPro_PlayWheelRotation();
        // Rotation is applied as -angle, so angle is derived as 360 minus the current z, letting
        // the spin continue from where the wheel rests without a jump. For example, z = 90 gives
        // angle 270, and -270 is the same orientation as 90.
        float angle = (360 - transform.localEulerAngles.z) % 360;
        float elapsed = 0f;
        float speed = 540f; // degrees/sec

        // Runs for the full resultWaitTime even if the result arrives early, so every spin takes
        // the same time.
        while (elapsed < resultWaitTime)
        {
            elapsed += Time.deltaTime;

            // Continue spinning clockwise
            angle += speed * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0, 0, -angle);
            yield return null;
        }

        // The result is checked only here; one arriving after this point is not used for the
        // landing.
        if (!resultReceived)
        {
            Debug.Log("No result");
            manager.closeThisGame();
            yield break;
        }

        // --- Phase 2: Slow down and land exactly on winNumber ---
        // Keep current angle as starting point
        float targetAngle = numberAngles[winNumber];
        // Picks the extra clockwise travel so that finalAngle is congruent to 360 - targetAngle,
        // which makes the shown z equal targetAngle. Example: angle 1000, target 72 gives
        // Repeat(-712, 360) = 8, so finalAngle = 1000 + 8 + 360 = 1368, and -1368 mod 360 = 72.
        // The added 360 guarantees at least one full turn while slowing.
        float extraDegrees = Mathf.Repeat(360 - targetAngle - angle, 360f);
        float finalAngle = angle + extraDegrees + 360f;

        // With the defaults this is 9 - 5.5 = 3.5 s. If spinDuration does not exceed
        // resultWaitTime, the loop is skipped and the wheel snaps straight to its target.
        float remainingTime = spinDuration - resultWaitTime;
        float easedSpeed = speed;
        float startAngle = angle;
        float t = 0f;

        while (t < remainingTime)
        {
            t += Time.deltaTime;
            float normalized = Mathf.Clamp01(t / remainingTime); // normalize time
            // Quartic ease-out: at normalized time 0.5, the wheel has covered 1 - 0.5^4 = 93.75%
            // of the remaining travel.
            float eased = 1f - Mathf.Pow(1f - normalized, 4);   // ease-out curve

            // Smoothly decelerate clockwise to stop at target
            angle = Mathf.Lerp(startAngle, finalAngle, eased);
            transform.localRotation = Quaternion.Euler(0, 0, -angle);
            yield return null;
        }
        // Snap exactly to final
        angle = finalAngle;
        transform.localRotation = Quaternion.Euler(0, 0, -angle);

        spinning = false;

        AfterWheelEnd();
    }

    void AfterWheelEnd()
    {
        AudioManager.Instance.S2WPro_PlayWheelEndSound();
        BonusAnim.SetActive(false);
        FinalBonus.SetActive(true);
        // bonusSprites is indexed by gameData.bonus, so that value must lie within the array.
        FinalBonus.GetComponent<UnityEngine.UI.Image>().sprite = bonusSprites[gameData.bonus];

        // The sequence plays on its own, and WheelRotationCompleted below is called right away
        // rather than when these tweens finish.
        Sequence seq = DOTween.Sequence();
        // 1. Wait before anything begins
        seq.AppendInterval(0.2f);

        // 2. Move both instantly (no delay)
        seq.Append(RectFinalBonus.DOAnchorPosY(-58f, 0.4f));
        seq.Join(RectFinalBonus.DOScale(.55f, 0.4f));

        //3. Appear win number immediately
        FinalWinNoTxt.gameObject.SetActive(true);
        FinalWinNoTxt.text = gameData.winNumber.ToString();

        // 4. Scale the win number in shortly after the bonus move starts
        seq.Insert(0.3f, RectFinalWinNoTxt.DOScale(1.2f, 0.3f).From().SetEase(Ease.OutBack));
        seq.Insert(0.55f, RectFinalWinNoTxt.DOScale(1f, 0.1f));

        manager.WheelRotationCompleted();
    }
    // Called when you receive the number from server
    public void ReceiveServerResult(int number)
    {
        // Results that arrive while the wheel is idle are dropped, so StartSpin must be called
        // before the server replies.
        if (!spinning) return;
        winNumber = number;
        resultReceived = true;
        Debug.Log("Received : "+number);
    }
}
