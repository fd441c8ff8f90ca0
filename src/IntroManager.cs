/*
 * Plays a timed intro sequence and then loads another scene. Start runs as a coroutine that chains
 * a fade from black, a logo zoom-in with a camera dolly, a hold, and a fade back to black, with an
 * optional sound before each of the last three steps. Update only records a tap into the skip
 * flag. The logo animation and the hold check that flag every frame, but both fades always run
 * their full second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class IntroManager : MonoBehaviour
{
    [Header("References")]
    public CanvasGroup logoGroup;
    public RectTransform logoTransform;

    public Image fadeImage;

    public Camera mainCamera;

    [Header("Settings")]
    public string nextScene = "Lobby";

    public float introDuration = 8f;

    public bool tapToSkip = true;

    [Header("Audio")]
    public AudioSource audioSource;

    public AudioClip whooshClip;

    public AudioClip shineClip;

    public AudioClip impactClip;

    /// <summary>
    /// Set by a tap and never cleared, so once it is set it cuts short every later skippable step.
    /// </summary>
    private bool skip;

    void Update()
    {
        if (tapToSkip && Input.GetMouseButtonDown(0))
        {
            skip = true;
        }
    }

    IEnumerator Start()
    {
        logoGroup.alpha = 0;

        logoTransform.localScale = Vector3.one * 0.8f;

        fadeImage.color = Color.black;

        yield return Fade(1, 0, 1);

        if (whooshClip)
            audioSource.PlayOneShot(whooshClip);

        yield return LogoAnimation();

        if (shineClip)
            audioSource.PlayOneShot(shineClip);

        yield return WaitOrSkip(3);

        if (impactClip)
            audioSource.PlayOneShot(impactClip);

        yield return Fade(0, 1, 1);

        SceneManager.LoadScene(nextScene);
    }

    IEnumerator LogoAnimation()
    {
        float time = 0;

        Vector3 startScale = Vector3.one * 0.8f;

        Vector3 endScale = Vector3.one;

        // Example: at time 1.25 the ratio is 0.5, giving alpha 0.5, scale 0.9 and camera z -12.5.
        while (time < 2.5f)
        {
            // Exits with the logo at whatever alpha and scale it had reached.
            if (skip)
                yield break;

            time += Time.deltaTime;

            float t = Mathf.SmoothStep(0, 1, time / 2.5f);

            logoGroup.alpha = t;

            logoTransform.localScale =
                Vector3.Lerp(startScale, endScale, t);

            mainCamera.transform.position =
                Vector3.Lerp(
                    new Vector3(0, 0, -15),
                    new Vector3(0, 0, -10),
                    t
                );

            yield return null;
        }
    }

    IEnumerator Fade(
        float from,
        float to,
        float duration)
    {
        float timer = 0;

        while (timer < duration)
        {
            timer += Time.deltaTime;

            float a =
                Mathf.Lerp(
                    from,
                    to,
                    timer / duration
                );

            fadeImage.color =
                new Color(0, 0, 0, a);

            yield return null;
        }

        // Also covers a duration of zero or less, where the loop never runs.
        fadeImage.color =
            new Color(0, 0, 0, to);
    }

    IEnumerator WaitOrSkip(float seconds)
    {
        float t = 0;

        while (t < seconds)
        {
            if (skip)
                break;

            t += Time.deltaTime;

            yield return null;
        }
    }
}
