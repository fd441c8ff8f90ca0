/*
 * Animates the bonus multiplier image. startBonusAnim shows the image and cycles through
 * bonusSprites, popping each one in with a scale tween every changeTime. stopBonusAnim or
 * showLastBonus ends the loop and then shows the sprite for a final bonus of 1-10, or hides the
 * image. isPlaying blocks a second loop from starting and is the condition that ends the running
 * loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class titliSoratBonusAnim : MonoBehaviour
{
    [Header("Assign 1x - 10x Sprites")]
    public Sprite[] bonusSprites;

    public Image bonusImage;

    [Header("Animation")]
    public float changeTime = 0.5f;
    public float scaleSpeed = 10f;

    private bool isPlaying;
    private Coroutine animationRoutine;
    private Vector3 targetScale;

    void Awake()
    {
        targetScale = Vector3.one;
        // The image stays hidden until startBonusAnim shows it.
        bonusImage.gameObject.SetActive(false);
    }

    public void startBonusAnim()
    {
        if (isPlaying)
            return;

        isPlaying = true;

        bonusImage.gameObject.SetActive(true);
        animationRoutine = StartCoroutine(BonusLoop());
    }

    public void stopBonusAnim(int finalBonus = -1)
    {
        isPlaying = false;

        if (animationRoutine != null)
            StopCoroutine(animationRoutine);

        // A bonus maps to sprite bonus - 1, so 3 shows bonusSprites[2]; this needs at least ten
        // sprites, and the default of -1 hides the image.
        if (finalBonus >= 1 && finalBonus <= 10)
        {
            // This does not activate the image, so it is shown only if startBonusAnim already made
            // it visible; showLastBonus activates it explicitly.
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

        while (isPlaying)
        {
            bonusImage.sprite = bonusSprites[index];

            // Reset scale for pop animation
            bonusImage.gameObject.transform.localScale = Vector3.one * 0.1f;
            // With changeTime 0.5, the sprite grows from 0.1 to full size over 0.25 s with an
            // overshoot ease and then holds for the remaining 0.25 s.
            LeanTween.scale(bonusImage.gameObject, Vector3.one * 1.0f, changeTime * 0.5f).setEaseOutBack();

            yield return new WaitForSeconds(changeTime);

            index++;
            // The index wraps back to the first sprite after the last one.
            if (index >= bonusSprites.Length)
                index = 0;
        }
    }
}
