/*
 * Shows a win amount in a popup that scales in from zero and shrinks away on hide. Awake starts it
 * hidden at zero scale. ShowPopup formats the amount to two decimals and plays a 0.4 s OutBack
 * scale-in; HidePopup plays a 0.25 s InBack scale-out and deactivates the popup when it ends.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

public class S2WProWinPopup : MonoBehaviour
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
        // Stops tweens on the popup so none keep running after this object is destroyed.
        popup.DOKill();
    }

    public void ShowPopup(float winAmount)
    {
        // A hide still running would shrink and deactivate this popup, so it is killed first.
        popup.DOKill();
        popup.gameObject.SetActive(true);
        winTxt.text = winAmount.ToString("0.00");

        popup.localScale = Vector3.zero;

        popup.DOScale(1f, 0.4f)
               .SetEase(Ease.OutBack);
    }

    public void HidePopup()
    {
        popup.DOScale(0f, 0.25f)
               .SetEase(Ease.InBack)
               .OnComplete(() =>
               {
                   popup.gameObject.SetActive(false);
               });
    }
}
