/*
 * Handles one bet position: it stores that position's stake and label and turns pointer clicks
 * into calls on the titliSorat manager, left to add and right to remove. When
 * gameData.longPressBet is 1, holding a button repeats the action, and longPressStarted makes the
 * click on release skip the action the hold already took. Credit and totals are kept by the
 * manager; this class holds only BetVal and its display.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections;

public class titliSoratBetPos : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public TMP_Text valTxt;
    public int BetVal;
    public int MinBetVal = 2;
    public int MaxBetVal = 5000;
    public string betposName;
    public Image glow;
    public RectTransform target;
    private int betIndex;
    public titliSorat manager;
    private Coroutine holdRoutine;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private PointerEventData.InputButton currentButton;

    private bool longPressStarted = false;

    void Awake()
    {
        glow.enabled = false;
        // The index comes from the object name, so each name must be "Bet" followed by an integer,
        // for example Bet3 gives 3; int.Parse throws on anything else.
        betIndex = int.Parse(gameObject.name.Replace("Bet", ""));
        betposName = gameObject.name;
        valTxt.text = "";
    }

    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
        // Also removes any winning highlight.
        Highlight(false);
    }

    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal.ToString();
        // A value of 0 or less leaves the label blank.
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

    public void OnPointerDown(PointerEventData eventData)
    {
        // Holding repeats only when gameData.longPressBet is 1. Otherwise only single clicks act.
        // Reset on every press, so a click after an earlier hold is not ignored.
        longPressStarted = false;
        if (gameData.longPressBet == 1)
        {
            currentButton = eventData.button;
            if (holdRoutine != null) StopCoroutine(holdRoutine);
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
    public void OnPointerClick(PointerEventData eventData)
    {
        if (longPressStarted) return; // already handled by hold

        // The Button on this object is passed along so the manager can check whether it is
        // interactable.
        Button btn = GetComponent<Button>();

        if (eventData.button == PointerEventData.InputButton.Left)
            manager.PlaceBet(betIndex, btn);
        else if (eventData.button == PointerEventData.InputButton.Right)
            manager.RemoveBet(betIndex, btn);
    }

    /// <summary>
    /// After holdDelay, acts once every repeatRate until pointer up, pointer exit, disable or
    /// destroy stops it. With 0.5 and 0.12, a one-second hold acts about five times.
    /// </summary>
    private IEnumerator HoldRoutine()
    {
        // Initial wait (this is the only wait before repeat)
        yield return new WaitForSeconds(holdDelay);

        // Marks the hold as started, so the click that follows the release is skipped.
        longPressStarted = true;

        Button btn = GetComponent<Button>();

        while (true)
        {
            if (currentButton == PointerEventData.InputButton.Left)
                manager.PlaceBet(betIndex, btn);
            else if (currentButton == PointerEventData.InputButton.Right)
                manager.RemoveBet(betIndex, btn);

            yield return new WaitForSeconds(repeatRate);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");
        // If they drag the mouse away, stop repeating
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    void OnDisable()
    {
        // Safety: stop repeating if UI hides
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    void OnDestroy()
    {
        // Safety on scene change
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    public void Highlight(bool value)
    {
        // A lit position is scaled to 108 percent; an unlit one returns to normal size.
        glow.enabled = value;

        if (value)
            target.localScale = Vector3.one * 1.08f;
        else
            target.localScale = Vector3.one;
    }
}
