// Stand-in for the Unity engine's services: time, input, application, screen, PlayerPrefs (kept in a file),
// Debug (standard error), scenes, audio and vibration (one line on standard error each), animator, camera,
// canvas, sprites and textures, and the script attributes. No rendering and no device.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double last;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void Tick()
        {
            double now = clock.Elapsed.TotalSeconds;
            deltaTime = (float)Math.Min(now - last, 1.0 / 3);
            last = now;
            time += deltaTime;
        }

        internal static void Restart() { deltaTime = 0; time = 0; last = clock.Elapsed.TotalSeconds; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        /// <summary>Host input: the key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void PressMouseButton(int button) => buttonsDown.Add(button);
        internal static void Clear() { keysDown.Clear(); buttonsDown.Clear(); }
    }

    public static class Application
    {
        public static void Quit() { Console.Error.WriteLine("quit"); Runtime.QuitRequested = true; }
        /// <summary>
        /// Unity opens the address in the system browser; this stub only writes it to standard
        /// error.
        /// </summary>
        public static void OpenURL(string url) => Console.Error.WriteLine("open: " + url);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed here, while Unity reports the size of the actual screen or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.Error.WriteLine("vibrate");
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        /// <summary>The file that keeps the values; the host may point it elsewhere.</summary>
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity-standin", "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line[..tab])] = Uri.UnescapeDataString(line[(tab + 1)..]);
                    }
                return values;
            }
        }

        /// <summary>Forgets what was read, so the next read comes from the file again (a restart).</summary>
        public static void Reload() => values = null;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        /// <summary>
        /// Every SetString writes the whole file at once here, while Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value ?? "")));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void Log(object message, Object context) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Console.Error.WriteLine("exception: " + e);
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Runtime.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Runtime.ActiveScene };
    }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>No device: a sound is one line on standard error, none while the listener is muted.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && AudioListener.volume > 0) Console.Error.WriteLine("sound: " + clip.name);
        }
        public void Stop() { }
    }

    /// <summary>
    /// Keeps its enabled flag; no clip plays. An Animation Event of its clip, where the scene sets one:
    /// eventFunction is called on the object's scripts eventTime seconds after the object becomes active.
    /// </summary>
    public class Animator : Behaviour
    {
        public string eventFunction;
        public float eventTime;
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() => UI.LayoutRebuilder.RebuildAll();
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public enum TextureFormat { RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture2D : Object
    {
        public int width, height;
        public FilterMode filterMode;
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; pixels = new Color[width * height];
        }
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// Pivot and pixelsPerUnit are ignored here, while Unity keeps them on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect, name = "sprite" };
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
    }
}
