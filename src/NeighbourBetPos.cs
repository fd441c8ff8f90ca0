/*
 * Lets one UI element place or remove a bet on several board buttons at once: a left click calls
 * manager.PlaceBet for each entry in members, and a right click calls RemoveBet. When
 * gameData.longPressBet is 1, holding longer than holdDelay repeats that action every repeatRate
 * seconds until the pointer goes up or leaves. The click that follows such a hold is then ignored.
 * Hovering lights the glow images if the object's Button is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System;

public class NeighbourBetPos : MonoBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IPointerEnterHandler,
    IPointerExitHandler
{
    public string betposName;
    public string Type;

    public Image[] glow;
    /// <summary>
    /// Board buttons that each receive the same bet; their order is the order in which PlaceBet or
    /// RemoveBet is called.
    /// </summary>
    public Button[] members;

    [Header("SETTINGS")]
    public int MinBetVal = 2;
    public int MaxBetVal = 5000;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    int betIndex;

    public BrownRoulette manager;

    private Coroutine holdRoutine;
    /// <summary>
    /// Set once the hold starts repeating, so the click fired on release adds no extra bet.
    /// </summary>
    private bool longPressStarted = false;
    private PointerEventData.InputButton currentButton;

    public int payout;

    void Awake()
    {
        foreach (Image img in glow)
        {
            img.enabled = false;
        }
    }

    // ---------------------------
    // POINTER DOWN / HOLD
    // ---------------------------
    public void OnPointerDown(PointerEventData eventData)
    {
        // Reset on every press, even when long-press is off, so a normal click after an earlier
        // hold is not swallowed.
        longPressStarted = false;
        if (gameData.longPressBet != 1)
            return;

        currentButton = eventData.button;

        // Only one hold loop per object; a new press restarts the delay.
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
        if (longPressStarted)
            return;

        Button btn = GetComponent<Button>();

        // Left places on every member and right removes; other buttons do nothing.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            for(int i=0;i<members.Length;i++){

                manager.PlaceBet(betIndex,members[i]);

            }


        }

        if (eventData.button == PointerEventData.InputButton.Right)
        {  

            for(int i =0;i<members.Length;i++){

                manager.RemoveBet(betIndex,members[i]);

            }



        }
    }

    IEnumerator HoldRoutine()
{
    // Releasing before holdDelay leaves longPressStarted false, so the normal click handles that
    // press.
    yield return new WaitForSeconds(holdDelay);

    longPressStarted = true;

    Button btn = GetComponent<Button>();

    // Runs until a pointer-up, pointer-exit, OnDisable or OnDestroy stops it; e.g. a 1.5 s hold
    // with the defaults fires at 0.5, 0.62 and so on, nine times in all.
    while (true)
    {
        if (currentButton == PointerEventData.InputButton.Left)
        {
            for(int i = 0;i<members.Length;i++)
            {
                manager.PlaceBet(betIndex,members[i]);

            }


        }
        else if (currentButton == PointerEventData.InputButton.Right)
        {

            for(int i=0;i<members.Length;i++){
                
                manager.RemoveBet(betIndex,members[i]);
                

            }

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
        // Leaving the element ends a hold, so bets stop stacking while the pointer is elsewhere.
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
}
