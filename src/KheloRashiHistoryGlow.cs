/*
 * The same alpha pulse as CoinGlow, but it starts on Start. Each image loops between full alpha
 * and 0.6 until stopGlow, which also restores full alpha, or destruction kills the tweens.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class KheloRashiHistoryGlow : MonoBehaviour
{
    [SerializeField]
    private Image[] glowImage;

    void Start()
    {
        startGlow();
    }

    public void startGlow()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            var c = glowImage[i].color;
            c.a = 1f;
            glowImage[i].color = c;

            // A loop count of −1 with Yoyo repeats forever, reversing on each leg.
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
