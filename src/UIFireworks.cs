/*
 * Draws a looping fireworks show inside a UI panel from Image objects it creates at runtime.
 * Update spawns rockets at fireworksPerSecond and moves them up until each reaches a random height
 * and bursts into a ring of particles. It then moves every particle under gravity and drag, fading
 * and shrinking it until it expires or leaves the panel. Each particle owns one GameObject, which
 * is destroyed when the particle is removed. maxParticles caps live particles from both trails and
 * bursts, and all of them share one circle sprite built in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFireworks : MonoBehaviour
{
    [Header("Fireworks")]
    [Range(1, 8)]
    public int fireworksPerSecond = 2;

    public int particlesPerExplosion = 40;
    public float rocketSpeed = 650f;
    public float explosionSpeed = 350f;

    [Header("Particle")]
    public float particleLife = 1.4f;
    public float gravity = 300f;
    public float particleSize = 7f;

    [Header("Performance")]
    public int maxParticles = 300;

    /// <summary>
    /// The panel's rect bounds spawning and culling; positions are kept in the same units as
    /// anchoredPosition.
    /// </summary>
    private RectTransform panel;
    private Sprite circleSprite;
    private float spawnTimer;

    private List<Rocket> rockets = new List<Rocket>();
    private List<Particle> particles = new List<Particle>();

    private Color[] colors = new Color[]
    {
        new Color(1f, 0.15f, 0.15f),
        new Color(1f, 0.55f, 0.05f),
        new Color(1f, 0.9f, 0.1f),
        new Color(0.1f, 1f, 0.3f),
        new Color(0.1f, 0.7f, 1f),
        new Color(0.7f, 0.2f, 1f),
        Color.white
    };

    void Awake()
    {
        panel = GetComponent<RectTransform>();
        CreateCircleSprite();
    }

    void Update()
    {
        float dt = Time.deltaTime;

        spawnTimer -= dt;

        if (spawnTimer <= 0f)
        {
            SpawnRocket();
            // The interval is 1/fireworksPerSecond, so 2 gives one rocket every 0.5 s. The first
            // frame spawns at once because the timer starts at 0.
            spawnTimer = 1f / Mathf.Max(1, fireworksPerSecond);
        }

        UpdateRockets(dt);
        UpdateParticles(dt);
    }

    void SpawnRocket()
    {
        Rect r = panel.rect;

        // The launch x avoids the outer 5% on each side, and the burst height lies between 45% and
        // 85% of the panel height measured from the bottom.
        float x = Random.Range(
            r.xMin + r.width * 0.05f,
            r.xMax - r.width * 0.05f
        );

        float explodeY = Random.Range(
            r.yMin + r.height * 0.45f,
            r.yMin + r.height * 0.85f
        );

        Rocket rocket = new Rocket();

        rocket.position = new Vector2(x, r.yMin + 10f);
        rocket.targetY = explodeY;
        rocket.velocity = Vector2.up * rocketSpeed;
        rocket.color = colors[Random.Range(0, colors.Length)];

        rockets.Add(rocket);
    }

    void UpdateRockets(float dt)
    {
        // Walks backwards so that RemoveAt does not skip the next rocket.
        for (int i = rockets.Count - 1; i >= 0; i--)
        {
            Rocket rocket = rockets[i];

            rocket.position += rocket.velocity * dt;

            // Rocket trail sparks
            if (Random.value < 0.7f)
            {
                // Each frame a rocket has a 70% chance to leave a short-lived white spark falling
                // at 40 to 100 units/s. Sparks count toward maxParticles and are dropped at the
                // cap.
                CreateParticle(
                    rocket.position,
                    Vector2.down * Random.Range(40f, 100f),
                    Color.white,
                    0.25f,
                    particleSize * 0.6f
                );
            }

            // Bursts on the first frame at or above targetY, so the burst point can overshoot by
            // up to one frame's travel.
            if (rocket.position.y >= rocket.targetY)
            {
                Explode(rocket.position, rocket.color);
                rockets.RemoveAt(i);
            }
            else
            {
                rockets[i] = rocket;
            }
        }
    }

    void Explode(Vector2 position, Color color)
    {
        // A burst only fills the room left under maxParticles: with 280 live particles and a cap
        // of 300, 20 particles are spread 18 degrees apart, and at the cap nothing is created.
        int count = Mathf.Min(
            particlesPerExplosion,
            maxParticles - particles.Count
        );

        if (count <= 0)
            return;

        for (int i = 0; i < count; i++)
        {
            float angle = (360f / count) * i;

            // A jitter of ±5 degrees and a speed of 70 to 120% of explosionSpeed make the ring
            // uneven.
            angle += Random.Range(-5f, 5f);

            float speed = explosionSpeed * Random.Range(0.7f, 1.2f);

            Vector2 velocity = new Vector2(
                Mathf.Cos(angle * Mathf.Deg2Rad),
                Mathf.Sin(angle * Mathf.Deg2Rad)
            ) * speed;

            Color particleColor = color;

            // About one particle in ten is white instead of the rocket's colour.
            if (Random.value < 0.1f)
                particleColor = Color.white;

            CreateParticle(
                position,
                velocity,
                particleColor,
                Random.Range(particleLife * 0.7f, particleLife * 1.2f),
                Random.Range(particleSize * 0.7f, particleSize * 1.3f)
            );
        }
    }

    void CreateParticle(
        Vector2 position,
        Vector2 velocity,
        Color color,
        float life,
        float size)
    {
        // The cap is checked for each particle, so trail sparks are dropped too once it is
        // reached.
        if (particles.Count >= maxParticles)
            return;

        GameObject obj = new GameObject("FireworkParticle");

        obj.transform.SetParent(transform, false);

        Image img = obj.AddComponent<Image>();

        img.sprite = circleSprite;
        img.color = color;
        // Particles take no raycasts, so they do not block clicks on the UI beneath them.
        img.raycastTarget = false;

        RectTransform rt = obj.GetComponent<RectTransform>();

        rt.sizeDelta = new Vector2(size, size);
        rt.anchoredPosition = position;

        Particle p = new Particle();

        p.obj = obj;
        p.rect = rt;
        p.position = position;
        p.velocity = velocity;
        p.life = life;
        p.maxLife = life;
        p.size = size;
        p.color = color;

        particles.Add(p);
    }

    void UpdateParticles(float dt)
    {
        Rect r = panel.rect;

        for (int i = particles.Count - 1; i >= 0; i--)
        {
            Particle p = particles[i];

            p.life -= dt;

            // An expired particle destroys its GameObject and leaves the list; walking backwards
            // keeps the indices valid.
            if (p.life <= 0f)
            {
                Destroy(p.obj);
                particles.RemoveAt(i);
                continue;
            }

            // Gravity
            p.velocity.y -= gravity * dt;

            // Air resistance
            p.velocity *= Mathf.Pow(0.985f, dt * 60f);

            // Drag of 0.985^(dt*60) scales with frame time: one 60 fps frame keeps 98.5% of the
            // velocity, and a full second keeps about 40% at any frame rate.
            p.position += p.velocity * dt;

            // Remove if outside panel
            if (p.position.x < r.xMin ||
                p.position.x > r.xMax ||
                p.position.y < r.yMin ||
                p.position.y > r.yMax)
            {
                Destroy(p.obj);
                particles.RemoveAt(i);
                continue;
            }

            // Fade
            float alpha = p.life / p.maxLife;

            // Alpha is the share of life left: 0.7 s left of 1.4 gives alpha 0.5 and a size of
            // lerp(0.35, 1, 0.5) = 0.675 of the base size.
            p.rect.anchoredPosition = p.position;

            Color c = p.color;
            c.a = alpha;

            p.obj.GetComponent<Image>().color = c;

            // Shrink effect
            float scale = Mathf.Lerp(0.35f, 1f, alpha);

            p.rect.sizeDelta = new Vector2(
                p.size * scale,
                p.size * scale
            );

            particles[i] = p;
        }
    }

    void CreateCircleSprite()
    {
        int size = 32;

        Texture2D tex = new Texture2D(
            size,
            size,
            TextureFormat.RGBA32,
            false
        );

        tex.filterMode = FilterMode.Bilinear;

        Color[] pixels = new Color[size * size];

        Vector2 center = new Vector2(size / 2f, size / 2f);
        float radius = size / 2f;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float dist = Vector2.Distance(new Vector2(x, y), center);

                // radius - dist is 1 for pixels at least a pixel inside the circle and 0 outside,
                // with a ramp across the edge that SmoothStep then softens; each Image's colour
                // tints the white disc.
                float alpha = Mathf.Clamp01(radius - dist);

                // Smooth edge
                alpha = Mathf.SmoothStep(0f, 1f, alpha);

                pixels[y * size + x] = new Color(1, 1, 1, alpha);
            }
        }

        tex.SetPixels(pixels);
        tex.Apply();

        // Pixels-per-unit equals the size, so the sprite is one unit wide; each Image's sizeDelta
        // sets its on-screen size.
        circleSprite = Sprite.Create(
            tex,
            new Rect(0, 0, size, size),
            new Vector2(0.5f, 0.5f),
            size
        );
    }

    // The runtime sprite and its texture are not freed with the object, so they go with it here.
    void OnDestroy()
    {
        Destroy(circleSprite.texture);
        Destroy(circleSprite);
    }

    class Rocket
    {
        public Vector2 position;
        public Vector2 velocity;
        /// <summary>
        /// Height, in panel units, at which the rocket bursts.
        /// </summary>
        public float targetY;
        public Color color;
    }

    class Particle
    {
        /// <summary>
        /// GameObject that shows this particle; it is destroyed when the particle is removed.
        /// </summary>
        public GameObject obj;
        public RectTransform rect;

        public Vector2 position;
        public Vector2 velocity;

        public float life;
        /// <summary>
        /// Starting life, used as the divisor for fading and shrinking.
        /// </summary>
        public float maxLife;

        public float size;

        public Color color;
    }
}
