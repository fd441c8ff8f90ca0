/*
 * A clickable bet cell that shows its position number and current stake, and passes each left
 * click to the manager as PlaceBet and each right click as RemoveBet. When gameData.longPressBet
 * is 1, pressing starts a coroutine that, after holdDelay seconds, repeats the pressed button's
 * action every repeatRate seconds until pointer up, pointer exit, disable or destroy stops it. The
 * coroutine and the click handler share longPressStarted. This stops the click that ends a long
 * press from adding one more action. The value methods keep BetVal and valTxt in step and show
 * blank text for a stake of zero or less.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class funGreenBetPosNo : MonoBehaviour , IPointerClickHandler, IPointerDownHandler, IPointerUpHandler , IPointerExitHandler
{
    public TMP_Text posTxt;
    public TMP_Text valTxt;

    public int BetVal;
    public string betposName;

    public int MinBetVal = 2;
    public int MaxBetVal = 5000;
    
    public GameObject highlight;
    /// <summary>
    /// Parsed from the object name and sent with every PlaceBet and RemoveBet call.
    /// </summary>
    int betIndex;

    public funtargetGreen manager;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private Coroutine holdRoutine;
    private bool longPressStarted;

    private PointerEventData.InputButton currentButton;

    void Awake()
    {
        // The name must be "Bet" plus an integer, so "Bet7" gives 7. Any other text left after
        // removing "Bet" makes int.Parse throw.
        betIndex = int.Parse(gameObject.name.Replace("Bet", ""));
        betposName = gameObject.name;

        posTxt.text = betIndex.ToString();
        valTxt.text = "";
    }

    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
    }

    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal.ToString();

        // A zero or negative stake shows as empty text rather than "0".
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
        // No lower bound is applied, so 3 - 5 leaves BetVal at -2, which shows as blank.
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
        // Cleared on every press so a previous long press cannot suppress this click.
        longPressStarted = false;
        if (gameData.longPressBet == 1)
        {
            currentButton = eventData.button;
            // Stops any running loop first, so only one repeat loop exists at a time.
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
        
        // Once the hold loop has fired, the release click is ignored.
        if (longPressStarted) return; 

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

    IEnumerator HoldRoutine()
    {
        
        // If the pointer is released before holdDelay, the routine is stopped here and only the
        // normal click acts.
        yield return new WaitForSeconds(holdDelay);

        longPressStarted = true;

        Button btn = GetComponent<Button>();

        // With the defaults, actions fire at 0.5 s, 0.62 s, 0.74 s and so on, until StopCoroutine
        // ends the loop.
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

    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
    }

    void OnDisable()
    {
        // Clears the handle so a later press starts a fresh routine.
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


    public void showHighLight()
    {
        highlight.SetActive(true);
    }
}
