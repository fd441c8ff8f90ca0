// One run of the program for a test: the server stand-in on a free loopback port, the host's scenes, the
// typed commands, and what the program wrote to standard error.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameHost;
using Microsoft.AspNetCore.Builder;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    sealed class Session : IDisposable
    {
        static readonly string Prefs = Path.Combine(Path.GetTempPath(), $"standin-tests-playerprefs-{Environment.ProcessId}.txt");
        static readonly TextWriter OriginalError = Console.Error;
        readonly WebApplication server;
        readonly StringWriter errors = new StringWriter();
        public readonly string Url;

        public Session(ServerOptions options = null, string firstScene = "Loading", bool withServer = true)
        {
            options ??= new ServerOptions();
            options.Port = FreePort();
            Url = $"http://127.0.0.1:{options.Port}";
            if (withServer) server = GameServer.Start(options);
            File.Delete(Prefs);
            PlayerPrefs.FilePath = Prefs;
            AudioListener.volume = 1;
            gameData.SoundOn = gameData.VibrationOn = true;
            Console.SetError(TextWriter.Synchronized(errors));
            Player.Boot(Url, firstScene);
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>What the program wrote to standard error so far (logs, sound, vibrate, open).</summary>
        public string Errors => errors.ToString();

        public string Do(params string[] commands)
        {
            string output = "";
            foreach (var c in commands) output += Player.Execute(c);
            return output;
        }

        public string Show() => Player.Show();
        public void Wait(double seconds) => Player.Wait(seconds);

        /// <summary>Runs the program until `show` contains the text; fails with the last screen otherwise.</summary>
        public string WaitFor(string text, double seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            string shown;
            while (!(shown = Show()).Contains(text))
            {
                if (clock.Elapsed.TotalSeconds > seconds) Assert.Fail($"'{text}' not shown within {seconds} s:\n{shown}");
                Player.Wait(0.1);
            }
            return shown;
        }

        /// <summary>The program starts again (PlayerPrefs read back from their file).</summary>
        public void Restart() => Player.Boot(Url, "Loading");

        public string LogIn(string name, string password)
        {
            WaitFor("scene Login");
            Do($"type playerNameInput {name}", $"type passwordInput {password}", "click loginBtn");
            return WaitFor("Btn_funtargetGreen");
        }

        /// <summary>Taps a lobby button that lobby.cs's own list hides: its onClick listener, as lobby.cs added it.</summary>
        public void OpenHidden(string button)
        {
            var b = Runtime.Objects.First(o => o.name == button).GetComponent<Button>();
            Runtime.OnMainThread(b.onClick.Invoke);
            Player.Frame();
        }

        /// <summary>A hold with a second pointer (another finger or mouse button): each object gets two pointer downs, then
        /// one release after `seconds`, through the handlers that `click` and `hold` call.</summary>
        public void HoldWithASecondPointer(double seconds, params string[] names)
        {
            var targets = names.Select(Player.Find).ToArray();
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            Runtime.OnMainThread(() =>
            {
                foreach (var t in targets)
                    foreach (var h in t.GetComponents<IPointerDownHandler>()) { h.OnPointerDown(data); h.OnPointerDown(data); }
            });
            Wait(seconds);
            Runtime.OnMainThread(() =>
            {
                foreach (var t in targets)
                {
                    foreach (var h in t.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                    foreach (var h in t.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
                }
            });
            Player.Frame();
        }

        /// <summary>The server goes away before the round's win is asked for: how often the win request fails before the
        /// game gives up and goes to the lobby.</summary>
        public int FailedWinRequestsWithoutTheServer()
        {
            StopServer();
            int from = Errors.Length;
            WaitFor("scene Lobby", 20);
            return System.Text.RegularExpressions.Regex.Matches(Errors[from..], "Unknown Request Error").Count;
        }

        /// <summary>The text of the label NAME.</summary>
        public static string Text(string name) => Player.Find(name).GetComponent<TMPro.TMP_Text>().text;

        /// <summary>A request to the server stand-in as the program makes it, with the given key.</summary>
        public string Post(string path, string key)
        {
            using var client = new System.Net.Http.HttpClient();
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, Url + path) { Content = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>()) };
            request.Headers.Add("Authorization", "Bearer " + key);
            return client.Send(request).Content.ReadAsStringAsync().Result;
        }

        /// <summary>The server stand-in goes away (its sockets drop).</summary>
        public void StopServer() => server.StopAsync().Wait();

        public void Dispose()
        {
            server?.StopAsync().Wait();
            Console.SetError(OriginalError);
        }
    }
}
