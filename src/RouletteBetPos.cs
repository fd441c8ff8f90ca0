/*
 * Represents one betting spot on the roulette board. BetVal holds the amount staked there, shown
 * as text and as a coin sprite chosen by amount, and Awake derives the payout multiplier and table
 * limit from Type. Pointer input goes to manager: left click places and right click removes a bet
 * on this spot's own Button. With gameData.longPressBet at 1, a held button repeats that after
 * holdDelay, then every repeatRate seconds. setValuesTo, addValue, reduceValue and resetValues
 * update the display, and each hides the coin and text when the amount is zero or less.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;

public class RouletteBetPos : MonoBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IPointerEnterHandler,
    IPointerExitHandler
{
    public int BetVal;

    public string betposName;
    public string Type;

    public Image[] glow;
    public RouletteBetPos[] relatives;
    public RectTransform target;

    public GameObject winMarker;
    public GameObject coin;
    public Sprite[] dispCoin;
    public TMP_Text valTxt;

    [Header("SETTINGS")]
    public int MinBetVal = 2;
    public int MaxBetVal = 5000;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    int betIndex;

    public BrownRoulette manager;

    private Coroutine holdRoutine;
    private bool longPressStarted = false;
    private PointerEventData.InputButton currentButton;

    /// <summary>
    /// Multiplier set from Type; stays 0 when Type matches none of the cases.
    /// </summary>
    public int payout;

    void Awake()
    {
        foreach (Image img in glow)
        {
            img.enabled = false;
        }

        coin.SetActive(false);
        valTxt.text = "";
        // Runs after the display is cleared and needs Type to be set before Awake.
        AssignPayout();
    }
    /// <summary>
    /// Type must match a case exactly, including letter case; Columns, Twelves and Groups also
    /// raise MaxBetVal to 50000, replacing the Inspector value.
    /// </summary>
    void AssignPayout()
    {
        switch (Type)
        {
            case "Straight": 
                payout = 36;
                break;

            case "Splits": 
                payout = 18;
                break;

            case "Trios":
                payout = 12;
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

    /// <summary>
    /// Clears the amount and the highlight but leaves winMarker as it is.
    /// </summary>
    public void resetValues(){

        BetVal =0;
        valTxt.text = "";
        coin.SetActive(false);
        Highlight(false);

    }

    /// <summary>
    /// Overwrites the amount; zero or less shows no text and no coin.
    /// </summary>
    public void setValuesTo(int val){

        BetVal = val;
        valTxt.text= BetVal.ToString();

        if(BetVal <= 0){

            valTxt.text = "";
        }

        if(BetVal > 0){

            coin.SetActive(true);

        }else{
            
            coin.SetActive(false);
        }

        displayCoin();

    }

    /// <summary>
    /// Adds to the amount, e.g. 8 + 5 = 13 shows "13" with dispCoin[2]; a negative val can bring it
    /// to zero or below and hide the coin.
    /// </summary>
    public void addValue(int val){

        BetVal+= val;
        valTxt.text= BetVal.ToString();

        if(BetVal <= 0){

            valTxt.text = "";
        }

        if(BetVal > 0){

            coin.SetActive(true);

        }else{
            
            coin.SetActive(false);
        }

        displayCoin();

    }

    /// <summary>
    /// May go below zero; the text and coin then hide, but BetVal keeps the negative value.
    /// </summary>
    public void reduceValue(int val){

        BetVal-= val;
        
        if(BetVal > 0){

            valTxt.text= BetVal.ToString();

        }else{

           valTxt.text = "";

        }

        if(BetVal > 0){

            coin.SetActive(true);

        }else{
            
            coin.SetActive(false);
        }

    

        displayCoin();
    }
    // ---------------------------
    // POINTER DOWN / HOLD
    // ---------------------------
    public void OnPointerDown(PointerEventData eventData)
    {
        // Reset on every press so a plain click after an earlier hold still counts.
        longPressStarted = false;
        if (gameData.longPressBet != 1)
            return;

        currentButton = eventData.button;

        if (holdRoutine != null) StopCoroutine(holdRoutine);
        holdRoutine = StartCoroutine(HoldRoutine());
    }

    // ---------------------------
    // POINTER UP
    // ---------------------------
    public void OnPointerUp(PointerEventData eventData)
    {
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }


    // ---------------------------
    // CLICK
    // ---------------------------
    public void OnPointerClick(PointerEventData eventData)
    {
        // The hold loop already placed or removed bets, so the release click is dropped.
        if (longPressStarted)
            return;

        Button btn = GetComponent<Button>();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Passes this spot's own Button, so the manager works on exactly this spot.
            manager.PlaceBet(betIndex, btn);

        }

        if (eventData.button == PointerEventData.InputButton.Right)
        {

           manager.RemoveBet(betIndex,btn);

        }
    }

    IEnumerator HoldRoutine()
{
    yield return new WaitForSeconds(holdDelay);

    longPressStarted = true;

    Button btn = GetComponent<Button>();

    // Repeats until a pointer handler, OnDisable or OnDestroy stops the coroutine.
    while (true)
    {
        if (currentButton == PointerEventData.InputButton.Left)
        {
            manager.PlaceBet(betIndex, btn);

        }
        else if (currentButton == PointerEventData.InputButton.Right)
        {
            manager.RemoveBet(betIndex,btn);

        }

        yield return new WaitForSeconds(repeatRate);
    }
}


    // ---------------------------
    // HOVER
    // ---------------------------
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GetComponent<Button>().interactable)
        {
            Highlight(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {

        Debug.Log("Mouse Exit");
        // Leaving the spot ends a hold so repeats stop when the pointer moves away.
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
        foreach (Image img in glow)
        {
            img.enabled = value;
        }
    }

    /// <summary>
    /// Only shows the marker; nothing in this class hides it again.
    /// </summary>
    public void showWinmarker(){

        winMarker.SetActive(true);

    }
    /// <summary>
    /// Picks the sprite by amount bands 1–4, 5–9, 10–49, 50–99, 100–499, 500–999 and 1000 upward,
    /// so dispCoin needs at least seven entries; at zero or below, the sprite is left unchanged.
    /// </summary>
    void displayCoin()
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

        // Scale is set on every call, whichever band applies.
        coin.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
    }
}
