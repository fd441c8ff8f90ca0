/*
 * Pulses the alpha of each assigned image between 1 and 0.6 using DOTween, starting from Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class JeetoRashiHistoryGlow : MonoBehaviour
{
    [SerializeField] private Image[] glowImage;

    void Start()
    {
        startGlow();
    }

    public void startGlow()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            Color col = glowImage[i].color;
            col.a = 1;
            glowImage[i].color = col;
            // Loops of -1 repeat forever. Yoyo makes each 0.4-second fade reverse, so a full pulse
            // takes 0.8 s.
            glowImage[i].DOFade(0.6f, 0.4f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void stopGlow()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            // The tween is killed before alpha is reset, so the running fade cannot overwrite it.
            glowImage[i].DOKill();
            Color col = glowImage[i].color;
            col.a = 1;
            glowImage[i].color = col;
        }
    }

    /// <summary>
    /// Kills the tweens so none keeps running on destroyed images.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            glowImage[i].DOKill();
        }
    }
}
