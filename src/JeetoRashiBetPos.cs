/*
 * Shows one betting spot's stake as a label and turns pointer input into bet calls on the manager:
 * a left click places a bet and a right click removes one. When gameData.longPressBet is 1, a
 * press starts a coroutine. After holdDelay seconds it repeats the pressed button's action every
 * repeatRate seconds, until the pointer is released or leaves, or the object is disabled or
 * destroyed. longPressStarted then makes the click that follows the release return early. The
 * other methods tint BaseImage and drive the CoinGlow.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JeetoRashiBetPos : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public TMP_Text valTxt;
    public Image BaseImage;
    public int BetVal;
    private int betIndex;
    public JeetoRashiTimer manager;
    public CoinGlow glowEffect;

    public int MinBetVal = 1;
    public int MaxBetVal = 5000;

    /// <summary>
    /// With the defaults, a 2-second hold fires at 0.5 s and then about every 0.12 s, giving about
    /// 13 calls.
    /// </summary>
    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private Coroutine holdRoutine;
    private bool longPressStarted = false;
    /// <summary>
    /// Recorded at press time so the coroutine repeats the button that started the hold.
    /// </summary>
    private PointerEventData.InputButton currentButton;

    void Awake()
    {
        valTxt.text = "";
    }

    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
    }

    /// <summary>
    /// A zero or negative total leaves the label blank instead of showing the number.
    /// </summary>
    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal.ToString() ?? "";
        if (BetVal <= 0)
        {
            valTxt.text = "";
        }
    }

    /// <summary>
    /// val may be negative: 10 plus -10 leaves 0, and the label goes blank.
    /// </summary>
    public void addValue(int val)
    {
        BetVal += val;
        valTxt.text = BetVal.ToString() ?? "";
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
            valTxt.text = BetVal.ToString() ?? "";
        }
        else
        {
            valTxt.text = "";
        }
    }

    /// <summary>
    /// Any running hold is stopped first, so only one repeat coroutine runs per spot. The flag is
    /// cleared so a short press still counts as a click.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {

        if (gameData.longPressBet == 1)
        {
            currentButton = eventData.button;
            longPressStarted = false;
            if (holdRoutine != null) StopCoroutine(holdRoutine);
            holdRoutine = StartCoroutine(HoldRoutine());
        }
    }

    /// <summary>
    /// longPressStarted stays set here, so the click Unity sends after this release is skipped.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
           if (holdRoutine != null)
          {
              StopCoroutine(holdRoutine);
              holdRoutine = null;
          }
    }


    /// <summary>
    /// Buttons other than left and right do nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Ignore click if long press already triggered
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
    /// Loops until it is stopped from outside. The first action fires at holdDelay rather than at
    /// press, so short taps stay with the click path.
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
    /// Dragging off the spot ends repeating, just as a release does.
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


    /// <summary>
    /// The grey tint darkens the sprite, since image color multiplies it.
    /// </summary>
    public void setDeActive(Button betPosBtn)
    {
        betPosBtn.interactable = false;
        Color col = new Color32(90, 90, 90, 255);
        BaseImage.color = col;
    }

    public void setActive(Button betPosBtn)
    {
        betPosBtn.interactable = true;
        Color col = new Color32(255, 255, 255, 255);
        BaseImage.color = col;
        glowEffect.stopGlow();
    }




    /// <summary>
    /// Resets the tint to white, so the highlight also shows on a spot that setDeActive greyed.
    /// </summary>
    public void showHighLight()
    {
        Color col = new Color32(255, 255, 255, 255);
        BaseImage.color = col;
        glowEffect.startGlow();
    }
    public void hideHighLight()
    {
        glowEffect.stopGlow();
    }
}
