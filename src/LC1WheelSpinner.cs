/*
 * Drives a wheel for a card game: StartSpin runs a coroutine that spins at a fixed speed while
 * waiting for a server result, then eases the wheel onto the angle stored for the reported number
 * and plays DOTween reveal animations for a bonus image and a win symbol. ReceiveServerResult must
 * arrive during the first phase; without it the coroutine asks the manager to close the game. The
 * spinning, resultReceived and winNumber fields are shared between the coroutine and the result
 * callback.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LC1WheelSpinner : MonoBehaviour
{
    [Header("Spin Settings")]
    // --> Control Spin Here <-- //
    public float spinDuration = 9f;
    /// <summary>
    /// Length of the constant-speed phase; the easing phase gets spinDuration minus this, 3.5
    /// seconds with the defaults, so if spinDuration is not larger the second loop never runs and
    /// the wheel snaps to its target.
    /// </summary>
    public float resultWaitTime = 5.5f;
    public int initialRounds = 5;

    /// <summary>
    /// Wheel rotation in degrees about z that shows each number, indexed by win number; both
    /// setWheelPosition and the end of a spin land on these values.
    /// </summary>
    public float[] numberAngles = {
        0f, 30f, 60f, 90f, 120f, 150f,
        180f, 210f, 240f, 270f, 300f, 330f
    };

    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    bool spinning = false;
    bool resultReceived = false;
    int winNumber = -1;
    float currentAngle = 0f;
    public LuckyCard1 manager;

    public GameObject BonusAnim;
    public GameObject FinalBonus;
    public GameObject BonusEffect;
    public GameObject FinalWinSymbolEffect;
    public Image FinalWinSymbol;
    public Sprite[] bonusSprites;
    public Sprite[] winSymbolSprites;

    public RectTransform RectFinalBonus;
    public RectTransform RectFinalWinSymbol;

    /// <summary>
    /// Captured in Awake before any tween runs, so RePositionBonusAndWinPos can restore the bonus
    /// image to its authored scale.
    /// </summary>
    Vector3 FinalbonusStartScale;
    Vector3 FinalwinSymbolStartScale;

    // init at awake
    void Awake()
    {
        FinalbonusStartScale = RectFinalBonus.localScale;
        FinalwinSymbolStartScale = RectFinalWinSymbol.localScale;
    }

    // init at start
    void Start()
    {
        BonusAnim.SetActive(false);
        FinalBonus.SetActive(false);
        BonusEffect.SetActive(false);
        FinalWinSymbol.gameObject.SetActive(false);
        FinalWinSymbolEffect.SetActive(false);
    }

    /// <summary>
    /// Stops running scale tweens first so an unfinished reveal cannot overwrite the reset values,
    /// then hides everything; the bonus returns to its stored scale while the win symbol is left at
    /// zero.
    /// </summary>
    public void RePositionBonusAndWinPos()
    {
        RectFinalBonus.DOKill();
        RectFinalWinSymbol.DOKill();

        RectFinalBonus.localScale = FinalbonusStartScale;
        FinalBonus.SetActive(false);
        BonusEffect.SetActive(false);

        RectFinalWinSymbol.localScale = Vector3.zero;
        FinalWinSymbol.gameObject.SetActive(false);
        FinalWinSymbolEffect.SetActive(false);
    }

    /// <summary>
    /// Snaps straight to a number with no animation; winNumber must be a valid index into
    /// numberAngles.
    /// </summary>
    public void setWheelPosition(int winNumber)
    {
        float targetAngle = numberAngles[winNumber];
        transform.localRotation = Quaternion.Euler(0f, 0f, targetAngle);
    }

    // Public API
    public void StartSpin()
    {
        // Keeps a second coroutine from starting while one is in progress, since both would write
        // the same rotation.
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
        AudioManager.Instance.S2WPro_PlayWheelRotation();

        // Get current clockwise angle (as positive)
        float angle = (360f - transform.localEulerAngles.z) % 360f;
        float elapsed = 0f;
        // Phase one turns 540 degrees per second, so with the default 5.5 seconds the wheel covers
        // about 2970 degrees before the target is used.
        float speed = 540f;

        // Phase 1 - Spin for the result wait time
        while (elapsed < resultWaitTime)
        {
            elapsed += Time.deltaTime;
            angle += speed * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
            yield return null;
        }

        // if there is no result received terminate the state here
        if (!resultReceived)
        {
            Debug.Log("No result");
            manager.closeThisGame();
            yield break ;
        }

        // Phase 2 - Compute target
        float targetAngle = numberAngles[winNumber];
        // The applied rotation is -angle, so adding deltaToTarget makes angle equal 360 minus the
        // target modulo 360, leaving z at the target, plus one extra turn. Example: angle 2970 and
        // target 60 give delta 210 and finalAngle 3540, and -3540 is 60 modulo 360.
        float deltaToTarget = Mathf.Repeat(360f - targetAngle - angle, 360f);
        float finalAngle = angle + deltaToTarget + 360f;
        float remainingTime = spinDuration - resultWaitTime;

        float startAngle = angle;
        float t = 0f;
        while (t < remainingTime)
        {
            t += Time.deltaTime;
            float progress = Mathf.Clamp01(t / remainingTime);
            // Quartic ease-out: moves fastest at the start and slows to a stop on finalAngle.
            float smoothProgress = 1f - Mathf.Pow(1f - progress, 4f);
            angle = Mathf.Lerp(startAngle, finalAngle, smoothProgress);
            transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
            yield return null;
        }

        // Covers the case where remainingTime is zero or negative and the loop never runs.
        angle = finalAngle;
        transform.localRotation = Quaternion.Euler(0f, 0f, -angle);

        spinning = false;

        AfterWheelEnd();
    }

    void AfterWheelEnd()
    {
        AudioManager.Instance.S2WPro_PlayWheelEndSound();
        BonusAnim.SetActive(false);
        FinalBonus.SetActive(true);

        // Sprites are picked by gameData's bonus and winNumber, not by the winNumber field set
        // from the server, and each must be in range for its array.
        FinalBonus.GetComponent<Image>().sprite = bonusSprites[gameData.bonus];

        // Timeline: 0.2 s pause, the bonus grows from 0 to 1 between 0.2 and 0.7 s, and the win
        // symbol overshoots to 1.2 between 0.3 and 0.6 s, then settles to 1 between 0.55 and 0.65
        // s.
        Sequence SequAfterWheelEnd = DOTween.Sequence();
        SequAfterWheelEnd.AppendInterval(0.2f);
        SequAfterWheelEnd.Append(
            RectFinalBonus.DOScale(1f, 0.5f).From(0f).SetEase(Ease.OutBack)
        );

        FinalWinSymbol.gameObject.SetActive(true);
        FinalWinSymbol.GetComponent<Image>().sprite = winSymbolSprites[gameData.winNumber];

        SequAfterWheelEnd.Insert(0.3f,
            RectFinalWinSymbol.DOScale(1.2f, 0.3f).From(0).SetEase(Ease.OutBack)
        );

        SequAfterWheelEnd.Insert(0.55f,
            RectFinalWinSymbol.DOScale(1, 0.1f)
        );

        BonusEffect.SetActive(true);
        FinalWinSymbolEffect.SetActive(true);

        // Called as soon as the sequence is built, not when it finishes.
        manager.WheelRotationCompleted();
    }

    // Netcode update 
    public void ReceiveServerResult(int number)
    {
        // Results arriving when no spin runs are dropped; one arriving during phase two overwrites
        // winNumber, but the target is already fixed.
        if (!spinning) return;
        winNumber = number;
        resultReceived = true;
        Debug.Log("Received : " + number);
    }

}
