/*
 * Keeps a countdown to the next draw, based on server timestamps. One instance persists across
 * scenes. SyncClock stores the server time and the draw time, and each Update works out the whole
 * seconds left and raises OnSecondChanged when that number changes.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static TimeManager Instance;

    private long serverTime;
    private long nextDrawTime;
    private float clientSyncTime;

    public int currentSecond;
    private int previousSecond = -1;

    public event System.Action<int> OnSecondChanged;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void SyncClock(long serverUnixTime, long nextDrawUnixTime, float networkDelay = 0)
    {
        // The delay is floored to whole seconds, so 1.4 adds 1 and 0.8 adds 0.
        serverTime = serverUnixTime + Mathf.FloorToInt(networkDelay);
        nextDrawTime = nextDrawUnixTime;
        clientSyncTime = Time.realtimeSinceStartup;

        // Makes the next Update raise the event even if the count has not changed.
        previousSecond = -1;
    }

    public float RemainingTime
    {
        get
        {
            float passed = Time.realtimeSinceStartup - clientSyncTime;
            // Example: server time 1000, draw at 1060 and 12.3 s since the sync give 47.7; the
            // result never goes below 0.
            return Mathf.Max(0, (nextDrawTime - serverTime) - passed);
        }
    }

    void Update()
    {
        // Rounded up, so 47.7 shows as 48, and 0 appears only when the time has run out.
        currentSecond = Mathf.CeilToInt(RemainingTime);

        if (currentSecond != previousSecond)
        {
            previousSecond = currentSecond;
            OnSecondChanged?.Invoke(currentSecond);
        }
    }
}
