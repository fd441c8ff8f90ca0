/*
 * Tracks one bet spot's amount and label, and turns pointer input into bet requests on the
 * manager. A left click calls manager.PlaceBet and a right click calls manager.RemoveBet. When
 * gameData.longPressBet is 1, holding a button repeats the same request through a coroutine
 * instead, and the click that follows the release is ignored. The value methods only update BetVal
 * and its text, and the text is blanked whenever the amount is zero or below.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class S2WTimerBetPos : MonoBehaviour ,IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,IPointerExitHandler
{
    public TMP_Text valTxt;
    public int BetVal;
    private int betIndex;
    public S2WTimer manager;
    public int MinBetVal = 1;
    public int MaxBetVal = 5000;
    public GameObject Highlight;


    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private Coroutine holdRoutine;
    /// <summary>
    /// Set once the hold delay elapses. OnPointerClick checks it so that the release after a long
    /// press does not add one more bet. It is cleared only on the next pointer down.
    /// </summary>
    private bool longPressStarted = false;
    /// <summary>
    /// Remembers which button began the hold, because the coroutine has no event data of its own.
    /// </summary>
    private PointerEventData.InputButton currentButton;

    void Awake()
    {
        Highlight.SetActive(false);
        valTxt.text = "";
    }

    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
        showHighLight(false);
    }

    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal.ToString();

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

    /// <summary>
    /// The value is not clamped: with BetVal 3, reduceValue(5) leaves -2 and an empty label.
    /// </summary>
    public void reduceValue(int val)
    {
        BetVal -= val;

        if (BetVal > 0)
        {
            valTxt.text = BetVal.ToString();
        }
        else
            valTxt.text = "";
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (gameData.longPressBet == 1)
        {
            currentButton = eventData.button;
            longPressStarted = false;
            // Stops any earlier hold coroutine, so two repeaters never run for the same spot.
            if (holdRoutine != null)
                StopCoroutine(holdRoutine);
            holdRoutine = StartCoroutine(HoldRoutine());
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    /// <summary>
    /// The click arrives after pointer up, so longPressStarted is still true from a hold and the
    /// click is ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (longPressStarted)
            return;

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

    /// <summary>
    /// Waits holdDelay seconds, then repeats the request every repeatRate seconds. With the
    /// defaults, a 1.5 s hold sends about 9 requests (at 0.5, 0.62, … 1.46 s), depending on frame
    /// timing.
    /// </summary>
    IEnumerator HoldRoutine()
    {
       
        yield return new WaitForSeconds(holdDelay);

        longPressStarted = true;
        Button btn = GetComponent<Button>();

        // Never ends on its own; pointer up, pointer exit, OnDisable and OnDestroy are what stop
        // it.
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

    /// <summary>
    /// Dragging off the spot ends a long press the same way releasing does.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");

        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    /// <summary>
    /// Clearing the handle keeps the null checks in OnPointerDown and OnPointerUp accurate once the
    /// routine is no longer running.
    /// </summary>
    private void OnDisable()
    {
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    private void OnDestroy()
    {
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    public void showHighLight(bool val)
    {
        Highlight.SetActive(val);
    }
}
