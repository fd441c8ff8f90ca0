/*
 * Turns pointer input on one bet area into the same bet placed or removed on each of its member
 * buttons through managerBlueRoulette. A left click places and a right click removes. When
 * long-press betting is enabled, holding either button repeats that action until release, exit or
 * disable, and the click after a long press is ignored. Glow images show while the pointer hovers
 * over an interactable button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BlueNeighbourBetPos : MonoBehaviour , IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{

    public string betposName;
    public string Type; // set in the Inspector
    public Image[] glow;
    /// <summary>
    /// Every action loops over all members, so one click issues one PlaceBet or RemoveBet per
    /// member, and an empty array makes clicks do nothing.
    /// </summary>
    public Button[] members;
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
    }


    /// <summary>
    /// Clears the long-press flag on each new press. If gameData.longPressBet is anything other
    /// than 1, no repeat routine starts and only the click acts.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        longPressStarted = false;
        if (gameData.longPressBet == 1)
        {
            currentButton = eventData.button;
            // Stops any routine left from an earlier press so two never run at once.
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
        // HoldRoutine sets this once its delay has passed, so releasing after a long press does
        // not add one more bet on top of the repeated ones.
        if (longPressStarted) return; 

        Button btn = GetComponent<Button>();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            for (int i = 0; i < members.Length; i++)
            {
                manager.PlaceBet(betIndex, members[i]);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            for (int i = 0; i < members.Length; i++)
            {
                manager.RemoveBet(betIndex, members[i]);
            }
        }
    }

    private System.Collections.IEnumerator HoldRoutine()
    {
        // With the defaults, the first repeat fires 0.5 s after the press and then every 0.12 s. A
        // 1 s hold runs about five rounds; with 3 members that is 15 PlaceBet calls.
        yield return new WaitForSeconds(holdDelay);

        longPressStarted = true;
        Button btn = GetComponent<Button>();

        while (true)
        {
            if (currentButton == PointerEventData.InputButton.Left)
            {
                for (int i = 0; i < members.Length; i++)
                {
                    manager.PlaceBet(betIndex, members[i]);
                }
            }
            else if (currentButton == PointerEventData.InputButton.Right)
            {
                for (int i = 0; i < members.Length; i++)
                {
                    manager.RemoveBet(betIndex, members[i]);
                }
            }
            yield return new WaitForSeconds(repeatRate);
        } 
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
}
