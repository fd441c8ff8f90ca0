/*
 * Pulses the alpha of each assigned image. startGlow sets full alpha and loops a sine-eased fade
 * to 0.6 and back, 0.4 s per leg. stopGlow kills those tweens and restores full alpha, and
 * destroying the object kills them too.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CoinGlow : MonoBehaviour
{
    [SerializeField]
    private Image[] glowImage;

    public void startGlow()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            var c = glowImage[i].color;
            c.a = 1f;
            glowImage[i].color = c;

            glowImage[i].DOFade(0.6f, 0.4f)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void stopGlow()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            glowImage[i].DOKill();
            var c = glowImage[i].color;
            c.a = 1f;
            glowImage[i].color = c;
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            glowImage[i].DOKill();
        }
    }
}
