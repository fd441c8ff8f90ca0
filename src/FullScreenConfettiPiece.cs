/*
 * Animates one UI confetti piece. Initialize stores its speeds and lifetime and picks a random
 * sway. Each frame, Update drifts the piece at a constant velocity plus a sine sway, spins it,
 * fades its Image over the last fifth of its life, and destroys it when the lifetime ends. Update
 * does nothing until Initialize has run, because rect is only set there.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullScreenConfettiPiece : MonoBehaviour
{
    RectTransform rect;
    float fallSpeed;
    float horizontalSpeed;
    float rotationSpeed;
    float lifetime;
    float timer = 0;
    float waveOffset;
    float waveSpeed;
    float waveAmount;

    public void Initialize(float fall, float horizontal, float rotation, float life)
    {
        rect = GetComponent<RectTransform>();
        fallSpeed = fall;
        horizontalSpeed = horizontal;
        rotationSpeed = rotation;
        lifetime = life;

        // Random phase, frequency and amplitude keep pieces spawned together from swaying in step.
        waveOffset = Random.Range(0f, Mathf.PI * 2f);
        waveSpeed = Random.Range(2f, 5f);
        waveAmount = Random.Range(10f, 35f);
    }

    void Update()
    {
        if (rect == null)
            return;

        timer += Time.deltaTime;

        // Natural movement
        Vector2 velocity = new Vector2(horizontalSpeed, -fallSpeed);
        rect.anchoredPosition += velocity * Time.deltaTime;

        float wave =
            Mathf.Sin(timer * waveSpeed + waveOffset) * waveAmount;

        // The sine value is used as a horizontal speed, so the sway moves the piece by at most
        // waveAmount units per second.
        rect.anchoredPosition +=
            new Vector2(
                wave * Time.deltaTime,
                0f
            );

        rect.Rotate(
            0,
            0,
            rotationSpeed * Time.deltaTime
        );

        if (timer > lifetime * 0.8f)
        {
            Image img = GetComponent<Image>();

            if (img != null)
            {
                // For example, with lifetime 5 the fade starts at 4 seconds, and at 4.5 seconds
                // fade = 1 - 0.5 / 1 = 0.5; the clamp keeps alpha within 0 to 1.
                float fade =
                    1f -
                    (timer - lifetime * 0.8f) /
                    (lifetime * 0.2f);

                Color c = img.color;
                c.a = Mathf.Clamp01(fade);

                img.color = c;
            }
        }

        if (timer >= lifetime)
        {
            Destroy(gameObject);
        }
    }
}
