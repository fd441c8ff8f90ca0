/*
 * Holds the game code that lobby matches to decide whether a button is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class lobbyGameButton : MonoBehaviour
{
    public string gameCode;
}
