/*
 * Slides a wheel panel between a betting pose and a spinning pose and drives two DCWheelController
 * wheels from one two-digit win number. The tens digit goes to BaharWheel and the units digit to
 * AndarWheel. Start must run before any pose call, because it captures both target positions and
 * subscribes to each wheel's finish event. After the slide into the spinning pose, both wheels
 * spin, and manager.WheelRotationCompleted is called once the second wheel reports. Wheelcompleted
 * is the state shared between startRotation, which resets it, and OnWheelFinished, which counts it
 * up.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class DCWheelContainer : MonoBehaviour
{
    public RectTransform WheelPanel;                   // Wheel panel
    public RectTransform rotationPanel;

    public float animationDuration = 0.5f;             // Animation duration

    private Vector2 normalWheelPanelPos;              // Wheel container start pos
    /// <summary>
    /// Read from rotationPanel's local position and written to WheelPanel's local position, so it
    /// matches rotationPanel's spot only when both share a parent.
    /// </summary>
    private Vector2 rotationWheelPanelPos;            // Finish position
    public DCWheelController BaharWheel;
    public DCWheelController AndarWheel;
    public DoubleChance manager;
    /// <summary>
    /// Wheels that have raised OnSpinFinished during the current spin.
    /// </summary>
    private int Wheelcompleted;
    public GameObject wheelHighLight;
    public GameObject centerTitle;
    public TMP_Text ceneterWinNoTxt;

    void Awake()
    {

    }

    void Start()
    {
        // Both poses are captured here before BetCondition below writes one of them back.
        normalWheelPanelPos = WheelPanel.anchoredPosition;
        rotationWheelPanelPos = rotationPanel.localPosition;
        // Both wheels report to the same handler, which counts arrivals instead of telling the
        // wheels apart.
        BaharWheel.OnSpinFinished += OnWheelFinished;
        AndarWheel.OnSpinFinished += OnWheelFinished;
        RePositionBonusAndWinPos();
        BetCondition();
    }

    void OnDestroy()
    {
        // Stop active tween to avoid MissingReferenceException
        WheelPanel.DOKill();
    }

    public void setWheelPosition(int winNo)
    {
        // For example, 47 gives 4 to Bahar and 7 to Andar. Digits above the tens are dropped, so
        // 147 lands the same way.
        int winBhar = winNo / 10 % 10;
        int winAndar = winNo % 10;
        BaharWheel.setWheelPosition(winBhar);
        AndarWheel.setWheelPosition(winAndar);
    }
    public void BetCondition()
    {
        WheelPanel.anchoredPosition = normalWheelPanelPos;
        RePositionBonusAndWinPos();
    }
    public void RotationCondition()
    {
        WheelPanel.localPosition = rotationWheelPanelPos;
        RePositionBonusAndWinPos();

    }
    public void AnimatedRotationCondition()
    {
        // Stop active tween to avoid MissingReferenceException
        WheelPanel.DOKill();
        // The spin starts only from OnComplete, so the wheels never turn mid-slide. A tween cut
        // short by DOKill does not reach OnComplete, so it starts no spin.
        WheelPanel.DOLocalMove(rotationWheelPanelPos, animationDuration)
                            .SetEase(Ease.OutQuint)
                            .OnComplete(() =>
                            {
                                startRotation();
                            });
    }
    public void AnimatedBetCondition()
    {
        // Stop active tween to avoid MissingReferenceException
        WheelPanel.DOKill();
        WheelPanel.DOAnchorPos(normalWheelPanelPos, animationDuration)
                           .SetEase(Ease.OutQuint)
                           .OnComplete(() =>
                           {
                               startBet();
                           });
    }

    private void startBet()
    {
        RePositionBonusAndWinPos();
    }
    private void startRotation()
    {
        // Resetting the count here lets OnWheelFinished reach 2 only from this spin's pair.
        Wheelcompleted = 0;
        int num = gameData.winNumber;
        // This uses the same tens and units split as setWheelPosition.
        int winBhar = num / 10 % 10;
        int winAndar = num % 10;
        AudioManager.Instance.TplFun_PlayWheelSound();
        BaharWheel.SpinTo(winBhar);
        AndarWheel.SpinTo(winAndar);
    }

    /// <summary>
    /// Returns the centre to its pre-result state, with the title at full scale and the number
    /// empty and hidden at scale 0. Killing the scale tweens first stops a running
    /// showCenterWinNumber sequence from rescaling anything after the reset.
    /// </summary>
    public void RePositionBonusAndWinPos()
    {
        // Stop active tween to avoid MissingReferenceException
        centerTitle.GetComponent<RectTransform>().DOKill();
        ceneterWinNoTxt.GetComponent<RectTransform>().DOKill();
        centerTitle.GetComponent<RectTransform>().localScale = new Vector2(1f, 1f);
        centerTitle.SetActive(true);
        ceneterWinNoTxt.GetComponent<RectTransform>().localScale = Vector3.zero;
        ceneterWinNoTxt.text = "";
        ceneterWinNoTxt.gameObject.SetActive(false);
    }

    public void showCenterWinNumber()
    {
        centerTitle.SetActive(true);
        // Timeline: a 0.2 s wait, then the title shrinks over 0.2 s, then a 0.1 s wait. The number
        // then pops from 0 to 1.2 over 0.3 s and settles to 1 over 0.1 s, which is 0.9 s in all.
        var seq = DOTween.Sequence();

        seq.AppendInterval(0.2f);
        seq.Append(centerTitle.GetComponent<RectTransform>().DOScale(0, 0.2f));
        // Activation and text happen now, outside the sequence, not when the number's tween
        // begins.
        ceneterWinNoTxt.gameObject.SetActive(true);
        // The "00" format pads single digits, so 7 shows as "07".
        ceneterWinNoTxt.text = gameData.winNumber.ToString("00");
        seq.AppendInterval(0.1f);
        seq.Append(ceneterWinNoTxt.GetComponent<RectTransform>().DOScale(1.2f, 0.3f).From(0).SetEase(Ease.OutBack));
        seq.Append(ceneterWinNoTxt.GetComponent<RectTransform>().DOScale(1f, 0.1f));
    }
    #region EVENTS
    private void OnWheelFinished(int index)
    {
        Wheelcompleted++;
        // An exact match, so the manager is told once per spin even if more reports arrived.
        if (Wheelcompleted == 2)
        {
            Debug.Log("All wheels finished.");
            manager.WheelRotationCompleted();
        }
    }
    #endregion
}
