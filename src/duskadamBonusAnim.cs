/*
 * Cycles bonusImage through the multiplier sprites with a pop-in scale while a bonus is pending,
 * then shows a final multiplier or hides the image. startBonusAnim starts BonusLoop once.
 * stopBonusAnim and showLastBonus end it by clearing isPlaying and stopping the coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class duskadamBonusAnim : MonoBehaviour
{

    [Header("Assign 1x - 10x Sprites")]
    public Sprite[] bonusSprites;

    public Image bonusImage;

    [Header("Animation")]
    public float changeTime = 0.5f;
    public float scaleSpeed = 10f;

    private bool isPlaying = false;
    private Coroutine animationRoutine;

    Vector3 targetScale;

    private void Awake()
    {
        targetScale = Vector3.one;
        bonusImage.gameObject.SetActive(false);
    }

    public void startBonusAnim()
    {
        if (isPlaying) return;

        isPlaying = true;

        bonusImage.gameObject.SetActive(true);
        animationRoutine = StartCoroutine(BonusLoop());
    }

    /// <summary>
    /// Unlike showLastBonus, this does not activate the image, so the final sprite is visible only
    /// if the image is already shown.
    /// </summary>
    public void stopBonusAnim(int finalBonus = -1)
    {
        isPlaying = false;

        if (animationRoutine != null)
            StopCoroutine(animationRoutine);

        // Final bonus set kora if needed (1-10 only)
        if (finalBonus >= 1 && finalBonus <= 10)
        {
            bonusImage.sprite = bonusSprites[finalBonus - 1];
        }
        else
        {
            bonusImage.gameObject.SetActive(false);
        }
        bonusImage.gameObject.transform.localScale = Vector3.one;
    }
    public void showLastBonus(int finalBonus)
    {
        isPlaying = false;

        if (animationRoutine != null)
            StopCoroutine(animationRoutine);

        if (finalBonus >= 1 && finalBonus <= 10)
        {
            bonusImage.sprite = bonusSprites[finalBonus - 1];
            bonusImage.gameObject.SetActive(true);
        }
        else
        {
            bonusImage.gameObject.SetActive(false);
        }
        bonusImage.gameObject.transform.localScale = Vector3.one;
    }
    IEnumerator BonusLoop()
    {
        int index = 0;

        // isPlaying is checked only after each wait, so the cycle stops at a step boundary unless
        // the coroutine is stopped directly.
        while (isPlaying)
        {
            bonusImage.sprite = bonusSprites[index];

            // Starts at 0.1 and grows to full size over half of changeTime. With 0.5, it grows for
            // 0.25 s and then holds for the rest of the step.
            bonusImage.gameObject.transform.localScale = Vector3.one * .1f;
            LeanTween.scale(bonusImage.gameObject, Vector3.one * 1, changeTime * 0.5f)
             .setEaseOutBack();

            yield return new WaitForSeconds(changeTime);

            index++;
            if (index >= bonusSprites.Length)
                index = 0;
        }
    }
}
