/*
 * Displays card number cardId by using it as an index into the cards sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class ABCard : MonoBehaviour
{
    public Image Card;
    public Sprite[] cards;
    public int cardId=1;

    public void setCard(int cardNo)
    {
        cardId = cardNo;
        Card.sprite = cards[cardId];
    }
}
