/*
 * Switches a bonus display between a running animation and a final still image. startBonusAnim
 * hides the still and enables the animator, and showLastBonus stops the animation and shows one of
 * three result sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class YellowFunBonusAnim : MonoBehaviour
{
    public GameObject bonusAnimImg;
    public Animator   bonusAnimator;

    public Sprite[] bonusImgs;
    public Image    finalBonus;

    private void Awake()
    {
        bonusAnimImg.SetActive(false);
        bonusAnimator.enabled = false;

        finalBonus.gameObject.SetActive(false);
    }

    public void showLastBonus(int bonus)
    {
        bonusAnimImg.SetActive(false);
        bonusAnimator.enabled = false;

        // A bonus of 2 uses bonusImgs[1] and 4 uses bonusImgs[2]. Any other value, such as 1 or 3,
        // falls back to bonusImgs[0], so the array needs at least three sprites.
        if (bonus == 2)
        {
            finalBonus.sprite = bonusImgs[1];
            finalBonus.gameObject.SetActive(true);
        }
        else if (bonus == 4)
        {
            finalBonus.sprite = bonusImgs[2];
            finalBonus.gameObject.SetActive(true);
        }
        else
        {
            finalBonus.sprite = bonusImgs[0];
            finalBonus.gameObject.SetActive(true);
        }
    }

    public void startBonusAnim()
    {
        finalBonus.gameObject.SetActive(false);
        bonusAnimImg.SetActive(true);
        bonusAnimator.enabled = true;
    }

    public void stopBonusAnim()
    {
        bonusAnimImg.SetActive(false);
        bonusAnimator.enabled = false;
    }
}
