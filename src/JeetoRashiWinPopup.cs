/*
 * Pops up a win amount with an eased scale-in and shrinks it away again on HidePopup.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JeetoRashiWinPopup : MonoBehaviour
{
    public TMP_Text winTxt;
    public RectTransform popup;


    private void Awake()
    {
        popup.localScale = Vector3.zero;
        popup.gameObject.SetActive(false);
        winTxt.text = "";
    }



    void OnDestroy()
    {
        popup.DOKill();
    }



    public void ShowPopup(float winAmount)
    {
        // Killing first stops a hide that is still running, whose OnComplete would otherwise
        // deactivate the popup just after it reappears.
        popup.DOKill();
        popup.gameObject.SetActive(true);
        winTxt.text = winAmount.ToString();

        // Reset popup scale before animation
        popup.localScale = Vector3.zero;

        // Animate the popup to scale to (1,1,1) over 0.4 seconds with OutBack easing
        popup.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
    }



    public void HidePopup()
    {
        // The popup is deactivated only once the 0.25 s shrink completes.
        popup.DOScale(0f, 0.25f).SetEase(Ease.InBack).OnComplete(() =>
        {
            popup.gameObject.SetActive(false);
        });
    }
}
