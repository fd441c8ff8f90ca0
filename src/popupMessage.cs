using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one status sprite at a time. images is indexed by the fixed order listed below, so it
/// needs at least six entries.
/// </summary>
public class popupMessage : MonoBehaviour
{
    public GameObject message;
    public Sprite[] images;
    void Awake()
    {
        message.SetActive(false);
    }

    public void showMessage(string msg)
    {
        message.SetActive(true);
        // 0 - bet placed
        // 1 - bet success
        // 2 - last call
        // 3 - no more bets
        // 4 - please wait
        // 5 - 10 peso minimum bet

        if (msg == "placebet")
        {
            message.GetComponent<Image>().sprite = images[0];
            // Cancelling first restarts the 1.5 s timer, so an earlier pending hide cannot cut the
            // newer message short.
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "betok")
        {
            message.GetComponent<Image>().sprite = images[1];
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "lastcall")
        {
            message.GetComponent<Image>().sprite = images[2];
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "nomorebet")
        {
            message.GetComponent<Image>().sprite = images[3];
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "wait")
        {
            // No hide is scheduled here, and an earlier message's pending hide is cancelled, so
            // "wait" stays up until hideMessage runs or a later message's timer hides it.
            message.GetComponent<Image>().sprite = images[4];
            CancelInvoke("removeAfterDelay");
        }
        else if (msg == "minimum10")
        {
            message.GetComponent<Image>().sprite = images[5];
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
    }
    public void hideMessage()
    {
        message.SetActive(false);
    }

    /// <summary>
    /// Invoke and CancelInvoke find this method by name, so renaming it breaks those string
    /// references.
    /// </summary>
    void removeAfterDelay()
    {
        hideMessage();
    }
}
