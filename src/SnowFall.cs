/*
 * Animates a screen-space snowfall by moving a fixed pool of UI flakes each frame. Start fills the
 * pool with snowCount flakes, each with its own fall speed, sway phase and scale. Update moves
 * every flake down and sideways, and recycles any flake that drops past the bottom to just above
 * the top. Positions are anchoredPosition values spread around the container's centre.
 */
using UnityEngine;

public class SnowFall : MonoBehaviour
{
    public GameObject snowflakePrefab;
    public int snowCount = 150;
    public float fallSpeedMin = 80f;   // pixels/sec
    public float fallSpeedMax = 180f;

    public float driftAmount = 40f;

    private RectTransform container;
    private RectTransform[] snowflakes;
    private float[] speeds;
    /// <summary>
    /// A separate phase per flake, so flakes do not sway in step.
    /// </summary>
    private float[] randomOffsets;

    void Start()
    {
        container = GetComponent<RectTransform>();

        snowflakes = new RectTransform[snowCount];
        speeds = new float[snowCount];
        randomOffsets = new float[snowCount];

        for (int i = 0; i < snowCount; i++)
        {
            GameObject flake = Instantiate(snowflakePrefab, container);
            RectTransform rt = flake.GetComponent<RectTransform>();
            snowflakes[i] = rt;

            // Passing true spreads the first flakes over the whole height, so the screen is not
            // empty at start.
            ResetSnowflake(i, true);

            speeds[i] = Random.Range(fallSpeedMin, fallSpeedMax);
            randomOffsets[i] = Random.Range(0f, 100f);

            // Scale stays fixed for a flake's lifetime; recycling changes only its position.
            float scale = Random.Range(0.1f, 0.5f);
            rt.localScale = Vector3.one * scale;
        }
    }

    void Update()
    {
        float halfWidth = container.rect.width / 2f;
        float halfHeight = container.rect.height / 2f;

        for (int i = 0; i < snowCount; i++)
        {
            RectTransform rt = snowflakes[i];
            Vector2 pos = rt.anchoredPosition;

            // Move downward
            pos.y -= speeds[i] * Time.deltaTime;

            // Gentle sideways drift (comparable to UV scroll)
            pos.x += Mathf.Sin(Time.time * 1.5f + randomOffsets[i]) * driftAmount * Time.deltaTime;

            rt.anchoredPosition = pos;

            // Reset if off bottom
            if (pos.y < -halfHeight -50)
            {
                ResetSnowflake(i, false);
            }
        }
    }

    void ResetSnowflake(int index, bool randomHeight)
    {
        float halfWidth = container.rect.width / 2f;
        float halfHeight = container.rect.height / 2f;

        float x = Random.Range(-halfWidth, halfWidth);
        // Recycled flakes respawn 20 to 150 px above the top edge, so they enter from outside view
        // and arrive staggered.
        float y = randomHeight
            ? Random.Range(-halfHeight, halfHeight)
            : halfHeight + Random.Range(20f, 150f);

        snowflakes[index].anchoredPosition = new Vector2(x, y);
    }
}
