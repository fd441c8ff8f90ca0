/*
 * Drives one bet cell: it shows the cell's number and the amount staked, and turns pointer input
 * into calls to the TplFun manager with the cell's betIndex. A left click places a bet and a right
 * click removes one. When gameData.longPressBet is 1, a press starts HoldRoutine, which after
 * holdDelay repeats the same call every repeatRate until the pointer is released, leaves the cell,
 * or the object is disabled or destroyed. setValuesTo, addValue and reduceValue share one display
 * rule: a positive BetVal shows the amount with the inner label and base image, and anything else
 * shows only the outer label.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TplFunBetPos : MonoBehaviour , IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{    
    public TMP_Text posTxtOut;
    public TMP_Text posTxtIn;
    public TMP_Text valTxt;
    public int BetVal = 0;
    public string betposName;
    public string betPosType;
    public Image baseImage;
    public GameObject highLight;
    /// <summary>
    /// Index passed to manager.PlaceBet and RemoveBet; only setPosName sets it.
    /// </summary>
    int betIndex = 0;
    public TplFun manager;
    public int MinBetVal = 1;
    public int MaxBetVal = 5000;
    /// <summary>
    /// Seconds a press must last before repeating starts. With 0.5 and a repeatRate of 0.12, a
    /// one-second hold fires at about 0.5, 0.62, 0.74, 0.86 and 0.98 s, which is five bets.
    /// </summary>
    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;
    private Coroutine holdRoutine;
    /// <summary>
    /// Set once repeating starts, so the click that ends a long press does not add one more bet.
    /// </summary>
    private bool longPressStarted;
    /// <summary>
    /// Button captured on press, because HoldRoutine runs later and must know whether to place or
    /// remove.
    /// </summary>
    private PointerEventData.InputButton currentButton;
    void Awake()
    {
        
    }
    //posName()...
    public void setPosName(int posId)
    {
        valTxt.text = "";
        // The type string chooses the zero-padded width: posId 7 shows as "07" for Double, "007"
        // for Triple and "7" otherwise.
        if(betPosType=="Double")
        {
        betIndex = posId;
        betposName = "Bet"+posId;
        posTxtOut.text = betIndex.ToString("D2");
        posTxtIn.text = betIndex.ToString("D2");
        }
        else if(betPosType=="Triple")
        {
        betIndex = posId;
        betposName = "Bet"+posId;
        posTxtOut.text = betIndex.ToString("D3");
        posTxtIn.text = betIndex.ToString("D3");
        }
        else
        {
        betIndex = posId;
        betposName = "Bet"+posId;
        posTxtOut.text = betIndex.ToString("D1");
        posTxtIn.text = betIndex.ToString("D1");
        }
        // Starts the cell in its empty look, which is the same look resetValues and a zero BetVal
        // give.
        posTxtIn.enabled = false;
        baseImage.enabled = false;
        highLight.SetActive(false);
    }
    //reset Position value ...
    public void resetValues()
    {
        // Clears the stake without touching betIndex or the highlight.
        BetVal = 0;
        valTxt.text = "";
        posTxtOut.enabled = true;
        posTxtIn.enabled = false;
        baseImage.enabled = false;
    }
    //set Position value .....
    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = ""+BetVal;
        
        // Zero or negative hides the amount and shows only the outer number, so setValuesTo(0)
        // looks the same as resetValues.
        if(BetVal<= 0)
        {
            valTxt.text = "";
            posTxtOut.enabled = true;
            posTxtIn.enabled = false;
            baseImage.enabled = false;
        }
        else
        {
            posTxtOut.enabled = false;
            posTxtIn.enabled = true;
            baseImage.enabled = true;
        }
    }
    //add Position value ....
    public void addValue(int val)
    {
        // A negative val lowers the stake, and the same display rule then applies.
        BetVal += val;
        valTxt.text = ""+BetVal;
        if(BetVal<= 0)
        {
            valTxt.text = "";
            posTxtOut.enabled = true;
            posTxtIn.enabled = false;
            baseImage.enabled = false;
        }
        else
        {
            posTxtOut.enabled = false;
            posTxtIn.enabled = true;
            baseImage.enabled = true;
        }
    }
    //minus Position value ...
    public void reduceValue(int val)
    {
        
        // BetVal is not clamped here, so removing more than is staked leaves it below zero while
        // the cell shows as empty.
        BetVal -= val;
        if(BetVal>0)
        { 
            valTxt.text = ""+BetVal;
            posTxtOut.enabled = false;
            posTxtIn.enabled = true;
            baseImage.enabled = true;
        }
        else
        {
            valTxt.text = "";
            posTxtOut.enabled = true;
            posTxtIn.enabled = false;
            baseImage.enabled = false;
        }
        
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        // Long press works only when this shared setting is 1; otherwise the press does nothing
        // and only the click bets.
        if(gameData.longPressBet==1)
        {
            currentButton = eventData.button;
            longPressStarted = false;
            // Stops any earlier hold so that two routines never repeat bets at once.
            if(holdRoutine!=null)
                StopCoroutine(holdRoutine);
            holdRoutine = StartCoroutine(HoldRoutine());
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if(holdRoutine!=null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        // After a long press, HoldRoutine has already made the bets, so the closing click is
        // dropped. The next press clears the flag.
        if(longPressStarted)
        {
            return;
        }
        Button button = GetComponent<Button>();
        if(eventData.button==PointerEventData.InputButton.Left)
        {
            manager.PlaceBet(betIndex,button);            
        }
        else if(eventData.button==PointerEventData.InputButton.Right)
        {
            manager.RemoveBet(betIndex,button);
        }
    }
    IEnumerator HoldRoutine()
    {
        // The routine is stopped if the pointer is released or leaves before holdDelay, so a short
        // press makes only the click's bet.
        yield return new WaitForSeconds(holdDelay);
        longPressStarted = true;
        Button button = GetComponent<Button>();
        // Runs until it is stopped from outside; nothing inside the loop ends it.
        while(true)
        {
            if(currentButton==PointerEventData.InputButton.Left)
            {
                manager.PlaceBet(betIndex,button);
            }
            else if(currentButton==PointerEventData.InputButton.Right)
            {
                manager.RemoveBet(betIndex,button);
            }
            yield return new WaitForSeconds(repeatRate);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");
        // Leaving the cell while it is held stops repeating, so dragging off a cell ends its bets.
        if(holdRoutine!=null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }
    void OnDisable()
    {
        // Clears the handle so a disabled or destroyed cell keeps no hold running.
        if(holdRoutine!=null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }
    void OnDestroy()
    {
        if(holdRoutine!=null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }
    public void showHighLight()
    {
        highLight.SetActive(true);
    }
    public void hideHighLight()
    {
        highLight.SetActive(false);
    }
}
