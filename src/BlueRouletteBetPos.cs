/*
 * Represents one roulette bet spot. It turns pointer input into PlaceBet and RemoveBet calls on
 * managerBlueRoulette for its own button, and it shows the stake on it with a coin sprite and a
 * number. The payout multiplier and, for outside bets, a higher maximum are set from the Type
 * string at wake-up. setValuesTo, addValue, reduceValue and resetValues each change BetVal and
 * refresh the label, coin visibility and sprite together. Long-press repeat, click suppression and
 * hover glow work as in BlueNeighbourBetPos.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class BlueRouletteBetPos : MonoBehaviour , IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The amount staked here; only the value methods below keep the label and coin in step with
    /// it.
    /// </summary>
    public int BetVal;

    public string betposName;
    public string Type; // set in the Inspector
    public Image[] glow;
    public BlueRouletteBetPos[] relatives;
    public RectTransform target;

    public GameObject winMarker;

    //VISUALS HANDLED
    public GameObject coin;
    public Sprite[] dispCoin;
    public TMP_Text valTxt;

    private int betIndex;

    public managerBlueRoulette manager;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;
    public int MinBetVal = 2;     
    public int MaxBetVal = 5000;  

    private Coroutine holdRoutine;
    private bool longPressStarted;
    private PointerEventData.InputButton currentButton;

    public int payout = 0;

    private void Awake()
    {
        foreach (Image g in glow)
        {
            g.enabled = false;
        }

        coin.SetActive(false);
        valTxt.text = "";

        // Runs after the visuals are cleared, so payout and MaxBetVal are set before any pointer
        // event reaches this spot.
        AssignPayout();
    }

    /// <summary>
    /// Maps Type to the payout multiplier; for example, Straight gives 36 and Corner gives 9.
    /// Columns, Twelves and Groups also raise MaxBetVal to 50000. A Type that matches no case,
    /// including a misspelt one, leaves payout at 0 and MaxBetVal at its Inspector value.
    /// </summary>
    private void AssignPayout()
    {
        switch (Type)
        {
            case "Trios":
                payout = 12;
                break;
            case "Straight":
                payout = 36;
                break;
            case "Splits":
                payout = 18;
                break;
            case "Corner":
                payout = 9;
                break;
            case "Streets":
                payout = 12;
                break;
            case "Lines":
                payout = 6;
                break;
            case "Columns":
                payout = 3; 
                MaxBetVal = 50000;
                break;
            case "Twelves":
                payout = 3; 
                MaxBetVal = 50000;
                break;
            case "Groups":
                payout = 2; 
                MaxBetVal = 50000;
                break;
        }
    }

    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
        coin.SetActive(false);
        Highlight(false);
    }

    /// <summary>
    /// Sets the stake outright. Zero or below clears the label and hides the coin; for example, val
    /// 0 gives an empty label and a hidden coin.
    /// </summary>
    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = "" + BetVal;
        if (BetVal <= 0)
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
        displayCoin();
    }

    /// <summary>
    /// Adds to the stake. For example, BetVal 8 plus 5 gives 13, shown as "13" with the third coin
    /// sprite.
    /// </summary>
    public void addValue(int val)
    {
        BetVal += val;
        valTxt.text = "" + BetVal;
        if (BetVal <= 0)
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
        displayCoin();
    }

    /// <summary>
    /// Subtracts with no lower bound, so BetVal ends below zero if val exceeds it; any result of
    /// zero or less blanks the label and hides the coin.
    /// </summary>
    public void reduceValue(int val)
    {
        BetVal -= val;
        if (BetVal > 0)
        {
            valTxt.text = "" + BetVal;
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
        displayCoin();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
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
        if (longPressStarted) return; // skip click if long press occurred

        Button btn = GetComponent<Button>();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Passes this spot's own Button, whereas the neighbour area passes each of its
            // members.
            manager.PlaceBet(betIndex, btn);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            manager.RemoveBet(betIndex, btn);
        }
    }

    private System.Collections.IEnumerator HoldRoutine()
    {
        yield return new WaitForSeconds(holdDelay);

        longPressStarted = true;
        Button btn = GetComponent<Button>();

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
        } // keep looping until PointerUp stops it
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GetComponent<Button>().interactable == true)
        {
            Highlight(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }

        Highlight(false);
    }

   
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

    public void Highlight (bool value)
    {
        foreach (Image g in glow)
            g.enabled = value;
    }

    /// <summary>
    /// Only shows the marker; nothing in this class hides it again, resetValues included.
    /// </summary>
    public void showWinmarker ()
    {
        winMarker.SetActive (true);
    }

    /// <summary>
    /// Picks a sprite by stake band: 1–4, 5–9, 10–49, 50–99, 100–499, 500–999 and 1000 or more map
    /// to dispCoin[0] through dispCoin[6], so dispCoin needs at least seven sprites. For example,
    /// 250 falls in the 100–499 band and shows dispCoin[4].
    /// </summary>
    private void displayCoin ()
    {
        if (BetVal >= 1 && BetVal < 5)
        {
            coin.GetComponent<Image>().sprite = dispCoin[0];
        }
        else if (BetVal >= 5 && BetVal < 10)
        {
            coin.GetComponent<Image>().sprite = dispCoin[1];
        }
        else if (BetVal >= 10 && BetVal < 50)
        {
            coin.GetComponent<Image>().sprite = dispCoin[2];
        }
        else if (BetVal >= 50 && BetVal < 100)
        {
            coin.GetComponent<Image>().sprite = dispCoin[3];
        }
        else if (BetVal >= 100 && BetVal < 500)
        {
            coin.GetComponent<Image>().sprite = dispCoin[4];
        }
        else if (BetVal >= 500 && BetVal < 1000)
        {
            coin.GetComponent<Image>().sprite = dispCoin[5];
        }
        else if (BetVal >= 1000 && BetVal < 5000)
        {
            coin.GetComponent<Image>().sprite = dispCoin[6];
        }
        else if (BetVal >= 5000)
        {
            coin.GetComponent<Image>().sprite = dispCoin[6];
        }

        // The scale is reset on every refresh, including when BetVal is zero or below and the
        // sprite is left unchanged.
        coin.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
    }
}
