/*
 * A bet spot on the roulette table that forwards input to funrouletteEu: the left button calls
 * PlaceBet and the right calls RemoveBet, both with this spot's betIndex. When
 * gameData.longPressBet is 1, holding a button for holdDelay repeats the action every repeatRate,
 * and the click that follows is ignored. The repeat stops on release, pointer exit, disable or
 * destroy. setValuesTo, addValue and reduceValue update the stored amount and show the coin and
 * label only while it is positive.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class funrouletteEuBetPos : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler ,IPointerEnterHandler, IPointerExitHandler
{
    public int BetVal;
    public string betposName;
    public string Type;
    public Image[] glow;
    public funrouletteEuBetPos[] relatives;
    public RectTransform target;
    public GameObject winMarker;
    public GameObject coin;
    public TMP_Text valTxt , posTxt;

    int betIndex;
    public funrouletteEu manager;

    /// <summary>
    /// These are per-spot limits. AssignPayout raises the maximum to 50000 for Columns, Twelves and
    /// Groups.
    /// </summary>
    public int MinBetVal = 2;
    public int MaxBetVal = 5000;

    private Coroutine holdRoutine;
    private bool longPressStarted;
    private PointerEventData.InputButton currentButton;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    public int payout;

    private void Awake()
    {
        foreach (var c in glow)
        {
            c.enabled = false;
        }

        coin.SetActive(false);
        valTxt.text = "";

        AssignPayout();
    }

    private void AssignPayout()
    {
        // A Type matching no case leaves payout at 0 and the limits unchanged. Trios and Streets
        // share 12, and Columns and Twelves share 3.
        switch (Type)
        {
            case "Trios":
                payout = 12; // = every bet gets 0 loss + payout : 12
                return;
            case "Straight":
                payout = 36; // = every bet gets 0 loss + payout : 36
                return;
            case "Splits":
                payout = 18; // = every bet gets 0 loss + payout : 18
                return;
            case "Corner":
                payout = 9; // = every bet gets 0 loss + payout : 9
                return;
            case "Streets":
                payout = 12; // = every bet gets 0 loss + payout : 12
                return;
            case "Lines":
                payout = 6; // = every bet gets 0 loss + payout : 6
                return;
            case "Columns":
                payout = 3; // = every bet gets 0 loss + payout : 3
                MaxBetVal = 50000;
                return;
            case "Twelves":
                payout = 3; // = every bet gets 0 loss + payout : 3
                MaxBetVal = 50000;
                return;
            case "Groups":
                payout = 2; // = every bet gets 0 loss + payout :2
                MaxBetVal = 50000;
                return;
        }
    }

    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
        coin.SetActive(false);
        Highlight(false);
    }
    public void setValuesTo(int val)
    {
        this.BetVal = val;
        valTxt.text = this.BetVal.ToString();
        // A zero or negative amount blanks the label and hides the coin; setValuesTo and addValue
        // apply the same rule.
        if (this.BetVal <= 0)
        {
            valTxt.text = "";
        }
        if (this.BetVal > 0)
        {
            coin.SetActive(true);
        }
        else
        {
            coin.SetActive(false);
        }
    }
    public void addValue(int val)
    {
        this.BetVal = this.BetVal + val;
        valTxt.text = this.BetVal.ToString();
        if (this.BetVal <= 0)
        {
            valTxt.text = "";
        }
        if (this.BetVal > 0)
        {
            coin.SetActive(true);
        }
        else
        {
            coin.SetActive(false);
        }
    }

    public void reduceValue(int val)
    {
        // No lower bound is applied here. Any amount at or below zero hides the coin and blanks
        // the label.
        BetVal = BetVal - val;
        if (BetVal > 0)
        {
            valTxt.text = BetVal.ToString();
        }
        else
        {
            valTxt.text = "";
        }
        
        if (BetVal > 0)
        {
            coin.SetActive(true);
        }
        else
        {
            coin.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The flag is reset on every press, so a plain click after an earlier long press is not
        // swallowed.
        longPressStarted = false;
        // Long-press repeat is enabled only when gameData.longPressBet is exactly 1. Otherwise
        // only the click handler acts.
        if(gameData.longPressBet != 1)
        {
            return;
        }

        currentButton = eventData.button;

        // Any earlier hold routine is stopped, so only one repeats at a time.
        if (holdRoutine != null) StopCoroutine(holdRoutine);
        holdRoutine = StartCoroutine(HoldRoutine());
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
        // agar long press start ho gaya tha, click ignore karo
        if (longPressStarted) return;

        Button btn = GetComponent<Button>();

        // Middle and other buttons do nothing.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            manager.PlaceBet(betIndex, btn);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            manager.RemoveBet(betIndex, btn);
        }
    }

    IEnumerator HoldRoutine()
    {
        yield return new WaitForSeconds(holdDelay);
        // This is set only after holdDelay, so a release before then still counts as a normal
        // click. With holdDelay 0.5 and repeatRate 0.12, a one-second hold acts at 0.5, 0.62,
        // 0.74, 0.86 and 0.98, which is five bets.
        longPressStarted = true;

        Button btn = GetComponent<Button>();

        // This loop never ends by itself. Only the StopCoroutine calls in the pointer-up, exit,
        // disable and destroy handlers end it.
        while (true)
        {
            if (currentButton == PointerEventData.InputButton.Left)
                manager.PlaceBet(betIndex, btn);
            else if (currentButton == PointerEventData.InputButton.Right)
                manager.RemoveBet(betIndex, btn);

            yield return new WaitForSeconds(repeatRate);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover glow appears only while the Button is interactable, but exit always clears it.
        if (GetComponent<Button>().interactable == true)
        {
            Highlight(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");
        // stop long press
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }

        Highlight(false);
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
        foreach (var c in glow)
        {
            c.enabled = value;
        }
    }

    public void showWinmarker()
    {
        winMarker.SetActive(true);
    }
}
