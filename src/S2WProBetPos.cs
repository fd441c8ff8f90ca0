/*
 * Represents one bet position: it holds the amount and its label and turns pointer input into
 * calls on the S2WPro manager. A left click places one coin and a right click removes one. When
 * gameData.longPressBet is 1, holding a button repeats the same action after holdDelay, then every
 * repeatRate seconds, and the click that ends a long press is ignored. The manager decides whether
 * a change is allowed and calls back addValue, reduceValue, setValuesTo or resetValues.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class S2WProBetPos : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    
    public TMP_Text valTxt;
    public int BetVal;
    private int betIndex;

    public S2WPro manager;
    
    public int MinBetVal = 1;
    /// <summary>
    /// Upper bound that S2WPro checks before each addition.
    /// </summary>
    public int MaxBetVal = 5000;
    
    public GameObject Highlight;
    
    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;
    
    private Coroutine holdRoutine;
    private bool longPressStarted;

    private PointerEventData.InputButton currentButton;
    
    private void Awake()
    {
        Highlight.SetActive(false);
        valTxt.text = "";
    }
    
    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
        showHighLight(false);
    }
    /// <summary>
    /// Zero or negative amounts show an empty label instead of a number.
    /// </summary>
    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal.ToString();
        if (BetVal <= 0)
            valTxt.text = "";
    }
    
    public void addValue(int val)
    {
        BetVal = BetVal + val;
        valTxt.text = BetVal.ToString();
        if (BetVal <= 0)
            valTxt.text = "";
    }
    public void reduceValue(int val)
    {
        BetVal = BetVal - val;
        if (BetVal > 0)
            valTxt.text = BetVal.ToString();
        else
            valTxt.text = "";
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (gameData.longPressBet == 1)
        {
            currentButton = eventData.button;
            longPressStarted = false;
            // Any earlier hold routine is stopped first, so only one repeat loop runs per
            // position.
            if (holdRoutine != null)
                StopCoroutine(holdRoutine);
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
        // longPressStarted stays true until the next press, so the click that ends a hold adds no
        // extra coin.
        if (longPressStarted) return;

        Button btn = GetComponent<Button>();

        if (eventData.button == PointerEventData.InputButton.Left)
            manager.PlaceBet(betIndex, btn);
        else if (eventData.button == PointerEventData.InputButton.Right)
            manager.RemoveBet(betIndex, btn);
    }
    
    private System.Collections.IEnumerator HoldRoutine()
    {
        // With the defaults, holding for one second acts at 0.5, 0.62, 0.74, 0.86 and 0.98
        // seconds, five actions in all.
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

    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");
        // Leaving the button ends the hold, so repeats stop even if the pointer is never released
        // over it.
        if (holdRoutine != null)
        {
            StopCoroutine(holdRoutine);
            holdRoutine = null;
        }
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
    public void showHighLight(bool val)
    {
        Highlight.SetActive(val);
    }
}
