/*
 * Starts hidden and hides itself again when StopHighlightAnim is called.
 */
using UnityEngine;

public class fungreenWinPosHighlight : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void StopHighlightAnim()
    {
        gameObject.SetActive(false);
    }
}
