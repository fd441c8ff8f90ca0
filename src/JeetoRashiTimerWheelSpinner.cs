/*
 * Spins the wheel to a server-chosen result, then pops in the bonus and win-symbol images.
 * StartSpin launches the Spin coroutine, which turns at constant speed for resultWaitTime while
 * ReceiveServerResult may store the winning index. If no index arrived, the manager closes the
 * game; otherwise the wheel eases to that index's angle over the rest of spinDuration.
 * AfterWheelEnd then shows sprites chosen from gameData and notifies the manager. The rotation is
 * always written as negative z, and the angle math depends on that.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class JeetoRashiTimerWheelSpinner : MonoBehaviour
{
    [Header("Spin Settings")]
    public float spinDuration = 9f;
    public float resultWaitTime = 5.5f;
    public int initialRounds = 5;
    /// <summary>
    /// Entry i is the z rotation that shows result i. setWheelPosition and the eased stop both land
    /// on these values, so an index outside the array throws.
    /// </summary>
    public float[] numberAngles = new float[] { 0f, 30f, 60f, 90f, 120f, 150f, 180f, 210f, 240f, 270f, 300f, 330f};
    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    private int winNumber = -1;



    public JeetoRashiTimer manager;
    public GameObject BonusAnim;
    public GameObject FinalBonus;
    public GameObject BonusEffect;
    public GameObject FinalWinSymbolEffect;
    public Image FinalWinSymbol;

    public Sprite[] bonusSprites;
    public Sprite[] winSymbolSprites;


    public RectTransform RectFinalBonus;
    public RectTransform RectFinalWinSymbol;
    Vector3 FinalbonusStartScale;
    Vector3 FinalwinSymbolStartScale;

    /// <summary>
    /// Runs before any tween touches these transforms, so RePositionBonusAndWinPos can later
    /// restore the bonus image's scene scale.
    /// </summary>
    void Awake()
    {
        // remember default sizes from scene
        FinalbonusStartScale = RectFinalBonus.localScale;
        FinalwinSymbolStartScale = RectFinalWinSymbol.localScale;
    }



    void Start()
    {
        BonusAnim.SetActive(false);
        FinalBonus.SetActive(false);
        BonusEffect.SetActive(false);
        FinalWinSymbol.gameObject.SetActive(false);
        FinalWinSymbolEffect.SetActive(false);
    }

    private bool spinning = false;
    private bool resultReceived = false;
    private float currentAngle = 0f;


    public void RePositionBonusAndWinPos()
    {
        // stop old tweens
        RectFinalBonus.DOKill();
        RectFinalWinSymbol.DOKill();

        // reset to original editor scales
        RectFinalBonus.localScale = FinalbonusStartScale;
        FinalBonus.SetActive(false);
        BonusEffect.SetActive(false);


        // The win symbol is left at zero scale, so it stays invisible until AfterWheelEnd scales
        // it in.
        RectFinalWinSymbol.localScale = Vector3.zero;
        FinalWinSymbol.gameObject.SetActive(false);
        FinalWinSymbolEffect.SetActive(false);
    }

public void setWheelPosition(int winNumber)
{
        float targetAngle = numberAngles[winNumber];
        transform.localRotation = Quaternion.Euler(0f, 0f, targetAngle);    
}


    public void StartSpin()
    {
        // Calls made during a spin are ignored, so two coroutines never compete for the rotation.
        if (spinning) return;
        StartCoroutine(Spin());
    }

    IEnumerator Spin()
    {
        spinning = true;
        resultReceived = false;
        // Clearing these means only a result that arrives during this spin counts.
        winNumber = -1;


        BonusAnim.SetActive(true);
        RePositionBonusAndWinPos();
        AudioManager.Instance.S2WPro_PlayWheelRotation();

        // Start from current rotation (normalize to 0–360 like before)
        float angle = (360f - transform.localEulerAngles.z) % 360f;
        float elapsed = 0f;

        // Continuous constant-speed spin while waiting for the result
        float speed = 540f;
        while (elapsed < resultWaitTime)
        {
            elapsed += Time.deltaTime;
            angle += speed * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
            yield return null;
        }

        // Without a result, the game is closed and the wheel stays where it is.
        if (!resultReceived)
        {
            Debug.Log("No result");
            manager.closeThisGame();
            yield break;
        }

        // 1) Target and snap metrics:
        float targetAngle = numberAngles[winNumber];            // Wheel angle for selected number
        // This makes finalAngle ≡ 360 − target (mod 360), so the drawn z of −finalAngle equals the
        // target. Example: angle 2970 and target 60 give snapped = Repeat(−2670, 360) = 210 and
        // finalAngle = 2970 + 210 + 360 = 3540, drawn as −3540 ≡ 60.
        float snapped = Mathf.Repeat(360f - targetAngle - angle, 360f); // CCW shortest to pointer‑at‑0°

        // 2) Ensure at least one full extra 360° rotation beyond where we stopped
        float finalAngle = angle + snapped + 360f;

        // 3) Compute duration for remaining portion
        float remainingTime = spinDuration - resultWaitTime;

        // 4) Ease out over remaining time
        float startAngle = angle;
        float t = 0f;
        while (t < remainingTime)
        {
            t += Time.deltaTime;
            float normalizedTime = Mathf.Clamp01(t / remainingTime);
            // Quartic ease-out, 1 − (1 − x)^4: at half the time (x = 0.5) the wheel has covered
            // 93.75% of the distance.
            normalizedTime = 1f - Mathf.Pow(1f - normalizedTime, 4f);

            angle = Mathf.Lerp(startAngle, finalAngle, normalizedTime);
            transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
            yield return null;
        }

        angle = finalAngle;
        transform.localRotation = Quaternion.Euler(0f, 0f, -angle);

        spinning = false;


        AfterWheelEnd();
    }


    private void AfterWheelEnd()
    {
        AudioManager.Instance.S2WPro_PlayWheelEndSound();
        BonusAnim.SetActive(false);
        FinalBonus.SetActive(true);
      


        // Both sprites are picked with gameData.bonus and gameData.winNumber, not the index stored
        // by ReceiveServerResult, and each must be a valid index into its array.
        FinalBonus.GetComponent<Image>().sprite = bonusSprites[gameData.bonus];





        // Bonus scales 0→1 from 0.2 s to 0.7 s. The win symbol grows 0→1.2 from 0.3 s, and a
        // second tween from 0.55 s settles it to 1 by 0.65 s.
        Sequence seq = DOTween.Sequence();

        // Start BonusImg after 0.2s
        seq.AppendInterval(0.2f);
        seq.Append(
            RectFinalBonus
                .DOScale(1f, 0.5f)
                .From(0f)     // start from zero
                .SetEase(Ease.OutBack)
        );


        FinalWinSymbol.gameObject.SetActive(true);

        FinalWinSymbol.GetComponent<Image>().sprite = winSymbolSprites[gameData.winNumber];
        // Start WinSymbolImg after 0.3s

        seq.Insert(0.3f,
            RectFinalWinSymbol
                .DOScale(1.2f, 0.3f)
                .From(0f)     // start from zero
                .SetEase(Ease.OutBack)
        );
        seq.Insert(0.55f,
            RectFinalWinSymbol
                .DOScale(1f, 0.1f)
        );



        BonusEffect.SetActive(true);
        FinalWinSymbolEffect.SetActive(true);

        // Called as soon as the sequence is built, without waiting for the pop-in to finish.
        manager.WheelRotationCompleted();
    }







    // Call this when the result is received from the timer manager
    public void ReceiveServerResult(int number)
    {
        // Only accept if we're waiting for a spin
        if (!spinning) return;

        // Stored only while a spin runs; Spin reads it directly as a numberAngles index.
        winNumber = number;
        resultReceived = true;
        Debug.Log("Received : " + number.ToString());
    }
}
