/*
 * Acts as a row or column shortcut that places or removes a bet on every Button in members,
 * through the DoubleChance manager. A left button places and a right button removes, always with
 * bet index 0. It works only while this object's own Button is interactable. When
 * gameData.longPressBet is 1, a hold repeats the action across all members on a timer, as on a
 * single spot, and the click that ends a hold is skipped.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class DCRowCol : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public  string betposName;
	public  string betPosType;

	public Button[] members;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private Coroutine holdRoutine;
    private bool longPressStarted = false;
    private PointerEventData.InputButton currentButton;

	

	private int betIndex = 0;
	public DoubleChance manager;

	void Awake()
	{
		betIndex = 0;
		// The object's name is used as betposName.
		betposName = gameObject.name;
	}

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

    public void OnPointerClick(PointerEventData eventData)
    {
        if (longPressStarted) return; // avoid double action if hold triggered

        Button button = GetComponent<Button>();

       // Each member gets its own call, so one click on a five-button row places five bets.
       if(eventData.button == PointerEventData.InputButton.Left && button.interactable){
               
				for (int i =0 ; i < members.Length;i ++)
				{
				manager.PlaceBet(betIndex, members[i]);
				}
            }else if(eventData.button == PointerEventData.InputButton.Right && button.interactable){
            
				for (int i =0 ; i < members.Length;i ++)
				{
                	manager.RemoveBet(betIndex, members[i]);
				}
        	}

       
    }

    /// <summary>
    /// The interactable check runs once, at the start. If it fails, the routine ends at once and
    /// longPressStarted stays false.
    /// </summary>
    private IEnumerator HoldRoutine()
    {
		Button button = GetComponent<Button>();
		if(button.interactable){
        yield return new WaitForSeconds(holdDelay);
        longPressStarted = true;

        
        while (true)
        {
            if (currentButton == PointerEventData.InputButton.Left)
            {   
				
				for (int i =0 ; i < members.Length;i ++)
				{
                	manager.PlaceBet(betIndex, members[i]);
				}
            }
            else if (currentButton == PointerEventData.InputButton.Right)
            {
				
				for (int i =0 ; i < members.Length;i ++)
				{
                	manager.RemoveBet(betIndex, members[i]);
				}
            }
            yield return new WaitForSeconds(repeatRate);
        }
		}
    }
    
    /// <summary>
    /// Leaving the shortcut ends a hold, just as a release does.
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

	

	

	
}
