/*
 * Stops the device screen from dimming or sleeping once the scene starts.
 */
using UnityEngine;

public class KeepAwake : MonoBehaviour {

    [Range(0f, 1f)]
    public float brightness = 1f;



    void Start () { 
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
