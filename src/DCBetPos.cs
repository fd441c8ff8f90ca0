/*
 * Drives one betting spot: it labels the spot, shows the amount staked on it and turns pointer
 * input into PlaceBet or RemoveBet calls on the DoubleChance manager, passing this spot's index
 * and its Button. A left button places and a right button removes. When gameData.longPressBet is
 * 1, holding the pointer repeats the action on a timer until release, exit, disable or destroy.
 * The value methods tie the display to BetVal: above zero shows the inner label, base image and
 * amount, otherwise only the outer label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class DCBetPos : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public	TMP_Text posTxtOut;	
	public	TMP_Text posTxtIn;
	public  TMP_Text valTxt;
	public  int BetVal;   	
	public  int MinBetVal = 1;
	public  int MaxBetVal = 5000;	
	public  string betposName;
	public  string betPosType;
	public	Image baseImage;
	public  GameObject highLight;
	private int betIndex = 0;
	public DoubleChance manager;

	 

	
    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private Coroutine holdRoutine;
    private bool longPressStarted = false;
    private PointerEventData.InputButton currentButton;

	void Awake()
	{
	}

	// Call this when you set the position of the button
	public void setPosName(int posId)
	{
		// Both branches store the index and name the same way and differ only in padding, so posId
		// 7 reads 07 on a Double spot and 7 on any other type.
		valTxt.text = "";
		if (betPosType == "Double"){
			betIndex = posId;
			betposName = "Bet" + posId.ToString();
			posTxtOut.text = betIndex.ToString("D2");	
			posTxtIn.text = betIndex.ToString("D2");	
		}else{
			betIndex = posId;
			betposName = "Bet" + posId.ToString();
			posTxtOut.text = betIndex.ToString("D1");	
			posTxtIn.text = betIndex.ToString("D1");
		}	
		posTxtIn.enabled = false;	
		baseImage.enabled = false;
		highLight.SetActive(false);
	}

	/// <summary>
	/// Clears the stake and restores the empty look but leaves the highlight as it is.
	/// </summary>
	public void resetValues()	
	{ 			
		BetVal = 0;
		valTxt.text = "";
		posTxtOut.enabled = true;
		posTxtIn.enabled  = false;
		baseImage.enabled = false;
	}

	/// <summary>
	/// Overwrites the stake; a value of zero or below leaves the amount text blank.
	/// </summary>
	public void setValuesTo(int val)
	{ 
		BetVal = val;	
		valTxt.text = BetVal.ToString();
		if(BetVal <= 0)
		{
			valTxt.text = "";
			posTxtOut.enabled = true;
			posTxtIn.enabled  = false;	
			baseImage.enabled = false;
		}else{
			posTxtOut.enabled = false;
			posTxtIn.enabled  = true;	
			baseImage.enabled = true;
		}	
	}

	/// <summary>
	/// The delta is signed, so 3 plus -5 stores -2 in BetVal, which is then shown as empty.
	/// </summary>
	public void addValue(int val)
	{
		BetVal = BetVal + val;
		
		valTxt.text = BetVal.ToString();
		if(BetVal <= 0)
		{
			valTxt.text = "";
			posTxtOut.enabled = true;
			posTxtIn.enabled  = false;	
			baseImage.enabled = false;
		}else{
			posTxtOut.enabled = false;
			posTxtIn.enabled  = true;	
			baseImage.enabled = true;
		}	
	}

	/// <summary>
	/// BetVal is not clamped here to MinBetVal or MaxBetVal and may go below zero.
	/// </summary>
	public void reduceValue(int val)
	{
		BetVal = BetVal - val;
		if(BetVal > 0)
		{
			valTxt.text = BetVal.ToString();	
			posTxtOut.enabled = false;
			posTxtIn.enabled  = true;	
			baseImage.enabled = true;
		}	
		else
		{
			valTxt.text = "";
			posTxtOut.enabled = true;
			posTxtIn.enabled  = false;
			baseImage.enabled = false;
		}	
	}

	/// <summary>
	/// A timer that is already running is stopped first, so two holds never repeat at once. The
	/// flag is cleared so the click that follows is not skipped.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
    {
		if(gameData.longPressBet == 1){
		
			currentButton = eventData.button;
			longPressStarted = false;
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

    /// <summary>
    /// This runs after pointer up. A hold leaves longPressStarted set until the next pointer down,
    /// so the closing click is dropped.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (longPressStarted) return; // avoid double action if hold triggered

        Button button = GetComponent<Button>();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            manager.PlaceBet(betIndex, button);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {		
            manager.RemoveBet(betIndex, button);
        }
    }

 	/// <summary>
 	/// With the defaults, the first repeat comes at 0.5 s and then about eight follow each second.
 	/// The loop ends only when the coroutine is stopped.
 	/// </summary>
 	private IEnumerator HoldRoutine()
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
    
    /// <summary>
    /// Leaving the spot ends a hold, just as a release does.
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

	public void showHighLight()
	{
		highLight.SetActive(true);
		
	}

	public void hideHighLight(){
		highLight.SetActive(false);
		
	}
	

	
}
