/*
 * Calls titliSoratClass.closeThisGame whenever the Escape key is pressed.
 */
using UnityEngine;

public class escapeTitliSorat : MonoBehaviour
{
    public titliSorat titliSoratClass;

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            titliSoratClass.closeThisGame();
        }
    }
}
