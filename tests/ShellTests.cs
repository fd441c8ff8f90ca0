// Start, Loading, Login and the lobby's first screen, through the host's scenes and the server stand-in.
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    public class ShellTests
    {
        [Fact]
        public void IntroFadesTheLogoInAndATapSkipsToLoading()
        {
            // Booting straight into Intro skips Loading, so the logo's fade is the first thing
            // shown.
            using var s = new Session(firstScene: "Intro");
            s.Wait(1.6);
            // After 1.6 s the logo's alpha must read 0 point something, part-way through its
            // fade-in. The pattern allows any lines between the scene line and the logo line.
            Assert.Matches(@"scene Intro\n(.|\n)*Logo: image logo, alpha 0\.\d", s.Show());
            s.Do("tap");
            // The clock starts at the tap, so reaching Loading in under 2 s shows that the tap cut
            // the fade and hold short.
            var clock = Stopwatch.StartNew();
            s.WaitFor("scene Loading", 5);
            Assert.True(clock.Elapsed.TotalSeconds < 2, "the tap skips the logo and its 3 s hold");
        }

        [Fact]
        public void LoadingFillsTheBarFromTheServersSettingsThenLogin()
        {
            using var s = new Session();
            bool full = false;
            // Polling every 0.05 s samples the bar during Loading. The full flag remembers whether
            // any sample showed the slider at exactly 1, because the bar is gone once Login
            // appears.
            while (!s.Show().Contains("scene Login"))
            {
                full |= s.Show().Contains("progressBar: slider 1\n");
                s.Wait(0.05);
            }
            Assert.True(full, "the bar reached 100%");
            // The login URL is built from the same server address that Loading read its settings
            // from.
            Assert.Equal(s.Url + "/room_login", gameData.loginURL);
        }

        [Fact]
        public void LoadingWithoutServerShowsTheErrorPanelAfterFiveTries()
        {
            // With no server started, every request from Loading fails. Taking more than 4 s
            // before the panel appears matches five tries one second apart, and the Connecting
            // text must be gone by then.
            using var s = new Session(withServer: false);
            var clock = Stopwatch.StartNew();
            var shown = s.WaitFor("errorPanel: image errorPanel", 12);
            Assert.True(clock.Elapsed.TotalSeconds > 4, "five tries, one second apart");
            Assert.DoesNotContain("Connecting", shown);
        }

        [Fact]
        public void LoginOpensTheLobbyWithTheNameAndTheServersBalance()
        {
            using var s = new Session();
            var lobby = s.LogIn("player1", "pass1");
            Assert.Contains("playerNameTxt: \"player1\"", lobby);
            // The lobby prints the server's balance without decimals, unlike the game scenes.
            Assert.Contains("playerBalanceTxt: \"10000\"", lobby);
        }

        [Fact]
        public void LoginRefusalsShowTheServersMessageAndTheButtonWorksAgain()
        {
            using var s = new Session();
            s.WaitFor("scene Login");
            s.Do("type playerNameInput player2", "type passwordInput wrong", "click loginBtn");
            // After a refusal the server's own message is shown, and the login button must be
            // interactable again.
            var shown = s.WaitFor("msgText: \"Invalid username or password\"");
            Assert.DoesNotContain("loginBtn: image loginBtn, not interactable", shown);
            // The empty name is refused without reaching the server. The password field keeps
            // pass2, so the third try only needs the name typed.
            s.Do("type playerNameInput ", "type passwordInput pass2", "click loginBtn");
            s.WaitFor("msgText: \"Please enter username and password\"");
            s.Do("type playerNameInput player2", "click loginBtn");
            s.WaitFor("scene Lobby");
        }

        [Fact]
        public void RememberMeRefillsBothFieldsAfterARestartAndOffLeavesThemEmpty()
        {
            // With remember on, name and password go into the PlayerPrefs file that Restart reads
            // back. Turning it off before the next login leaves both empty after the following
            // restart.
            using var s = new Session();
            s.WaitFor("scene Login");
            s.Do("click rememberToggleBtn");
            s.LogIn("player3", "pass3");
            s.Restart();
            var login = s.WaitFor("scene Login");
            Assert.Contains("playerNameInput: input \"player3\"", login);
            Assert.Contains("passwordInput: input \"pass3\"", login);
            Assert.Contains("rememberToggleBtn: toggle on", login);
            s.Do("click rememberToggleBtn", "click loginBtn");
            s.WaitFor("scene Lobby");
            s.Restart();
            login = s.WaitFor("scene Login");
            Assert.Contains("playerNameInput: input \"\"", login);
            Assert.Contains("rememberToggleBtn: toggle off", login);
        }

        [Fact]
        public void ANewSettingsVersionOffersTheDownloadThatOpensTheBuildAndQuits()
        {
            using var s = new Session(new ServerOptions { Version = "2.0" });
            s.WaitFor("scene Login");
            s.Do("type playerNameInput player1", "type passwordInput pass1", "click loginBtn");
            s.WaitFor("downloadWindow/downloadBtn");
            s.Do("click downloadBtn");
            // Opening the build's address is logged on standard error as "open: " followed by the
            // URL.
            Assert.Contains("open: " + s.Url + "/build", s.Errors);
            // About 2.5 s later the program has quit while the scene is still Login.
            s.Wait(2.5);
            Assert.True(Player.Quit);
            Assert.Contains("scene Login", s.Show());
        }

        [Fact]
        public void LobbyFetchesThePlayerAndShowsTheOfferedGamesAndAMovingBulletin()
        {
            using var s = new Session();
            var lobby = s.LogIn("player4", "pass4");
            Assert.Equal("player4", gameData.playerId);
            // The backreference keeps only objects whose image has the object's own name, and
            // group 2 captures a "not interactable" suffix. Eleven matches, each with group 2
            // empty, means every offered game is enabled.
            var buttons = Regex.Matches(lobby, @"/(Btn_\w+): image \1(, not interactable)?\n").ToList();
            Assert.Equal(11, buttons.Count);
            Assert.All(buttons, b => Assert.Empty(b.Groups[2].Value));
            Assert.DoesNotContain("Btn_duskadam", lobby);
            Assert.Matches("bulletinText: \".+\"", lobby);
            // The bulletin's x position must drop by more than 50 in half a second.
            float x = Player.Find("bulletinText").transform.localPosition.x;
            s.Wait(0.5);
            Assert.True(Player.Find("bulletinText").transform.localPosition.x < x - 50, "the bulletin moves left");
        }
    }
}
