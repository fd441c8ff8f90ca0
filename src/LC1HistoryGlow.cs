/*
 * Makes every image in glowImage pulse without end, fading its alpha from 1 to 0.6 and back, each
 * way taking 0.4 seconds. stopGlow and OnDestroy kill those tweens, and stopGlow also puts alpha
 * back to full.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LC1HistoryGlow : MonoBehaviour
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
            // Alpha is set to 1 before the tween starts, so each pulse begins from full opacity
            // whatever state the image was left in.
            Color c = glowImage[i].color;
            c.a = 1f;
            glowImage[i].color = c;

            glowImage[i]
                .DOFade(0.6f, 0.4f)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo);
        }

    }

    public void stopGlow()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            glowImage[i].DOKill(); // stop tween
            Color c = glowImage[i].color;  // reset alpha
            c.a = 1f;
            glowImage[i].color = c;
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < glowImage.Length; i++)
        {
            glowImage[i].DOKill();
        }
    }
}
