// The lobby's menu jobs: submenu, password change, logout, exit, sound and vibration, the game row, models,
// the back key and the lobby's refusals.
using System;
using GameHost;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test starts its own Session with default options unless noted, so changes such as a new
    /// password stay inside that test.
    /// </summary>
    public class LobbyMenuTests
    {
        [Fact]
        public void TheMenuOpensAndTheBlockerClosesIt()
        {
            using var s = new Session();
            s.LogIn("player1", "pass1");
            s.Do("click menuBtn");
            // The open submenu lists logoutBtn, and once the blocker is clicked no submenu path
            // shows.
            Assert.Contains("subMenu/logoutBtn", s.Show());
            s.Do("click subMenuBlocker");
            Assert.DoesNotContain("subMenu/", s.Show());
        }

        [Fact]
        public void ThePasswordChangeIsCheckedAndOnlyTheNewPasswordLogsInAfterLogout()
        {
            using var s = new Session();
            s.LogIn("player5", "pass5");
            // The three refusals come in order: empty fields, then a wrong current password, then
            // a confirmation that does not match.
            s.Do("click menuBtn", "click passwordBtn", "click changeBtn");
            s.WaitFor("passwordMsgTxt: \"All fields are required!\"");
            s.Do("type oldPasswordTxt nope", "type newPasswordTxt new5", "type confirmPasswordTxt new5", "click changeBtn");
            s.WaitFor("passwordMsgTxt: \"Current password is wrong\"");
            s.Do("type oldPasswordTxt pass5", "type confirmPasswordTxt other", "click changeBtn");
            s.WaitFor("passwordMsgTxt: \"New passwords are empty or do not match\"");
            s.Do("type confirmPasswordTxt new5", "click changeBtn");
            s.WaitFor("passwordMsgTxt: \"Password Changed Successfully\"");
            // After the change the old password is refused at login and only new5 reaches the
            // lobby.
            s.Do("click cancelBtn", "click menuBtn", "click logoutBtn");
            s.WaitFor("scene Login");
            s.Do("type playerNameInput player5", "type passwordInput pass5", "click loginBtn");
            s.WaitFor("msgText: \"Invalid username or password\"");
            s.Do("type passwordInput new5", "click loginBtn");
            s.WaitFor("scene Lobby");
        }

        [Fact]
        public void LogoutReturnsToLoginAndEndsTheKey()
        {
            using var s = new Session();
            s.LogIn("player1", "pass1");
            // The key is saved before logout so the server can still be asked about it afterwards;
            // "expired" shows that the logout ended it.
            string key = gameData.gameKey;
            s.Do("click menuBtn", "click logoutBtn");
            s.WaitFor("scene Login");
            Assert.Contains("\"expired\"", s.Post("/player_details", key));
        }

        [Fact]
        public void ExitSendsTheLogoutThenEndsTheProgram()
        {
            using var s = new Session();
            s.LogIn("player1", "pass1");
            string key = gameData.gameKey;
            // Exit sets Player.Quit and also ends the key, so the logout goes out before the
            // program stops.
            s.Do("click menuBtn", "click exitBtn");
            s.Wait(1);
            Assert.True(Player.Quit);
            Assert.Contains("\"expired\"", s.Post("/player_details", key));
        }

        [Fact]
        public void TheSoundToggleSilencesEverySoundUntilTurnedOnAgain()
        {
            using var s = new Session();
            s.LogIn("player2", "pass2");
            s.Do("click menuBtn", "click soundToggle");
            Assert.Contains("soundToggle: toggle off", s.Show());
            // Turning sound off sets the global AudioListener volume to 0.
            Assert.Equal(0, AudioListener.volume);
            s.Do("click logoutBtn");
            // Only the log written after this point is searched, so no sound logged during the
            // second login means the setting outlasted the logout.
            int before = s.Errors.Length;
            s.LogIn("player2", "pass2");
            Assert.DoesNotContain("sound:", s.Errors.Substring(before));
            s.Do("click menuBtn", "click soundToggle", "click logoutBtn");
            before = s.Errors.Length;
            s.LogIn("player2", "pass2");
            // With sound back on, the lobby's welcomeSound is logged again on login.
            Assert.Contains("sound: welcomeSound", s.Errors.Substring(before));
        }

        [Fact]
        public void TheVibrationToggleTurnsVibrationOffAndOn()
        {
            using var s = new Session();
            s.LogIn("player2", "pass2");
            s.Do("click menuBtn", "click vibrationToggle");
            // One click turns vibration off and a second click turns it back on.
            Assert.False(gameData.VibrationOn);
            s.Do("click vibrationToggle");
            Assert.True(gameData.VibrationOn);
        }

        [Fact]
        public void TheArrowsScrollTheGameRowAndHideAtItsEnds()
        {
            using var s = new Session();
            s.LogIn("player3", "pass3");
            // The row starts at its left end, and two right steps of 0.6 s each reach its right
            // end, where the right arrow hides.
            s.Wait(0.3);
            var lobby = s.Show();
            Assert.Contains("rightArrow", lobby);
            Assert.DoesNotContain("leftArrow", lobby);
            s.Do("click rightArrow");
            s.Wait(0.6);
            Assert.Contains("leftArrow", s.Show());
            Assert.Contains("rightArrow", s.Show());
            s.Do("click rightArrow");
            s.Wait(0.6);
            Assert.DoesNotContain("rightArrow", s.Show());
            s.Do("click leftArrow");
            s.Wait(0.6);
            s.Do("click leftArrow");
            s.Wait(0.6);
            Assert.DoesNotContain("leftArrow", s.Show());
        }

        [Fact]
        public void TheWeekdaysModelShowsAndTheButtonShowsTheNext()
        {
            using var s = new Session();
            var lobby = s.LogIn("player3", "pass3");
            // DayOfWeek counts from Sunday as 0; adding 6 mod 7 makes Monday 0 and Sunday 6, so a
            // Tuesday (2) expects Girl1.
            int today = ((int)DateTime.Now.DayOfWeek + 6) % 7;
            Assert.Contains($"Girl{today}: image", lobby);
            s.Do("click changeModelBtn");
            // The button moves to the next model, wrapping from Girl6 to Girl0.
            Assert.Contains($"Girl{(today + 1) % 7}: image", s.Show());
            Assert.DoesNotContain($"Girl{today}: image", s.Show());
        }

        [Fact]
        public void TheBackKeyEndsTheProgramInLoginAndInTheLobby()
        {
            using var s = new Session();
            s.WaitFor("scene Login");
            s.Do("key escape");
            Assert.True(Player.Quit);
            // Restart brings the program back after the quit, so the same check can run from the
            // lobby.
            s.Restart();
            s.LogIn("player4", "pass4");
            s.Do("key escape");
            Assert.True(Player.Quit);
        }

        [Fact]
        public void AnExpiredKeySendsTheLobbyToLoginAndMaintenanceKeepsItOpen()
        {
            using (var s = new Session())
            {
                s.LogIn("player6", "pass6");
                // With the key ended, reloading the Lobby scene sends the player to Login.
                s.Post("/player_out", gameData.gameKey);
                SceneManager.LoadScene("Lobby");
                s.WaitFor("scene Login");
            }
            // In maintenance the login still reaches the lobby and shows the server's message, but
            // no game buttons appear and the lobby stays open a second later.
            using (var s = new Session(new ServerOptions { Maintenance = true }))
            {
                s.WaitFor("scene Login");
                s.Do("type playerNameInput player6", "type passwordInput pass6", "click loginBtn");
                var lobby = s.WaitFor("Server is under maintanance");
                s.Wait(1);
                Assert.Contains("scene Lobby", s.Show());
                Assert.DoesNotContain("Btn_", lobby);
            }
        }
    }
}
