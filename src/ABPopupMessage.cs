using UnityEngine;
using UnityEngine.UI;

public class ABPopupMessage : MonoBehaviour
{
    public GameObject message;
    public Sprite[] images;

    private void Awake()
    {
        message.SetActive(false);
    }

    /// <summary>
    /// Every key except "wait" hides itself 1.5 s later, restarting any earlier timer. "wait" stays
    /// until hideMessage runs, and cancels a timer left by an earlier message. Unknown
    /// keys show the last sprite.
    /// </summary>
    public void showMessage(string msg)
    {
        message.SetActive(true);
        switch (msg)
        {
            case "lastcall":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[0];
                CancelInvoke("removeAfterDelay");
                Invoke("removeAfterDelay", 1.5f);
                break;
            case "letsplayAB":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[1];
                CancelInvoke("removeAfterDelay");
                Invoke("removeAfterDelay", 1.5f);
                break;
            case "nomorebet":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[2];
                CancelInvoke("removeAfterDelay");
                Invoke("removeAfterDelay", 1.5f);
                break;
            case "wait":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[3];
                CancelInvoke("removeAfterDelay");
                break;
            case "topup":
                message.GetComponent<UnityEngine.UI.Image>().sprite = images[4];
                CancelInvoke("removeAfterDelay");
                Invoke("removeAfterDelay", 1.5f);
                break;
        }
    }

    public void hideMessage()
    {
        message.SetActive(false);
    }

    private void removeAfterDelay()
    {
        hideMessage();
    }
}
