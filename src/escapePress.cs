/*
 * Quits the application on Escape. Application.Quit has no effect in the editor.
 */
using UnityEngine;

public class escapePress : MonoBehaviour
{
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
