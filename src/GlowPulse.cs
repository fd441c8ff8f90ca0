/*
 * Pulses the attached Image's alpha between 0.1 and 0.6 every frame, with one full cycle taking
 * ten seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlowPulse : MonoBehaviour
{
    private Image img;

    void Start()
    {
        img = GetComponent<Image>();
        img.enabled = true;
    }

    void Update()
    {
        Color c = img.color;
        c.a = 0.1f + Mathf.PingPong(Time.time * 0.1f, 0.5f);
        img.color = c;
    }
}
