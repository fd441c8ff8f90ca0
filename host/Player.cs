// The player: runs the engine stand-in's frames at about 60 a second and carries out the typed commands
// (show, type, click, hold, key, tap, pause, resume, wait, quit) as a person at the device would.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    public static class Player
    {
        static readonly Stopwatch pace = Stopwatch.StartNew();

        /// <summary>Starts the program afresh at the Intro scene against the given server.</summary>
        public static void Boot(string serverUrl, string firstScene = "Intro")
        {
            Runtime.Reset();
            PlayerPrefs.Reload();
            Scenes.ServerUrl = serverUrl.TrimEnd('/');
            Scenes.Register();
            Runtime.LoadFirstScene(firstScene);
            Frame();
        }

        public static bool Quit => Runtime.QuitRequested;

        /// <summary>One frame, paced to about 60 a second; a scene just loaded also runs its first frame, as nobody sees it before.</summary>
        public static void Frame()
        {
            int loads = Runtime.SceneLoads;
            Runtime.RunFrame();
            // A scene load during RunFrame changes SceneLoads. The second RunFrame then gives the
            // new scene its first frame before any sleep, so a following show sees it set up.
            if (Runtime.SceneLoads != loads) Runtime.RunFrame();
            // Sleeps only the unused part of a 16 ms budget. A frame that took 20 ms gets no sleep
            // and no catch-up, so slow frames bring the rate below 60.
            int rest = 16 - (int)pace.ElapsedMilliseconds;
            if (rest > 0) Thread.Sleep(rest);
            // Restarts after the sleep, so the next budget counts from the end of this frame,
            // sleep included.
            pace.Restart();
        }

        public static void Wait(double seconds)
        {
            // Counts real elapsed time, not frames: 0.5 seconds is about 30 frames at the 16 ms
            // pace, fewer when frames run long. It stops early once quit is requested.
            var until = Stopwatch.StartNew();
            while (until.Elapsed.TotalSeconds < seconds && !Quit) Frame();
        }

        /// <summary>Carries out one typed command; returns what it prints (show, or a complaint).</summary>
        public static string Execute(string line)
        {
            // An exception that reaches here is logged and yields an empty print, so a bad
            // command, such as wait with no number, does not end the session.
            try { string printed = ""; Runtime.OnMainThread(() => printed = Run(line)); return printed; }
            catch (Exception e) { UnityEngine.Debug.LogException(e); return ""; } // as Unity's event system logs a handler's exception
        }

        static string Run(string line)
        {
            // Splits into at most three words so the text of type keeps its spaces: "type Name
            // hello world" gives Arg(2) "hello world".
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            string Arg(int i) => words.Length > i ? words[i] : "";
            switch (words[0])
            {
                case "show": return Show();
                case "type":
                    var input = Find(Arg(1))?.GetComponent<TMP_InputField>();
                    if (input == null) return $"no input field '{Arg(1)}'\n";
                    // onSelect fires before the text is set, as focusing the field would before
                    // typing.
                    input.onSelect.Invoke(input.text);
                    input.text = Arg(2);
                    break;
                case "click":
                    var target = Find(Arg(1));
                    if (target == null) return $"no active object '{Arg(1)}'\n";
                    // Any second word other than "right" presses the left button.
                    Press(target, Arg(2) == "right" ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left, 0);
                    break;
                case "hold":
                    var held = Find(Arg(1));
                    if (held == null) return $"no active object '{Arg(1)}'\n";
                    Press(held, PointerEventData.InputButton.Left, double.Parse(Arg(2), CultureInfo.InvariantCulture));
                    break;
                case "key":
                    if (Arg(1) != "escape") return $"unknown key '{Arg(1)}'\n";
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "tap": Input.PressMouseButton(0); break;
                case "pause": Runtime.ApplicationPause(true); break;
                case "resume": Runtime.ApplicationPause(false); break;
                // Wait has already run its own frames, so it skips the extra frame below.
                case "wait": Wait(double.Parse(Arg(1), CultureInfo.InvariantCulture)); return "";
                case "quit": Application.Quit(); return "";
                default: return $"unknown command '{words[0]}'\n";
            }
            // Every other command is followed by one frame, so its effect shows before the next
            // command.
            Frame();
            return "";
        }

        static void Press(GameObject target, PointerEventData.InputButton button, double seconds)
        {
            var data = new PointerEventData(EventSystem.current) { button = button };
            // Runs down, an optional hold with frames running, up, then click, as for a pointer
            // released over the same object, so a hold still ends in a click. Every handler on the
            // object gets the same event data.
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            if (seconds > 0) Wait(seconds);
            foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }

        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>An active object by name, or by the end of its path ("Parent/Child").</summary>
        public static GameObject Find(string name) =>
            Runtime.Objects.FirstOrDefault(o => o.activeInHierarchy && (o.name == name || PathOf(o.transform).EndsWith("/" + name)));

        public static string Show()
        {
            var text = new StringBuilder("scene " + Runtime.ActiveScene + "\n");
            foreach (var o in Runtime.Objects.Where(o => o.activeInHierarchy && o.transform.parent == null).ToList())
                Describe(o.transform, text);
            return text.ToString();
        }

        static void Describe(Transform t, StringBuilder text)
        {
            var parts = new System.Collections.Generic.List<string>();
            var go = t.gameObject;
            string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
            foreach (var c in go.GetComponents<Component>())
                switch (c)
                {
                    case TMP_Text label when label.enabled && !string.IsNullOrEmpty(label.text): parts.Add($"\"{label.text}\""); break;
                    case TMP_InputField field: parts.Add($"input \"{field.text}\""); break;
                    case Toggle toggle: parts.Add(toggle.isOn ? "toggle on" : "toggle off"); break;
                    case Slider slider: parts.Add("slider " + F(slider.value)); break;
                    // A button is listed only when it cannot be pressed, so a normal button adds
                    // nothing.
                    case Button b when !b.interactable || !b.enabled: parts.Add("not interactable"); break;
                    case Image image when image.enabled && image.sprite != null: parts.Add("image " + image.sprite.name); break;
                    case CanvasGroup group when group.alpha < 1: parts.Add("alpha " + F(group.alpha)); break;
                }
            // Euler z reads in 0..360, so -5 degrees shows as 355. Within 0.01 degree of zero
            // counts as unrotated.
            float z = t.localEulerAngles.z;
            if (z > 0.01f && z < 359.99f) parts.Add("rotation " + F(z));
            // An object with nothing to report prints no line, but its children are still walked.
            if (parts.Count > 0) text.Append(PathOf(t)).Append(": ").Append(string.Join(", ", parts)).Append('\n');
            foreach (Transform child in t)
                if (child.gameObject.activeSelf) Describe(child, text);
        }
    }
}
