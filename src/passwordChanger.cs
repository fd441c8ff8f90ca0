/*
 * Drives a change-password dialog. Opening and closing it clear the three inputs and the message
 * line. Submitting checks that all fields are filled, locks the controls and shows a loader, then
 * posts the old, new and confirm values to gameData.passwordChangeURL in a coroutine. When the
 * reply arrives, controls are unlocked first, then the server's success flag or message is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;

public class passwordChanger : MonoBehaviour
{
    public GameObject passwordWindow;

    public TMP_InputField oldPasswordTxt;
    public TMP_InputField newPasswordTxt;
    public TMP_InputField confirmPasswordTxt;

    public TMP_Text passwordMsgTxt;

    public Button changeBtn;
    public GameObject loadingAnim;
    /// <summary>
    /// Both objects are hidden when the window opens.
    /// </summary>
    public GameObject subMenuBlocker,subMenu;

    // ---------------------------------------------------------
    // Called by Menu Button - Opens Password Window
    // ---------------------------------------------------------
    public void showPasswordWindow()
    {
        // Reset UI
        subMenuBlocker.SetActive(false);
        subMenu.SetActive(false);
        
        oldPasswordTxt.text = "";       
        newPasswordTxt.text = "";
        confirmPasswordTxt.text = "";
        passwordMsgTxt.text = "";

        // Enable inputs
        oldPasswordTxt.interactable = true;
        newPasswordTxt.interactable = true;
        confirmPasswordTxt.interactable = true;

        // Activate Window
        passwordWindow.SetActive(true);

        // Enable button & hide loader
        changeBtn.interactable = true;
        loadingAnim.SetActive(false);
    }

    // ---------------------------------------------------------
    // Cancel Button
    // ---------------------------------------------------------
    public void ClosePasswordWindow()
    {
        // Deactivate Window
        oldPasswordTxt.text = "";       
        newPasswordTxt.text = "";
        confirmPasswordTxt.text = "";
        passwordMsgTxt.text = "";
        passwordWindow.SetActive(false);
        loadingAnim.SetActive(false);
    }

    /// <summary>
    /// Clears only the message line, leaving the inputs as they are.
    /// </summary>
    public void clearMessageText()
    {
        passwordMsgTxt.text = "";
    }

    // ---------------------------------------------------------
    // Continue Button - Validate & Call API
    // ---------------------------------------------------------
    public void passwordChangeFunction()
    {
        passwordMsgTxt.text = "";

        // Only emptiness is checked here, so a new password and confirmation that differ are still
        // sent as typed.
        if (string.IsNullOrEmpty(oldPasswordTxt.text) ||
            string.IsNullOrEmpty(newPasswordTxt.text) ||
            string.IsNullOrEmpty(confirmPasswordTxt.text))
        {
            passwordMsgTxt.text = "All fields are required!";
            return;
        }
        
        // The inputs and button stay locked until the coroutine gets any reply, which stops a
        // second submit while a request is open.
        oldPasswordTxt.interactable = false;
        newPasswordTxt.interactable = false;
        confirmPasswordTxt.interactable = false;
       

        changeBtn.interactable = false;
        loadingAnim.SetActive(true);

        StartCoroutine(ChangePasswordRequest());
    }

    // ---------------------------------------------------------
    // API Request - Change Password
    // ---------------------------------------------------------
    IEnumerator ChangePasswordRequest()
    {
        // The field names new_password, cur_password and con_password are what the form posts, so
        // they must match what the endpoint reads.
        WWWForm form = new WWWForm();
        form.AddField("new_password", newPasswordTxt.text);
        form.AddField("cur_password", oldPasswordTxt.text);
        form.AddField("con_password", confirmPasswordTxt.text);

        using (UnityWebRequest request = UnityWebRequest.Post(gameData.passwordChangeURL, form))
        {
            // The header name comes from gameData.roomAuth and its value is the stored gameKey
            // with a Bearer prefix.
            request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);
            request.timeout = gameData.requestTimeOut;

            yield return request.SendWebRequest();

            // Controls are unlocked before the result is checked, so they come back on failure,
            // timeout and success alike.
            oldPasswordTxt.interactable = true;
            newPasswordTxt.interactable = true;
            confirmPasswordTxt.interactable = true;
            loadingAnim.SetActive(false);
            changeBtn.interactable = true;

            // Transport and HTTP failures show a generic message. Only the details go to the log.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Password change error: " + request.error);
                passwordMsgTxt.text = "Error!!!!";
                yield break;
            }

            Debug.Log("Password Change Response: " + request.downloadHandler.text);

            JSONNode res = JSON.Parse(request.downloadHandler.text);

            // The reply's success field decides the outcome. On failure its message field is shown
            // as is.
            if (res["success"].AsBool == true)
            { 
                passwordMsgTxt.text = "Password Changed Successfully";

                // Optional - Clear input fields after success
                oldPasswordTxt.text = "";       
                newPasswordTxt.text = "";
                confirmPasswordTxt.text = "";
            }
            else
            {
                passwordMsgTxt.text = res["message"];
            }
        }
    }
}
