/*
 * Makes a timed burst of confetti on a UI canvas. Play stops any running burst and destroys
 * earlier pieces, then starts a coroutine that spawns pieces at a steady rate for rainDuration
 * seconds. Each piece is a new Image with random size, colour, position above the top edge and
 * rotation. It gets a FullScreenConfettiPiece with random fall, drift, spin and lifetime values.
 * Pieces are tracked in confettiList so Clear and OnDestroy can remove them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class popperEffect : MonoBehaviour
{
    [Header("Canvas")]
    public Canvas canvas;

    [Header("Rain Duration")]
    [Tooltip("How long new confetti will keep spawning.")]
    public float rainDuration = 2.5f;

    [Header("Confetti Amount")]
    [Tooltip("Number of confetti pieces created per second.")]
    public int confettiPerSecond = 70;

    [Header("Confetti Size")]
    public Vector2 minSize = new Vector2(8f, 14f);
    public Vector2 maxSize = new Vector2(18f, 30f);

    [Header("Fall Speed")]
    public float minFallSpeed = 150f;
    public float maxFallSpeed = 350f;

    [Header("Horizontal Movement")]
    public float minHorizontalSpeed = -100f;
    public float maxHorizontalSpeed = 100f;

    [Header("Rotation")]
    public float minRotationSpeed = 250f;
    public float maxRotationSpeed = 800f;

    [Header("Lifetime")]
    public float minLifetime = 4f;
    public float maxLifetime = 7f;

    [Header("Colours")]
    public Color[] confettiColors = new Color[]
    {
        Color.red,
        Color.yellow,
        Color.green,
        Color.cyan,
        Color.blue,
        Color.magenta,
        new Color(1f, 0.5f, 0f),
        Color.white
    };

    /// <summary>
    /// Every spawned piece is kept here until Clear runs. Entries destroyed elsewhere turn into
    /// Unity nulls and are skipped.
    /// </summary>
    private readonly List<GameObject> confettiList = new List<GameObject>();
    private Coroutine rainCoroutine;

    private void Start()
    {
    }

    // Attach this to your PLAY button OnClick ()
    public void Play()
    {
        if (canvas == null)
        {
            Debug.LogWarning("FullScreenConfetti: Canvas is not assigned.");
            return;
        }

        if (rainCoroutine != null)
            StopCoroutine(rainCoroutine);

        Clear();

        rainCoroutine = StartCoroutine(ConfettiRain());
    }

    IEnumerator ConfettiRain()
    {
        float timer = 0f;

        // Mathf.Max keeps a zero or negative rate from dividing by zero. At 70 per second the
        // interval is about 0.0143 s.
        float spawnInterval = 1f / Mathf.Max(1, confettiPerSecond);
        float spawnTimer = 0f;

        while (timer < rainDuration)
        {
            timer += Time.deltaTime;
            spawnTimer += Time.deltaTime;

            // Uses time carried over between frames, so spawning keeps pace with frame time. A
            // 0.033 s frame at 70 per second spawns two pieces and carries about 0.0044 s into the
            // next frame.
            while (spawnTimer >= spawnInterval)
            {
                spawnTimer -= spawnInterval;
                CreateConfetti();
            }

            yield return null;
        }

        rainCoroutine = null;
    }

    void CreateConfetti()
    {
        GameObject piece = new GameObject("Confetti");

        RectTransform rt = piece.AddComponent<RectTransform>();
        Image img = piece.AddComponent<Image>();

        rt.SetParent(canvas.transform, false);

        rt.sizeDelta = new Vector2(
            Random.Range(minSize.x, maxSize.x),
            Random.Range(minSize.y, maxSize.y)
        );

        img.color = confettiColors[Random.Range(0, confettiColors.Length)];

        RectTransform canvasRect = canvas.GetComponent<RectTransform>();

        float width = canvasRect.rect.width;
        float height = canvasRect.rect.height;

        // A new RectTransform is anchored at the canvas centre by default, so x covers the full
        // width and y starts 20 to 150 units above the top edge.
        float x = Random.Range(-width / 2f, width / 2f);

        // Spawn above the visible screen
        float y = (height / 2f) + Random.Range(20f, 150f);

        rt.anchoredPosition = new Vector2(x, y);

        rt.localRotation = Quaternion.Euler(
            0,
            0,
            Random.Range(0f, 360f)
        );

        float fallSpeed = Random.Range(minFallSpeed, maxFallSpeed);
        float horizontalSpeed = Random.Range(minHorizontalSpeed, maxHorizontalSpeed);
        float rotationSpeed = Random.Range(minRotationSpeed, maxRotationSpeed);

        // Flips the spin direction half of the time, so pieces turn both ways.
        if (Random.value > 0.5f)
            rotationSpeed *= -1f;

        float lifeTime = Random.Range(minLifetime, maxLifetime);

        FullScreenConfettiPiece controller = piece.AddComponent<FullScreenConfettiPiece>();

        controller.Initialize(
            fallSpeed,
            horizontalSpeed,
            rotationSpeed,
            lifeTime
        );

        confettiList.Add(piece);
    }

    /// <summary>
    /// Walks backwards and skips pieces that are already gone, then empties the list so no stale
    /// references stay behind.
    /// </summary>
    public void Clear()
    {
        for (int i = confettiList.Count - 1; i >= 0; i--)
        {
            if (confettiList[i] != null)
                Destroy(confettiList[i]);
        }

        confettiList.Clear();
    }

    private void OnDestroy()
    {
        if (rainCoroutine != null)
            StopCoroutine(rainCoroutine);

        Clear();
    }
}
