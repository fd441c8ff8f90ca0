/*
 * Swaps between a static needle and an animated one, so that one of the two is visible after each
 * call.
 */
using UnityEngine;

public class FunrltEuNeedleAnim : MonoBehaviour
{
    public GameObject needle;
    public GameObject needleAnim;

    private void Start()
    {
        needle.SetActive(true);
        needleAnim.SetActive(false);
    }
    public void PlayAnim()
    {
        needle.SetActive(false);
        needleAnim.SetActive(true);
    }
    public void StopAnim()
    {
        needleAnim.SetActive(false);
        needle.SetActive(true);

    }
}
