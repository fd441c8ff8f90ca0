/*
 * Handles one betting spot on the board. A left click places a bet and a right click removes one,
 * both through the KheloRashiTimer manager with betIndex. When gameData.longPressBet is 1, holding
 * the pointer repeats that action after holdDelay until release, exit, disable or destroy stops
 * the coroutine. The value methods keep BetVal and its label in step. The active, inactive and
 * highlight methods switch sprite, tint and glow.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KhelorashiBetPos : MonoBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler, IPointerExitHandler
{
    public TMP_Text valTxt;
    public Image RashiImage;
    public Image BaseImage;
    public Sprite[] rashisprites;
    public int BetVal = 0;
    public int MinBetVal = 1;
    public int MaxBetVal = 5000;
    private int betIndex = 0;

    public KheloRashiTimer manager;
    public CoinGlow glowEffect;

    /// <summary>
    /// The running HoldRoutine, kept so every release path can stop it; null when no hold is
    /// pending.
    /// </summary>
    private Coroutine holdRoutine;
    /// <summary>
    /// Set once a hold reaches its first repeat, so the click that follows the release is ignored.
    /// </summary>
    private bool longPressStarted = false;
    private PointerEventData.InputButton currentButton;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;
    private void Awake()
    {
        valTxt.text = "";
    }



    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
    }

    /// <summary>
    /// The label stays blank for zero or negative totals, so an empty spot shows nothing rather
    /// than 0.
    /// </summary>
    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = "" + BetVal;
        if (BetVal <= 0)
        {
            valTxt.text = "";
        }
    }
    public void addValue(int val)
    {
        BetVal += val;
        valTxt.text = "" + BetVal;
        if (BetVal <= 0)
        {
            valTxt.text = "";
        }
    }
    public void reduceValue(int val)
    {
        BetVal -= val;
        if (BetVal > 0)
        {
            valTxt.text = "" + BetVal;
        }
        else
        {
            valTxt.text = "";
        }
    }





    public void OnPointerDown(PointerEventData eventData)
    {
        
        // Long-press is armed only when the shared setting is 1; otherwise only OnPointerClick
        // acts.
        if(gameData.longPressBet==1){

        currentButton = eventData.button;
        longPressStarted = false;

        // Stopping any earlier routine first keeps a single repeat loop per spot.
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


    // IPointerClickHandler
    public void OnPointerClick(PointerEventData eventData)
    {
        // A click still arrives on release after a long press; this return keeps it from adding
        // one more bet or removal.
        if (longPressStarted) return; // prevent tap after long-press

        Button clickedButton = GetComponent<Button>();
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            manager.PlaceBet(betIndex, clickedButton);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            manager.RemoveBet(betIndex, clickedButton);
        }
    }



    IEnumerator HoldRoutine()
    {
        // With the defaults, a 1 s hold fires at about 0.5, 0.62, 0.74, 0.86 and 0.98 s, five
        // actions in all, each rounded to a frame.
        yield return new WaitForSeconds(holdDelay);

        longPressStarted = true;
        Button btn = GetComponent<Button>();

        // Continuous action until pointer up
        while (true)
        {
            // The loop never exits by itself; it ends only through StopCoroutine or when the
            // object is disabled.
            if (currentButton == PointerEventData.InputButton.Left)
                manager.PlaceBet(betIndex, btn);
            else if (currentButton == PointerEventData.InputButton.Right)
                manager.RemoveBet(betIndex, btn);

            yield return new WaitForSeconds(repeatRate);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Mouse Exit");
        // Leaving the spot ends the repeat, so dragging off the button stops the betting.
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






    // ────────────────────  Active/Deactive Logic Hare ────────────────────

    public void setDeActive(Button betPosBtn)
    {
        // Disabled look: the alternate sprite at index 1 and a grey tint of 90/255.
        betPosBtn.interactable = false;
        RashiImage.sprite = rashisprites[1];
        Color col= new Color32(90,90,90,255);
        BaseImage.color=col;
    }

    public void setActive(Button betPosBtn)
    {
        betPosBtn.interactable = true;
        RashiImage.sprite = rashisprites[0];
        Color col= new Color32(255,255,255,255);
        BaseImage.color=col;
        // Re-enabling also stops any glow left over from a highlight.
        glowEffect.stopGlow();
    }
    public void showHighLight()
    {
        // Highlighting applies the active sprite and tint but leaves interactable unchanged.
        RashiImage.sprite = rashisprites[0];
        Color col= new Color32(255,255,255,255);
        BaseImage.color=col;
        glowEffect.startGlow();
    }
    public void hideHighLight()
    {
        glowEffect.stopGlow();
    }
}
