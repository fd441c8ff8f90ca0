/*
 * Drives one betting cell on the table: it keeps the amount bet on it in BetVal and shows it in
 * valTxt, leaving the label blank at zero or below. A left click asks manager to place a bet on
 * this cell and a right click asks it to remove one. When gameData.longPressBet is 1, pressing and
 * holding starts HoldRoutine, which repeats the same call until the pointer is released, leaves
 * the cell, or the object is disabled or destroyed. The longPressStarted flag links the hold and
 * the click, so that releasing after a long press does not add one more bet. The remaining methods
 * set whether the button can be used, its tint and its glow.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LC1BetPos : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public TMP_Text valTxt;
    public Image BaseImage;
    public int BetVal;
    public int MinBetVal = 1;
    public int MaxBetVal = 5000;

    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    /// <summary>
    /// Sent to manager in both PlaceBet and RemoveBet, on a single click and on every repeat of a
    /// long press.
    /// </summary>
    private int betIndex;

    public LuckyCard1 manager;

    public CoinGlow glowEffect;

    private Coroutine holdRoutine;
    /// <summary>
    /// Set once a hold lasts longer than holdDelay and cleared only on the next pointer down, so
    /// the click that Unity raises on release after a long press is ignored.
    /// </summary>
    private bool longPressStarted = false;

    /// <summary>
    /// Saved at pointer down because HoldRoutine runs later without the event data and still has to
    /// know whether to place or remove.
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

    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal.ToString();
        // A total of zero or less shows as a blank cell: setValuesTo(0) clears the label.
        if (BetVal <= 0)
        {
            valTxt.text = "";
        }
    }

    public void addValue(int val)
    {
        BetVal = BetVal + val;
        valTxt.text = BetVal.ToString();
        if (BetVal <= 0)
        {
            valTxt.text = "";
        }
    }

    public void reduceValue(int val)
    {
        // The value is not clamped: with BetVal 10, reduceValue(15) leaves -5 and a blank label.
        BetVal = BetVal - val;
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
        if (gameData.longPressBet == 1)
        {
            currentButton = eventData.button;
            longPressStarted = false;
            // Any older routine is stopped first, so only one repeating loop runs even if a new
            // press arrives before the last up or exit.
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
        if (longPressStarted)
            return;   // 🔥 Prevent accidental registration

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
        // With holdDelay 0.5 and repeatRate 0.12, holding for one second calls the manager at
        // about 0.5, 0.62, 0.74, 0.86 and 0.98 seconds, five calls in all.
        yield return new WaitForSeconds(holdDelay); // wait before start repeat

        longPressStarted = true;   // once we exceed delay, block other clicks

        Button btn = GetComponent<Button>();

        // Repeats until OnPointerUp, OnPointerExit, OnDisable or OnDestroy stops the coroutine.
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

    public void setDeActive(Button betPosBtn)
    {
        betPosBtn.interactable = false;
        // This darker tint marks the cell as closed. setActive puts back white and also stops the
        // glow.
        Color newColor = new Color32(128, 109, 109, 255);
        BaseImage.color = newColor;
    }

    public void setActive(Button betPosBtn)
    {
        betPosBtn.interactable = true;
        Color newColor = new Color32(255, 255, 255, 255);
        BaseImage.color = newColor;
        glowEffect.stopGlow();
    }

    public void showHighLight()
    {
        Color newColor = new Color32(255, 255, 255, 255);
        BaseImage.color = newColor;
        glowEffect.startGlow();
    }

    public void hideHighLight()
    {
        glowEffect.stopGlow();
    }

}
