using UnityEngine;

public class escapeFunGreen : MonoBehaviour
{
    public funtargetGreen funtargetGreenClass;

    // Update is called once per frame
    void Update()
    {
        // Escape, which is also the Android back button, closes the game through funtargetGreen.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            funtargetGreenClass.closeThisGame();
        }
    }
}
