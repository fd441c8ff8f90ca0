/*
 * Switches between a running bonus animation and a static final-bonus image. Starting the
 * animation hides the image, and showing the final bonus stops the animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class funGreenBonusAnim : MonoBehaviour
{
    public GameObject bonusAnimImg;

    public Animator bonusAnimator;

    public Sprite[] bonusImgs;

    public Image finalBonus;

    void Awake()
    {
        bonusAnimImg.SetActive(false);
        bonusAnimator.enabled = false;
        finalBonus.gameObject.SetActive(false);
    }

    public void showLastBonus(int bonus)
    {
        bonusAnimImg.SetActive(false);
        bonusAnimator.enabled = false;

        // A bonus of 2 picks bonusImgs[1] and 4 picks bonusImgs[2]. Any other value, including 0,
        // picks bonusImgs[0], so the array needs at least three sprites.
        if (bonus == 2)
        {
            finalBonus.sprite = bonusImgs[1];
            finalBonus.gameObject.SetActive(true) ;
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
