/*
 * Plays the result reveal. A highlight runs around the slots, slowing down as it goes, then
 * settles on the winning slot, pulses it, shows the final bonus and reports completion to
 * titliSorat. The playing flag makes overlapping calls do nothing until the routine finishes.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TitliWinAnimationManager : MonoBehaviour
{
    public titliSoratBetPos[] slots;

    public float totalAnimationTime = 8f;

    public titliSorat titliSoratClass;

    public titliSoratBonusAnim titliSoratBonusAnimClass;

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

        titliSoratBonusAnimClass.startBonusAnim();

        yield return new WaitForSeconds(0.5f);

        float duration = 5f;
        float timer = 0f;
        float delay = 0.08f;

        int current = 0;

        while (timer < duration)
        {
            foreach (var s in slots)
                s.Highlight(false);

            slots[current].Highlight(true);

            yield return new WaitForSeconds(delay);

            timer += delay;

            current++;
            if (current >= slots.Length)
                current = 0;

            // Starting at 0.08 s and growing 0.015 s per step, 22 steps pass before the timer
            // exceeds 5 s (total about 5.2 s), with the last step lasting 0.395 s.
            delay += 0.015f;
        }

        foreach (var s in slots)
            s.Highlight(false);

        // winner must be a valid slot index; the highlight jumps to it from wherever the cycle
        // stopped.
        slots[winner].Highlight(true);

        AudioManager.Instance.StopSFX();
        AudioManager.Instance.TitliSorat_PlayWheelEnd();

        RectTransform rt = slots[winner].target;
        Vector3 original = Vector3.one;

        float pulseTime = 1f;
        float t = 0;

        while (t < pulseTime)
        {
            t += Time.deltaTime;

            // The scale swings between 0.88 and 1.12, and sin(12t) completes about two cycles in
            // the one-second pulse.
            float scale = 1f + Mathf.Sin(t * 12f) * 0.12f;
            rt.localScale = original * scale;

            yield return null;
        }

        rt.localScale = original * 1.1f;

        titliSoratBonusAnimClass.stopBonusAnim(gameData.bonus);

        // Completion is reported before the 1.5 s hold, while playing is still true.
        titliSoratClass.WheelRotationCompleted();

        // Keep final pop for a while
        yield return new WaitForSeconds(1.5f);

        // Reset after final moment
        slots[winner].Highlight(false);
        rt.localScale = Vector3.one;

        playing = false;
    }
}
