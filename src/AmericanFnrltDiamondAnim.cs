/*
 * Swaps between a static diamond object and its animated version, showing the static one at start
 * and toggling both together.
 */
using UnityEngine;

public class AmericanFnrltDiamondAnim : MonoBehaviour
{

    public GameObject diamond;
    public GameObject diamondAnim;

    void Start()
    {
        diamond.SetActive(true);
        diamondAnim.SetActive(false);
    }

    public void PlayAnim()
    {
        diamond.SetActive(false);
        diamondAnim.SetActive(true);
    }

    public void StopAnim()
    {
        diamondAnim.SetActive(false);
        diamond.SetActive(true);
    }
}
