/*
 * Shows a short status banner chosen by a message key. Every key except "wait" hides the banner
 * again after 1.5 s.
 */
using UnityEngine;
using TMPro;

public class DCPopupMessage : MonoBehaviour
{
    public GameObject message;
    public TMP_Text msgTxt;

    void Awake()
    {
        msgTxt.text = "";
        message.SetActive(false);
    }

    /// <summary>
    /// An unknown key still shows the banner with whatever text it already held, and sets no timer.
    /// </summary>
    public void showMessage(string msg)
    {
        message.SetActive(true);

        if (msg == "placebet")
        {
            msgTxt.text = "Place your chips";
            // Cancelling first gives each new message the full 1.5 s, instead of letting an
            // earlier timer hide it too soon.
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "betok")
        {
            msgTxt.text = "Bet accepted successfully";
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "lastcall")
        {
            msgTxt.text = "Last chance";
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "nomorebet")
        {
            msgTxt.text = "No more bets";
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "topup")
        {
            msgTxt.text = "Topup your account";
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if (msg == "wait")
        {
            // "wait" sets no timer of its own and cancels a pending one.
            msgTxt.text = "Please wait to complete last game";
            CancelInvoke("removeAfterDelay");
        }
    }

    public void hideMessage()
    {
        msgTxt.text = "";
        message.SetActive(false);
    }

    /// <summary>
    /// Invoke and CancelInvoke find this method by its name string, so renaming it breaks the timer
    /// without a compile error.
    /// </summary>
    private void removeAfterDelay(){
		hideMessage();
	}
}
