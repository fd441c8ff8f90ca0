/*
 * Shows a status banner chosen by a short key. Five of the keys hide the banner by themselves
 * after 1.5 seconds. "wait" stays visible until hideMessage is called.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LC1PopupMessage : MonoBehaviour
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
        if (msg == "placebet")
        {
            msgTxt.text = "Place your chips";
            // Cancelling any pending hide first means an earlier message's timer cannot cut the
            // new message short, so each message gets a full 1.5 seconds.
            CancelInvoke(nameof(removeAfterDelay));
            Invoke(nameof(removeAfterDelay), 1.5f);
        }
        else if (msg == "betok")
        {
            msgTxt.text = "Bet accepted successfully";
            CancelInvoke(nameof(removeAfterDelay));
            Invoke(nameof(removeAfterDelay), 1.5f);
        }
        else if (msg == "lastcall")
        {
            msgTxt.text = "Last chance";
            CancelInvoke(nameof(removeAfterDelay));
            Invoke(nameof(removeAfterDelay), 1.5f);
        }
        else if (msg == "nomorebet")
        {
            msgTxt.text = "No more bets";
            CancelInvoke(nameof(removeAfterDelay));
            Invoke(nameof(removeAfterDelay), 1.5f);
        }
        else if (msg == "topup")
        {
            msgTxt.text = "Topup your account";
            CancelInvoke(nameof(removeAfterDelay));
            Invoke(nameof(removeAfterDelay), 1.5f);
        }
        else if (msg == "wait")
        {
            msgTxt.text = "Please wait to complete last game";
            // No hide is scheduled here, so this message stays up until hideMessage is called. Any
            // key not listed in this method only turns the panel on, leaving its text and any
            // pending hide as they were.
            CancelInvoke(nameof(removeAfterDelay));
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
