/*
 * Shows one popup image chosen by a message key. Each known key sets a sprite from images at a
 * fixed index. Every key except "wait" also schedules the popup to hide after 1.5 seconds. Any
 * pending hide is cancelled first, so a new message restarts the timer instead of being cut short
 * by an earlier one. An unknown key still shows the popup with its previous sprite and sets no
 * timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class S2WPopupMessage : MonoBehaviour
{
    public GameObject message;
    public Sprite[] images;

    void Awake()
    {
        // Hidden here so the popup starts invisible.
        message.SetActive(false);
    }
    public void showMessage(string msg)
    {
        message.SetActive(true);
        
        if(msg == "placebet")
        {
            // images needs at least six sprites, with indices 0 to 5 serving placebet, betok,
            // lastcall, nomorebet, topup and wait.
            message.GetComponent<Image>().sprite = images[0];
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
         }
        else if(msg == "betok")
        {
            message.GetComponent<Image>().sprite = images[1];
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
         }  
         else if(msg == "lastcall")
        {
            message.GetComponent<Image>().sprite = images[2];
            CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
         }       
        else if(msg == "nomorebet")
        {
            message.GetComponent<Image>().sprite = images[3];
             CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if(msg == "topup")
        {
            message.GetComponent<Image>().sprite = images[4];
             CancelInvoke("removeAfterDelay");
            Invoke("removeAfterDelay", 1.5f);
        }
        else if(msg == "wait")
        {
            // "wait" cancels a hide still pending from an earlier message and sets no timer, so it
            // stays up until the next message replaces it.
            message.GetComponent<Image>().sprite = images[5];
            CancelInvoke("removeAfterDelay");
        }
    }
    public void hideMessage()
    {
        message.SetActive(false);
    }
    /// <summary>
    /// Invoke and CancelInvoke find this method by its name string, so renaming it means changing
    /// those strings too.
    /// </summary>
    void removeAfterDelay()
    {
        hideMessage();
    }
}
