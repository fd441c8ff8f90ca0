using UnityEngine;
using TMPro;
using DG.Tweening;

public class DCWinPopup : MonoBehaviour
{
    public TMP_Text winTxt;
    public RectTransform popup;          // Assign Wobble Panel

    void Awake()
    {
        popup.localScale = Vector3.zero;         // Start hidden at scale 0
        popup.gameObject.SetActive(false);       // Hide at start
        winTxt.text = "";
    }

    void OnDestroy()
    {
        // Stop active tween to avoid MissingReferenceException
        popup.DOKill();
    }

    // Show popup with scaling animation
    public void ShowPopup(float winAmount)
    {
        popup.gameObject.SetActive(true);      
        // Always shows two decimals, e.g. 12.5 shows as "12.50".
        winTxt.text = winAmount.ToString("0.00") ?? "";
        // Reset every call so that reopening replays the bounce from zero.
        popup.DOKill();
        popup.localScale = Vector3.zero;       // Start small

        // Animate to normal scale with bounce
        popup.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
    }

    // Hide popup with reverse animation
    public void HidePopup()
    {
        // Animate to scale 0 and disable GameObject after animation
        popup.DOScale(0f, 0.25f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // Deactivated only after the shrink finishes.
            popup.gameObject.SetActive(false);
        });

    }
}
