/*
 * Scales a win-amount popup in and out with DOTween, starting hidden at zero scale.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class LC1WinPopup : MonoBehaviour
{
    public TMP_Text winTxt;
    public RectTransform popup;

    void Awake()
    {
        popup.localScale = Vector3.zero;
        popup.gameObject.SetActive(false);
        winTxt.text = "";
    }

    void OnDestroy()
    {
        // Stops tweens that would otherwise keep animating the destroyed transform.
        popup.DOKill();
    }

    public void ShowPopup(float winAmount)
    {
        // Killing first stops a pending HidePopup tween whose completion callback would otherwise
        // deactivate the popup just shown.
        popup.DOKill();
        popup.gameObject.SetActive(true);
        winTxt.text = winAmount.ToString();

        popup.localScale = Vector3.zero;
        popup.DOScale(1f, 0.4f)
            .SetEase(Ease.OutBack);
    }

    public void HidePopup()
    {
        popup.DOScale(0, 0.25f)
            .SetEase(Ease.InBack)
            .OnComplete(() =>
            {
                popup.gameObject.SetActive(false);
            });
    }
}
