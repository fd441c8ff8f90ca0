/*
 * One clickable betting position. It holds its chip total and label and forwards clicks to the
 * duskadam manager: left places a coin, right removes one. When hold-to-repeat is on, a press held
 * past holdDelay repeats that action every repeatRate seconds until release, exit, disable or
 * destroy, and the click that ends the hold is ignored. Its index comes from the GameObject name.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;

//each position of the duskadam-timesheet
public class duskadamBetPos : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    //UI
    public TMP_Text valTxt;
    public int BetVal;
    public int MinBetVal = 2;
    /// <summary>
    /// Enforced only by duskadam.PlaceBet. addValue and setValuesTo accept any amount.
    /// </summary>
    public int MaxBetVal = 5000;
    public string betposName;
    public Image glow;
    public RectTransform target;

    // fields.
    private int betIndex;
    public duskadam manager;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private Coroutine holdRoutine;
    private bool longPressStarted = false;
    PointerEventData.InputButton currentButton;

    void Awake()
    {
        glow.enabled = false;
        // The name must be "Bet" followed by an integer, for example "Bet7" gives index 7. Any
        // other name makes int.Parse throw here.
        betIndex = int.Parse(this.gameObject.name.Replace("Bet", ""));
        betposName = this.gameObject.name;
        valTxt.text = "";
    }

    //reset the the bet-position
    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
        Highlight(false);
    }

    //set the values to a customized amount
    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal.ToString();
        // Zero or negative values are shown as blank text.
        if (BetVal <= 0)
        {
            valTxt.text = "";
        }
    }

    public void addValue(int val)
    {
        BetVal += val;
        valTxt.text = BetVal.ToString();
        if (BetVal <= 0)
        {
            valTxt.text = "";
        }
    }

    public void reduceValue(int val)
    {
        BetVal -= val;
        if (BetVal > 0)
        {
            valTxt.text = BetVal.ToString();
        }
        else
        {
            valTxt.text = "";
        }
    }


    // ---------------- PointerDown ----------------
    public void OnPointerDown(PointerEventData eventData)
    {
        // Hold-to-repeat works only when gameData.longPressBet is 1. Otherwise only single clicks
        // act.
        // Cleared only here, so a click after a completed hold is blocked until the next
        // press.
        longPressStarted = false;
        if (gameData.longPressBet == 1)
        {

            // Remembers which button started the hold, because HoldRoutine has no event data of
            // its own.
            currentButton = eventData.button;

            // Stops any earlier loop, so only one repeat runs at a time.
            if (holdRoutine != null) StopCoroutine(holdRoutine);
            holdRoutine = StartCoroutine(HoldRoutine());
        }
    }

    // ---------------- PointerUp ----------------
    public void OnPointerUp(PointerEventData eventData)
    {
        // longPressStarted is left as it is, so the click that follows a completed hold is still
        // ignored.
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }


    // ---------------- Normal Click ----------------
    public void OnPointerClick(PointerEventData eventData)
    {
        // block click if hold already triggered
        if (longPressStarted) return;

        // The Button passed on lets the manager check interactable, so clicks on locked positions
        // do nothing.
        Button btn = GetComponent<Button>();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            manager.PlaceBet(betIndex, btn);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            manager.RemoveBet(betIndex, btn);
        }
    }

     // ---------------- Hold Loop ----------------
    IEnumerator HoldRoutine()
    {
        // A release before holdDelay stops this routine before the flag is set, so the ordinary
        // click still fires.
        yield return new WaitForSeconds(holdDelay);

        longPressStarted = true;
        Button btn = GetComponent<Button>();

        // The first repeat fires right after the delay. The loop never ends by itself and relies
        // on the pointer handlers, OnDisable or OnDestroy to stop it.
        while (true)
        {
            if (currentButton == PointerEventData.InputButton.Left)
            {
                manager.PlaceBet(betIndex, btn);
            }
            else if (currentButton == PointerEventData.InputButton.Right)
            {
                manager.RemoveBet(betIndex, btn);
            }

            yield return new WaitForSeconds(repeatRate);
        }
    }

   // ---------------- Pointer Exit ----------------
    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");
        // Moving off the position stops the repeat even while the button is still held.
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }


    void OnDisable()
    {
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    void OnDestroy()
    {
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    public void Highlight(bool value)
    {
        glow.enabled = value;

        // Scales the position up by 8% while highlighted and restores it otherwise.
        if (value)
            target.localScale = Vector3.one * 1.08f;
        else
            target.localScale = Vector3.one;
    }
}
