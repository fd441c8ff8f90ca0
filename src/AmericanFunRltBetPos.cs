/*
 * Represents one betting spot on the American roulette table. It shows the stake with a coin and
 * text, glows on hover, and turns pointer input into PlaceBet and RemoveBet calls on the manager.
 * A left click places a bet and a right click removes one. When gameData.longPressBet is 1,
 * holding a button starts a coroutine that repeats the same action until release, exit or disable,
 * and a flag stops the click that follows the release from adding one more. Payout and bet limit
 * come from the Type string at Awake.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AmericanFunRltBetPos : MonoBehaviour,  IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public int BetVal;
    public string betposName;
    public string Type;
    public Image[] glow;
    public AmericanFunRltBetPos[] relatives;
    public RectTransform target;
    public GameObject winMarker;
    public GameObject coin;
    public TMP_Text valTxt;
    /// <summary>
    /// betIndex is what identifies this spot to the manager in every PlaceBet and RemoveBet call.
    /// </summary>
    private int betIndex;
    public AmericanFunRlt manager;

    private Coroutine holdRoutine;
    /// <summary>
    /// Set once a hold reaches holdDelay. It stays true after release so the click Unity raises
    /// after the up event is ignored, and it is cleared at the next pointer down.
    /// </summary>
    private bool longPressStarted;
    private PointerEventData.InputButton currentButton;

    public int MinBetVal=2;
    public int MaxBetVal= 5000;
    
    public int payout;
    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private void Awake()
    {
        foreach (Image image in glow)
        {
            image.enabled = false;
        }
        coin.SetActive(false);
        valTxt.text = "";
        AssignPayout();
    }

    /// <summary>
    /// An unknown or empty Type leaves payout and MaxBetVal as set in the inspector; only Columns,
    /// Twelves and Groups raise MaxBetVal to 50000.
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
    /// Zero or negative values clear the text and hide the coin, so setValuesTo(0) leaves the spot
    /// blank while BetVal is 0.
    /// </summary>
    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal+"";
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
    }

    /// <summary>
    /// A negative val works as a reduction and goes through the same blank-at-or-below-zero rule as
    /// setValuesTo.
    /// </summary>
    public void addValue(int val)
    {
        BetVal += val;
        valTxt.text = BetVal + "";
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
    }

    public void reduceValue(int val)
    {
        BetVal -= val;
        if (BetVal > 0)
        {
            valTxt.text = BetVal + "";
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
        longPressStarted = false;
        // Without long press enabled no routine starts, so a press leads only to the normal click.
        if (gameData.longPressBet != 1)
            return;
        
        currentButton = eventData.button;

        // Stopping the old routine first keeps a single repeater running per spot.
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
    /// With the defaults, holding for about one second places bets at roughly 0.5, 0.62, 0.74, 0.86
    /// and 0.98 seconds. The loop has no exit of its own and ends only when the routine is stopped.
    /// </summary>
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
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Spots that are not interactable get no hover glow, though OnPointerExit still clears it.
        if (GetComponent<Button>().interactable)
        {
            Highlight(true);
        }
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        // Dragging off the spot ends a hold, so the repeats stop even while the button is still
        // down.
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
        
        Highlight(false);
    }
    
    private void OnDisable()
    {
        // Stops the hold so a disabled or destroyed object cannot keep calling the manager.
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


    public void Highlight(bool value)
    {
        foreach (Image image in glow)
        {
            image.enabled = value;
        }
    }

    public void showWinmarker()
    {
        winMarker.SetActive(true);
    }

    public void hideWinmarker()
    {
        winMarker.SetActive(false);
    }
}
