/*
 * Shows a one-line status banner for a keyed message and hides it again. showMessage maps a fixed
 * key to its text and, for every key except "wait", schedules removeAfterDelay after 1.5 s.
 * hideMessage clears the text and deactivates the banner.
 */
using TMPro;
using UnityEngine;

public class JeetoRashiTimerPopupMessage : MonoBehaviour
{
    public GameObject message;
    public TMP_Text msgTxt;


    private void Awake()
    {
        msgTxt.text = "";
        message.SetActive(false);
    }


    public void showMessage(string msg)
    {
        message.SetActive(true);
        // A key with no case still activates the banner, but its old text stays and no hide is
        // scheduled.
        switch(msg)
        {
            case "placebet":
            msgTxt.text = "Place your chips";
            // Cancelling first makes each new message restart the 1.5 s timer, so a pending hide
            // from an older message can't clear this one early.
            CancelInvoke("removeAfterDelay");            
            Invoke("removeAfterDelay", 1.5f);
            break;
            case "betok":
            msgTxt.text = "Bet accepted successfully";
            CancelInvoke("removeAfterDelay");            
            Invoke("removeAfterDelay", 1.5f);
            break;
            case "lastcall":
            msgTxt.text = "Last chance";
            CancelInvoke("removeAfterDelay");            
            Invoke("removeAfterDelay", 1.5f);
            break;
            case "nomorebet":
            msgTxt.text = "No more bets";
            CancelInvoke("removeAfterDelay");            
            Invoke("removeAfterDelay", 1.5f);
            break;
            case "topup":
            msgTxt.text = "Topup your account";
            CancelInvoke("removeAfterDelay");            
            Invoke("removeAfterDelay", 1.5f);
            break;
            // No hide is scheduled here, and one pending from an earlier message is cancelled. This
            // text stays until hideMessage runs.
            case "wait":
            msgTxt.text = "Please wait to complete last game";
            CancelInvoke("removeAfterDelay");            
            break;
        }
    }


    public void hideMessage()
    {
        msgTxt.text = "";
        message.SetActive(false);
    }

    void removeAfterDelay()
    {
        hideMessage();
    }
}
