using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spins at a constant speed for a fixed wait, then eases onto the angle of the result received
/// during that wait, shows the bonus and the win symbol and tells the manager.
/// </summary>
public class KheloRashiTimerWheelSpinner : MonoBehaviour
{
    [Header("Spin Settings")]
    public float spinDuration = 9f;
    public float resultWaitTime = 5.5f;
    // Indexed by win number 0–11, 30° apart.
    public float[] numberAngles = { 0f, 30f, 60f, 90f, 120f, 150f, 180f, 210f, 240f, 270f, 300f, 330f };

    public KheloRashiTimer manager;
    public GameObject BonusAnim;
    public GameObject FinalBonus;
    public Image FinalWinSymbol;
    public Sprite[] bonusSprites;
    public Sprite[] winSymbolSprites;
    public RectTransform RectFinalBonus;
    public RectTransform RectFinalWinSymbol;

    bool spinning = false;
    bool resultReceived = false;
    int winNumber = -1;

    void Start()
    {
        BonusAnim.SetActive(false);
        RePositionBonusAndWinPos();
    }

    public void RePositionBonusAndWinPos()
    {
        RectFinalBonus.DOKill();
        RectFinalWinSymbol.DOKill();
        FinalBonus.SetActive(false);
        FinalWinSymbol.gameObject.SetActive(false);
    }

    public void setWheelPosition(int winNumber)
    {
        transform.localRotation = Quaternion.Euler(0f, 0f, numberAngles[winNumber]);
    }

    public void StartSpin()
    {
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

        float angle = (360f - transform.localEulerAngles.z) % 360f;
        float elapsed = 0f;
        while (elapsed < resultWaitTime)
        {
            elapsed += Time.deltaTime;
            angle += 540f * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
            yield return null;
        }

        // No result within the wait: the round is abandoned and the game closed.
        if (!resultReceived)
        {
            Debug.Log("No result");
            spinning = false;
            manager.closeThisGame();
            yield break;
        }

        // Ease out onto the result's angle with at least one more full turn.
        float startAngle = angle;
        float finalAngle = angle + Mathf.Repeat(360f - numberAngles[winNumber] - angle, 360f) + 360f;
        float remainingTime = spinDuration - resultWaitTime;
        float t = 0f;
        while (t < remainingTime)
        {
            t += Time.deltaTime;
            float eased = 1f - Mathf.Pow(1f - Mathf.Clamp01(t / remainingTime), 4f);
            transform.localRotation = Quaternion.Euler(0f, 0f, -Mathf.Lerp(startAngle, finalAngle, eased));
            yield return null;
        }
        transform.localRotation = Quaternion.Euler(0f, 0f, -finalAngle);
        spinning = false;

        AudioManager.Instance.S2WPro_PlayWheelEndSound();
        BonusAnim.SetActive(false);
        FinalBonus.SetActive(true);
        FinalBonus.GetComponent<Image>().sprite = bonusSprites[gameData.bonus];
        RectFinalBonus.DOScale(1f, 0.5f).From(0f).SetEase(Ease.OutBack);
        FinalWinSymbol.gameObject.SetActive(true);
        FinalWinSymbol.sprite = winSymbolSprites[gameData.winNumber];
        RectFinalWinSymbol.DOScale(1f, 0.3f).From(0f).SetEase(Ease.OutBack);

        manager.WheelRotationCompleted();
    }

    // Called with the result from the server; accepted only while spinning.
    public void ReceiveServerResult(int number)
    {
        if (!spinning) return;
        winNumber = number;
        resultReceived = true;
    }
}
