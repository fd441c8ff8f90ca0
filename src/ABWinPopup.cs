/*
 * Shows a win popup that springs open from zero scale while its text counts up from 0.00 to the
 * win amount over half a second. HidePopup shrinks it and deactivates it when the shrink is done.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class ABWinPopup : MonoBehaviour
{
    public TMP_Text winTxt;
    public RectTransform popup;

    void Awake()
    {
        popup.localScale = Vector3.zero;
        popup.gameObject.SetActive(false);
        winTxt.text = "";
    }

    private void OnDestroy()
    {
        popup.DOKill();
    }

    public void ShowPopup(float winAmount)
    {
        popup.gameObject.SetActive(true);
        winTxt.text = "0.00";
        // Kills any running scale tween, such as an unfinished hide, so its completion cannot
        // deactivate the popup just shown.
        popup.DOKill();
        popup.localScale = Vector3.zero;

        popup.DOScale(1f, 0.4f).SetEase(Ease.OutBack);

        DOTween.To(
            () => 0f,
            (float value) => winTxt.text = value.ToString("0.00"),
            winAmount,
            0.5f
        );
    }

    public void HidePopup()
    {
        popup.DOScale(0f, 0.25f)
             .SetEase(Ease.InBack)
             .OnComplete(() => popup.gameObject.SetActive(false));
    }
}
