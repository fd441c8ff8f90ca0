/*
 * Plays the card-dealing sequence. The house card drops in, and after 2 s cards from the given
 * list are dealt one at a time, alternately to Bahar and Andar, until one equals the house card
 * modulo 13. That side's name then goes to ABManager.cardDistributionCompleted. Each step starts
 * from a DOTween completion callback or an Invoke, so the chain runs without a loop. Cards are
 * taken from the front of a private copy of the list, leaving the caller's list unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ABWinShow : MonoBehaviour
{
    public AndarBahar ABManager;
    public ABDialogues Dialogues;
    public ABPopupMessage PopupMsg;
    public RectTransform DistributionCardTransform;
    public GameObject DistrCard;
    public GameObject HouseCard;
    public GameObject AndarCard;
    public GameObject BaharCard;

    private List<int> distributing_cards_array = new List<int>();
    private int gameWinCard = 13;

    /// <summary>
    /// Counts the cards dealt this round. Odd counts go to Bahar and even ones to Andar, so the
    /// first card lands on Bahar.
    /// </summary>
    private int ab_card_distribution_no = 0;

    void Start()
    {
        DistrCard.SetActive(false);
        HouseCard.SetActive(false);
        AndarCard.SetActive(false);
        BaharCard.SetActive(false);
    }

    /// <summary>
    /// Hides all four card holders, the same state Start sets, ready for the next startShow.
    /// </summary>
    public void ResetCardHolders()
    {
        DistrCard.SetActive(false);
        HouseCard.SetActive(false);
        AndarCard.SetActive(false);
        BaharCard.SetActive(false);
    }
    private void OnDestroy()
    {
        DistributionCardTransform.DOKill();
    }

    public void startShow(List<int> cards_array, int winNo)
    {
        distributing_cards_array.Clear();
        distributing_cards_array = new List<int>(cards_array);
        gameWinCard = winNo;
        ab_card_distribution_no = 0;

        DistrCard.SetActive(true);
        DistrCard.GetComponent<ABCard>().setCard(gameWinCard);
        // Starts the card above view at y 314 and slides it to the house position. The house card
        // is shown only when this slide completes.
        DistributionCardTransform.anchoredPosition = new Vector3(0, 314f, 0f);
        DistributionCardTransform.DOAnchorPos(new Vector3(0, 11.4f, 0f), 0.3f).SetEase(Ease.OutQuint).OnComplete(() =>
        {
            showHouseCard(gameWinCard);
        });

        // The banner and sound start at once, alongside the slide rather than after it.
        Dialogues.showMessage("houseCard");
        AudioManager.Instance.Play_ABHouseCardSound();
    }

    private void showHouseCard(int winNo)
    {
        DistrCard.SetActive(false);
        HouseCard.SetActive(true);
        HouseCard.GetComponent<ABCard>().setCard(winNo);
        // Gives the house card 2 s on screen before dealing starts.
        Invoke("AfterHouseCardShow", 2f);
        PopupMsg.showMessage("letsplayAB");
    }

    private void AfterHouseCardShow()
    {
        CancelInvoke("AfterHouseCardShow");
        StartCardDistribution();
        Dialogues.showMessage("baharAndar");
    }

    private void StartCardDistribution()
    {
        ab_card_distribution_no += 1;

        if (ab_card_distribution_no % 2 == 0)
        {
            DistrCard.SetActive(true);
            DistributionCardTransform.anchoredPosition = new Vector3(0, 314f, 0f);
            DistributionCardTransform.localScale = new Vector3(0.3f, 0.3f, 1f);
            CanvasGroup canvasGroup = DistrCard.GetComponent<CanvasGroup>();
            // Each card starts small and faint at y 314, then moves to its side while it grows,
            // fades in and tilts by 25 degrees either way at random.
            if (canvasGroup != null) canvasGroup.alpha = 0.2f;
            // Takes the front card. The list must hold enough cards to reach a match, or the index
            // throws.
            int distr_Card = distributing_cards_array[0];
            distributing_cards_array.RemoveAt(0);
            DistrCard.GetComponent<ABCard>().setCard(distr_Card);
            float rotZ = (Random.Range(0, 2) == 0) ? -25f : 25f;
            DistributionCardTransform.DOAnchorPos(new Vector2(0f, 144f), 0.4f).SetEase(Ease.Linear);
            DistributionCardTransform.DOLocalRotate(new Vector3(0f, 0f, rotZ), 0.4f).SetEase(Ease.Linear);
            DistributionCardTransform.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.Linear);
            if (canvasGroup != null)
            {
                // Only this fade's completion moves the sequence on, so DistrCard needs a
                // CanvasGroup or dealing stops here.
                canvasGroup.DOFade(1f, 0.4f).OnComplete(() =>
                {
                    ShowAndarCardSideLastTween();
                });
            }
            AudioManager.Instance.Play_ABAndarSound();
        }
        else
        {
            DistrCard.SetActive(true);
            DistributionCardTransform.anchoredPosition = new Vector3(0, 314f, 0f);
            DistributionCardTransform.localScale = new Vector3(0.3f, 0.3f, 1f);
            CanvasGroup canvasGroup = DistrCard.GetComponent<CanvasGroup>();
            if (canvasGroup != null) canvasGroup.alpha = 0.2f;
            int distr_Card = distributing_cards_array[0];
            distributing_cards_array.RemoveAt(0);
            DistrCard.GetComponent<ABCard>().setCard(distr_Card);
            float rotZ = (Random.Range(0, 2) == 0) ? -25f : 25f;
            DistributionCardTransform.DOAnchorPos(new Vector2(0f, -163f), 0.5f).SetEase(Ease.Linear);
            DistributionCardTransform.DOLocalRotate(new Vector3(0f, 0f, rotZ), 0.5f).SetEase(Ease.Linear);
            DistributionCardTransform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.Linear);
            if (canvasGroup != null)
            {
                canvasGroup.DOFade(1f, 0.5f).OnComplete(() =>
                {
                    ShowBaharCardSideLastTween();
                });
            }

            AudioManager.Instance.Play_ABBaharSound();
        }
    }

    public void ShowAndarCardSideLastTween()
    {
        // The second stage straightens the tilt and nudges the card from 144 to 164. The alpha is
        // already 1, so this fade serves as a 0.2 s timer for ShowAndarCard.
        DistributionCardTransform.DOAnchorPos(new Vector2(0f, 164f), 0.2f).SetEase(Ease.Linear);
        DistributionCardTransform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f).SetEase(Ease.Linear);
        DistributionCardTransform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.Linear);
        CanvasGroup canvasGroup = DistrCard.GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            canvasGroup.DOFade(1f, 0.2f).OnComplete(() =>
            {
                ShowAndarCard();
            });
        }
    }
    public void ShowAndarCard()
    {
        ABCard current_card = DistrCard.GetComponent<ABCard>();
        DistrCard.SetActive(false);
        AndarCard.SetActive(true);
        AndarCard.GetComponent<ABCard>().setCard(current_card.cardId);

        // Matching is on value modulo 13: with a house card of 13 both sides give 0, so 26 ends
        // the round, while 27 (remainder 1) deals another card.
        int winCardNumber = gameWinCard % 13;
        int currentCardNumber = AndarCard.GetComponent<ABCard>().cardId % 13;
        if (winCardNumber == currentCardNumber)
        {
            // The count is reset here as well as in startShow.
            ab_card_distribution_no = 0;
            ABManager.cardDistributionCompleted("Andar");
        }
        else
        {
            StartCardDistribution();
        }
    }

    public void ShowBaharCardSideLastTween()
    {
        // Settles in the same two stages as the Andar side, moving from -163 to -132.
        DistributionCardTransform.DOAnchorPos(new Vector2(0f, -132f), 0.2f).SetEase(Ease.Linear);
        DistributionCardTransform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.2f).SetEase(Ease.Linear);
        DistributionCardTransform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.Linear);
        CanvasGroup canvasGroup = DistrCard.GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            canvasGroup.DOFade(1f, 0.2f).OnComplete(() =>
            {
                ShowBaharCard();
            });
        }
    }

    public void ShowBaharCard()
    {
        ABCard current_card = DistrCard.GetComponent<ABCard>();
        DistrCard.SetActive(false);
        BaharCard.SetActive(true);
        BaharCard.GetComponent<ABCard>().setCard(current_card.cardId);

        int winCardNumber = gameWinCard % 13;
        int currentCardNumber = BaharCard.GetComponent<ABCard>().cardId % 13;
        if (winCardNumber == currentCardNumber)
        {
            ab_card_distribution_no = 0;
            ABManager.cardDistributionCompleted("Bahar");
        }
        else
        {
            StartCardDistribution();
        }
    }
}
