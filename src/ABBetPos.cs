/*
 * Each betting spot shows its stake as text plus a chip sprite, and turns left clicks into the
 * manager's PlaceBet and right clicks into RemoveBet. The value methods update BetVal and the
 * display together, and blank both when the total is zero or below. When gameData.longPressBet is
 * 1, pointer-down starts a coroutine that waits holdDelay and then repeats the bet every
 * repeatRate. Pointer-up, exit, disable or destroy stops it, and the click that ends such a hold
 * is ignored. setActive and setDeActive switch the button on or off and tint its images.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ABBetPos : MonoBehaviour ,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IPointerExitHandler
{
    public TMP_Text valTxt;
    public Image[] buttonImages;
    public int BetVal;
    private int betIndex = 0;
    public AndarBahar manager;
    public GameObject Highlight;
    public Image ChipImage;
    public Sprite[] ChipSprites;
    public int MinBetVal = 1;
    public int MaxBetVal = 5000;
    public float Payout = 1f;

    /// <summary>
    /// Seconds before a held pointer starts repeating and seconds between repeats: with 0.5 and
    /// 0.12, a one-second hold fires at about 0.5, 0.62, 0.74, 0.86 and 0.98 s.
    /// </summary>
    public float holdDelay = 0.5f;
    public float repeatRate = 0.12f;

    private Coroutine holdRoutine;
    /// <summary>
    /// Set once a hold starts repeating and reset on the next pointer-down, so OnPointerClick skips
    /// the click that ends a long press.
    /// </summary>
    private bool longPressStarted = false;
    private PointerEventData.InputButton currentButton;

    void Awake()
    {
        Highlight.SetActive(false);
        ChipImage.gameObject.SetActive(false);
        valTxt.text = "";
    }

    public void resetValues()
    {
        BetVal = 0;
        valTxt.text = "";
        ChipImage.gameObject.SetActive(false);
    }

    public void setValuesTo(int val)
    {
        BetVal = val;
        valTxt.text = BetVal.ToString();

        // A zero or negative total blanks the label and hides the chip instead of showing a
        // number.
        if (BetVal <= 0)
        {
            valTxt.text = "";
            ChipImage.gameObject.SetActive(false);
        }
        else
        {
            showChips();
        }
    }

    public void addValue(int val)
    {
        BetVal += val;
        valTxt.text = BetVal.ToString();
        if (BetVal <= 0)
        {
            valTxt.text = "";
            ChipImage.gameObject.SetActive(false);
        }
        else
        {
            showChips();
        }
    }

    public void reduceValue(int val)
    {
        BetVal -= val;

        if (BetVal > 0)
        {
            valTxt.text = BetVal.ToString();
            showChips();
        }
        else
        {
            valTxt.text = "";
            ChipImage.gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // With long press off, no coroutine starts and only OnPointerClick places bets.
        if (gameData.longPressBet == 1)
        {
            currentButton = eventData.button;

            longPressStarted = false;
            // Stops a routine left from an earlier press so two never run at once.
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
        if (longPressStarted) return;
        Button betPosBtn = GetComponent<Button>();
        // Other mouse buttons do nothing.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            manager.PlaceBet(betIndex, betPosBtn);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            manager.RemoveBet(betIndex, betPosBtn);
        }
    }
    IEnumerator HoldRoutine()
    {
        yield return new WaitForSeconds(holdDelay);
        longPressStarted = true;
        Button btn = GetComponent<Button>();
        // Runs until a pointer-up, exit, disable or destroy handler stops the coroutine.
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
    private void showChips()
    {
        ChipImage.gameObject.SetActive(true);
        // Picks the largest denomination that divides the total. 250 is not a multiple of 500 or
        // 100 but is of 50, so it gets ChipSprites[2]. A total like 7 matches no branch and keeps
        // whatever sprite was shown before, so ChipSprites needs five entries.
        if (BetVal % 500 == 0)
        {
            ChipImage.sprite = ChipSprites[4];
        }
        else if (BetVal % 100 == 0)
        {
            ChipImage.sprite = ChipSprites[3];
        }
        else if (BetVal % 50 == 0)
        {
            ChipImage.sprite = ChipSprites[2];
        }
        else if (BetVal % 10 == 0)
        {
            ChipImage.sprite = ChipSprites[1];
        }
        else if (BetVal % 5 == 0)
        {
            ChipImage.sprite = ChipSprites[0];
        }
    }

    public void setDeActive(Button betPosBtn)
    {
        betPosBtn.interactable = false;
        for (int i = 0; i < buttonImages.Length; i++)
        {
            // The grey tint marks the spot as unavailable until setActive restores white.
            Color32 deactive = new Color32(90, 90, 90, 255);
            buttonImages[i].color = deactive;
        }
    }

    public void setActive(Button betPosBtn)
    {
        betPosBtn.interactable = true;
        for (int i = 0; i < buttonImages.Length; i++)
        {
            Color32 active = new Color32(255, 255, 255, 255);
            buttonImages[i].color = active;
        }
        // Flashes the highlight, which hides itself after 1.5 s.
        showHighLight(true, false);
    }

    public void showHighLight(bool val, bool yoyo)
    {
        // Cancelling a pending hide lets each call restart the 1.5 s timer. With yoyo true the
        // highlight stays until hideHighLight runs.
        CancelInvoke("hideHighLight");
        Highlight.SetActive(val);
        if (!yoyo)
        {
            Invoke("hideHighLight", 1.5f);
        }
    }

    public void hideHighLight()
    {
        CancelInvoke("hideHighLight");
        Highlight.SetActive(false);
    }
}
