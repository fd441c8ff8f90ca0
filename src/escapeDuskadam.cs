/*
 * Closes the game through duskadamClass whenever Escape, the Android back button, is pressed.
 */
using UnityEngine;

public class escapeDuskadam : MonoBehaviour
{
    public duskadam duskadamClass;
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            duskadamClass.closeThisGame();
        }
    }
}
