/*
 * Pops up a banner whose sprite is picked by a key. It grows from zero scale in 0.3 s, then 1.5 s
 * after the latest call it shrinks over 0.3 s and is deactivated.
 */
using UnityEngine;
using DG.Tweening;

public class ABDialogues : MonoBehaviour
{
    public GameObject message;
    public Sprite[] images;

    private void Awake()
    {
        message.SetActive(false);
    }

    public void showMessage(string msg)
    {
        message.SetActive(true);
        // An unknown key leaves the previous sprite in place, and images needs at least six
        // entries.
        switch (msg)
        {
            case "houseCard":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[0];
                break;
            case "baharAndar":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[1];
                break;
            case "nomorebet":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[2]; break;
            case "placebet":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[3]; break;
            case "betok":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[4]; break;
            case "topup":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[5]; break;
        }
        // Killing running tweens first stops a half-finished shrink from completing and hiding the
        // banner just shown.
        message.transform.DOKill();
        message.transform.localScale = new Vector2(0, 0);
        message.transform.DOScale(new Vector2(1, 1), 0.3f).SetEase(Ease.Linear);
        // Restarting the timer gives back-to-back messages each the full 1.5 s.
        CancelInvoke("removeAfterDelay");
        Invoke("removeAfterDelay", 1.5f);
    }

    private void removeAfterDelay()
    {
        message.transform.DOScale(new Vector2(0, 0), 0.3f).SetEase(Ease.Linear).OnComplete(() =>
        {
            hideMessage();
        });
    }

    public void hideMessage()
    {
        message.transform.DOKill();
        message.SetActive(false);
    }
}
