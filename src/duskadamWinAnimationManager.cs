/*
 * Reveals a winning slot with a chase. A highlight steps around slots, slowing as it goes, then
 * jumps to the winner, pulses it and hands control back to duskadamClass. The playing flag drops
 * calls made while a reveal runs. The bonus VFX and multiplier cycling run during the chase and
 * end with gameData.bonus.
 */
using UnityEngine;
using System.Collections;

public class duskadamWinAnimationManager : MonoBehaviour
{
    public duskadamBetPos[] slots;

    public float totalAnimationTime = 8f;

    public duskadam duskadamClass;

    public GameObject bonusVFX;
    public duskadamBonusAnim duskadamBonusAnimClass;
    void Awake()
    {
        bonusVFX.SetActive(false);
    }
    bool playing;

    public void PlayWinAnimation(int winnerIndex)
    {
        if (playing) return;
        StartCoroutine(WinRoutine(winnerIndex));
    }

    IEnumerator WinRoutine(int winner)
    {
        playing = true;

        AudioManager.Instance.PlayHeartBeatSound();
        // Enable VFX
        bonusVFX.SetActive(true);
        duskadamBonusAnimClass.startBonusAnim();
        yield return new WaitForSeconds(0.5f);

        float duration = 5f;
        float timer = 0;
        float delay = 0.08f;
        int current = 0;

        // The delay grows 0.08, 0.09 and so on. Since 0.08n + 0.005n(n-1) reaches 5 at n = 25, the
        // chase takes about 25 steps. It then jumps to winner, which must be a valid slot index.
        while (timer < duration)
        {
            foreach (var s in slots)
                s.Highlight(false);

            slots[current].Highlight(true);

            yield return new WaitForSeconds(delay);
            timer += delay;
            current++;
            if (current >= slots.Length) current = 0;
            delay += 0.01f;
        }

        foreach (var s in slots)
            s.Highlight(false);

        slots[winner].Highlight(true);

        AudioManager.Instance.StopSFX();

        AudioManager.Instance.TitliSorat_PlayWheelEnd();

        // Pulse effect on winner
        RectTransform rt = slots[winner].target;
        Vector3 original = Vector3.one;

        float pulseTime = 1f;
        float t = 0;

        while (t < pulseTime)
        {
            t += Time.deltaTime;
            // Sin(t*12) swings the scale between 0.88 and 1.12, about two pulses in the second.
            float s = 1 + Mathf.Sin(t * 12) * 0.12f;
            rt.localScale = original * s;
            yield return null;
        }
        rt.localScale = original * 1.1f;

        bonusVFX.SetActive(false);
        duskadamBonusAnimClass.stopBonusAnim(gameData.bonus);

        // Control returns to duskadamClass before the 1.5 s hold. playing stays true until the
        // winner's highlight and scale are reset.
        duskadamClass.WheelRotationCompleted();

        yield return new WaitForSeconds(1.5f);

        slots[winner].Highlight(false);
        rt.localScale = Vector3.one;
        playing = false;
    }
}
