/*
 * Turns a group button into a control that bets on, or removes bets from, every button in members
 * through manager. A left click places one bet on each member and a right click removes one. In
 * zoom mode, a left click first expands the layout for the members' type and only bets once it is
 * expanded. When gameData.longPressBet is 1, pressing starts HoldRoutine, which waits holdDelay
 * and then repeats the place or remove action every repeatRate. Pointer up, pointer exit, disable
 * or destroy stops it, and longPressStarted then blocks the click that follows the release.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RowColAll : MonoBehaviour, IPointerClickHandler, IPointerDownHandler,IPointerUpHandler, IPointerExitHandler
{
    public string betposName;
    public string betPosType;
    public Button[] members;
    /// <summary>
    /// Stays 0 in this class and is passed unchanged to every PlaceBet and RemoveBet call.
    /// </summary>
    int betIndex = 0;
    public TplFun manager;

    public float holdDelay = 0.5f;     // wait 0.5 sec before repeat
    public float repeatRate = 0.12f;   // repeat speed

    private Coroutine holdRoutine;
    private bool longPressStarted;

    private PointerEventData.InputButton currentButton;

    void Awake()
    {
        betIndex = 0;
        
        // The bet position name comes from the GameObject's name.
        betposName = gameObject.name;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if(gameData.longPressBet == 1)
        {
            currentButton = eventData.button;
            longPressStarted = false;
            // Stopping any earlier routine keeps a single repeat loop running per button.
            if (holdRoutine != null)
                StopCoroutine(holdRoutine);
            holdRoutine = StartCoroutine(HoldRoutine());
        }
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing before holdDelay ends the routine before longPressStarted is set, so the
        // following click still places a single bet.
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }
    /// <summary>
    /// longPressStarted stays true until the next pointer down resets it, so the click after a long
    /// hold does nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {

        // Prevent click AFTER long press
        if (longPressStarted)
            return;

        Button thisBtn = this.GetComponent<Button>();
        if (eventData.button == PointerEventData.InputButton.Left && thisBtn.interactable)
        {
            if (manager.zoomFlag)
            {
                // The type is read from the first member's TplFunBetPos, so members must be
                // non-empty; a type that is neither Double nor Triple does nothing in zoom mode.
                if (this.GetComponent<RowColAll>().members[0].GetComponent<TplFunBetPos>().betPosType == "Double")
                {
                    // The first click only expands the layout; later clicks place bets.
                    if (!manager.betLayoutChanger.DoubleExpanded)
                    {
                        manager.betLayoutChanger.ZoomDoubleLayout();
                    }
                    else
                    {
                        for (int i = 0; i < members.Length; i++)
                        {
                            manager.PlaceBet(betIndex, members[i]);
                        }
                    }
                }
                
                if (this.GetComponent<RowColAll>().members[0].GetComponent<TplFunBetPos>().betPosType == "Triple")
                {
                    if (!manager.betLayoutChanger.TripleExpanded)
                    {
                        manager.betLayoutChanger.ZoomTripleLayout();
                    }
                    else
                    {
                        for (int i = 0; i < members.Length; i++)
                        {
                            manager.PlaceBet(betIndex, members[i]);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < members.Length; i++)
                {
                    manager.PlaceBet(betIndex, members[i]);
                }
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Right && thisBtn.interactable)
        {
            // A right click removes one bet from each member whether or not zoom mode is on.
            for (int i = 0; i < members.Length; i++)
            {
                manager.RemoveBet(betIndex, members[i]);
            }
        }
    }

    private IEnumerator HoldRoutine()
    {
        // Interactability is checked only here, before the delay; a non-interactable button ends
        // the routine at once without repeating.
        if (this.GetComponent<Button>().interactable)
        {
            yield return new WaitForSeconds(holdDelay);

            longPressStarted = true;

            // The loop has no exit of its own and ends only when StopCoroutine is called.
            while (true)
            {
                // LEFT BUTTON CONTINUOUS BET
                if (currentButton == PointerEventData.InputButton.Left)
                {
                    for (int i = 0; i < members.Length; i++)
                    {
                        manager.PlaceBet(betIndex, members[i]);
                    }
                }
                // RIGHT BUTTON CONTINUOUS REMOVE
                else if (currentButton == PointerEventData.InputButton.Right)
                {
                    for (int i = 0; i < members.Length; i++)
                    {
                        manager.RemoveBet(betIndex, members[i]);
                    }
                }

                // Holding for one second with the defaults acts at 0.5, 0.62, 0.74, 0.86 and 0.98
                // seconds, which is five rounds.
                yield return new WaitForSeconds(repeatRate);
            }

        }

        
    }

    /// <summary>
    /// Moving off the button ends repeating, even while it is still held.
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
    /// A disabled object does not receive pointer up, so the routine is stopped here.
    /// </summary>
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
}
