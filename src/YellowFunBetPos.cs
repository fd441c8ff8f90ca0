/*
 * Models one numbered betting spot that shows its number and current stake, swaps its sprite
 * between empty and betted, and turns pointer input into bet requests. A left click asks the
 * manager to place a bet on this spot's index, and a right click asks it to remove one. When
 * gameData.longPressBet is 1, holding a button repeats that request on a timer. setValuesTo,
 * addValue, reduceValue and resetValues change the stored stake and its display from outside. The
 * hold coroutine is stopped on pointer up, pointer exit, disable or destroy.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class YellowFunBetPos : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public TMP_Text posTxt;
    public TMP_Text valTxt;
    public int      BetVal;
    public string   betposName;
    public GameObject highlight;

    private int betIndex;

    public YellowFuntarget manager;
    public int     MinBetVal = 2;
    public int     MaxBetVal = 5000;
    public float   holdDelay = 0.5f;
    public float   repeatRate = 0.12f;
    private Coroutine holdRoutine;
    private bool     longPressStarted = false;
    private PointerEventData.InputButton currentButton;

    public Image ButtonImage;
    public Sprite normalSprite;
    public Sprite bettedSprite;

    void Awake()
    {
        // The object's name must be "Bet" followed by an integer, or int.Parse throws; for
        // example, "Bet7" gives betIndex 7 and the label "7".
        betIndex    = int.Parse(gameObject.name.Replace("Bet", ""));
        betposName  = gameObject.name;
        posTxt.text = $"{betIndex}";
        valTxt.text = "";
        highlight.SetActive(false);
        ButtonImage.sprite = normalSprite;
    }

    public void resetValues()
    {
        BetVal      = 0;
        valTxt.text = "";
        highlight.SetActive(false);
        ButtonImage.sprite = normalSprite;
    }

    public void setValuesTo(int val)
    {
        BetVal      = val;
        valTxt.text = $"{BetVal}";

        // A zero or negative total shows no number and the empty sprite, so setting 0 clears the
        // spot's display.
        if (BetVal <= 0)
        {
            valTxt.text = "";
            ButtonImage.sprite = normalSprite;
        }
        else
        {
            ButtonImage.sprite = bettedSprite;
        }
    }

    public void addValue(int val)
    {
        BetVal      = BetVal + val;
        valTxt.text = $"{BetVal}";

        if (BetVal <= 0)
        {
            valTxt.text = "";
            ButtonImage.sprite = normalSprite;
        }
        else
        {
            ButtonImage.sprite = bettedSprite;
        }
    }

    public void reduceValue(int val)
    {
        // The total is not clamped here: 3 reduced by 5 leaves BetVal at -2, which shows blank
        // with the normal sprite.
        BetVal -= val;

        if (BetVal > 0)
        {
            valTxt.text = $"{BetVal}";
            ButtonImage.sprite = bettedSprite;
        }
        else
        {
            valTxt.text = "";
            ButtonImage.sprite = normalSprite;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Cleared on every press so that an earlier long press does not swallow this press's
        // click.
        longPressStarted = false;
        if (gameData.longPressBet == 1)
        {
            currentButton    = eventData.button;
            // Stopping any earlier routine keeps at most one repeat loop running for this spot.
            if (holdRoutine != null) StopCoroutine(holdRoutine);
            holdRoutine      = StartCoroutine(HoldRoutine());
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
    /// longPressStarted stays true after a hold ends until the next pointer down, so the click that
    /// follows a long press is ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (longPressStarted) return; // Don't fire click immediately after long press

        var btn = GetComponent<Button>();

        if (eventData.button == PointerEventData.InputButton.Left)
            manager.PlaceBet(betIndex, btn);
        else if (eventData.button == PointerEventData.InputButton.Right)
            manager.RemoveBet(betIndex, btn);
    }

    /// <summary>
    /// Waits holdDelay, marks the press as long, then repeats the last pressed button's action
    /// every repeatRate until stopped. With the defaults, a one-second hold fires at about 0.5,
    /// 0.62, 0.74, 0.86 and 0.98 s, which is five requests.
    /// </summary>
    private IEnumerator HoldRoutine()
    {
        yield return new WaitForSeconds(holdDelay);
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
        // Leaving the spot ends a hold even while the button is still down.
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    private void OnDisable()
    {
        // Clearing the handle stops the next OnPointerDown from trying to stop a routine that no
        // longer runs.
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

    public void showHighLight()
    {
        highlight.SetActive(true);
    }
}
