// Fun Target Green (scene GreenFuntarget, G-21) through the host and the server stand-in's take-game rounds.
// Seeded servers draw known rounds: round 1 is the round running when the server starts.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test builds its own Session in a using declaration, so it is disposed when the test
    /// ends, and drives the game only through lobby clicks and the text that Show and WaitFor
    /// return.
    /// </summary>
    public class FunTargetGreenTests
    {
        /// <summary>
        /// The password is "pass" plus the player name's last character, so "player1" logs in with
        /// "pass1". The method returns once "Minimum Bet Is 1" shows, which is the point where the
        /// table takes chips; the caller owns and disposes the session.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click Btn_funtargetGreen");
            s.WaitFor("msgTxt: \"Minimum Bet Is 1\"");
            return s;
        }

        /// <summary>
        /// Selects Chip10 and clicks Bet0 through Bet9 once each, so ten spots hold 10 apiece and
        /// 100 is staked in all.
        /// </summary>
        static void BetOnEverySpot(Session s)
        {
            s.Do("click Chip10");
            for (int i = 0; i < 10; i++) s.Do("click Bet" + i);
        }

        [Fact]
        public void ChipsSpotsClearDoubleAndHoldFollowTheTableRulesAndAnExpiredKeyGoesToLogin()
        {
            // Default options with no seed, so only the table's handling of chips is checked here
            // and no round result is relied on.
            using var s = Enter(new ServerOptions(), "player1");
            Assert.Contains("Chip1/chipGlow", s.Show());
            // Two left clicks add 10 each and the right click takes one chip back: 10 + 10 - 10
            // leaves 10 on Bet3, and 10000 - 10 gives the 9990 balance.
            s.Do("click Chip10", "click Bet3", "click Bet3", "click Bet3 right");
            var shown = s.Show();
            Assert.Contains("Chip10/chipGlow", shown);
            Assert.DoesNotContain("Chip1/chipGlow", shown);
            Assert.Contains("Bet3/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            // A one-second hold keeps placing Chip10, so the stake must come out between 30 and
            // 80.
            s.Do("hold Bet4 1");
            int held = int.Parse(Player.Find("Bet4/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // Doubling acts on every staked spot: Bet3 goes from 10 to 20 and Bet4 to twice the
            // held amount.
            s.Do("click DblButton");
            shown = s.Show();
            Assert.Contains("Bet3/valTxt: \"20\"", shown);
            Assert.Contains($"Bet4/valTxt: \"{2 * held}\"", shown);
            // With Chip0 selected, a click on a staked spot leaves it with no value text at all.
            s.Do("click Chip0", "click Bet3");
            Assert.DoesNotContain("Bet3/valTxt", s.Show());
            // Clear hands every stake back, restoring the full 10000, and leaves the button
            // disabled while the table is empty.
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            Assert.Contains("ClearButton: image ClearButton, not interactable", shown);
            // A second pointer on a held spot takes over its hold, so the one release ends the repeat.
            s.HoldWithASecondPointer(1, "Bet6");
            // The value is read right after the release, then checked again a second later; an
            // unchanged number proves the repeat stopped.
            int pressed = int.Parse(Session.Text("Bet6/valTxt"));
            Assert.InRange(pressed, 3, 8);
            s.Wait(1);
            Assert.Contains($"Bet6/valTxt: \"{pressed}\"", s.Show());
            s.Do("click ClearButton");
            // Holding Chip1000 for 1.5 s and then clicking once more still leaves 5000 on Bet5, so
            // the extra chip is refused at the spot's limit.
            s.Do("click Chip1000", "hold Bet5 1.5", "click Bet5");
            Assert.Contains("Bet5/valTxt: \"5000\"", s.Show());

            // Ending the key on the server makes the next bet request fail, and the host answers
            // by loading the Login scene.
            s.Post("/player_out", gameData.gameKey);
            s.Do("click BetButton");
            s.WaitFor("scene Login");
        }

        [Fact]
        public void ARoundWonOnEverySpotSpinsPaysTheBonusVibratesOnlyWhenOnAndTakeAndRepeatWork()
        {
            // Seed 2: round 1 draws 1 with bonus 4, round 2 draws 1 with bonus 1.
            using var s = new Session(new ServerOptions { Round = 30, Seed = 2 });
            // The menu's vibration toggle is flipped before the game is entered, so this first win
            // must not log "vibrate".
            s.LogIn("player2", "pass2");
            s.Do("click menuBtn", "click vibrationToggle", "click subMenuBlocker", "click Btn_funtargetGreen");
            s.WaitFor("msgTxt: \"Minimum Bet Is 1\"");
            BetOnEverySpot(s);
            s.Do("click BetButton");
            s.WaitFor("msgTxt: \"Bet Accepted\"");
            var won = s.WaitFor("msgTxt: \"Congratulation!!! You Win.\"", 40);
            Assert.Contains("winNumberBoard: image winNumber1", won);
            Assert.Contains("History0/winNoTxt: \"1\"", won);
            Assert.Contains("History0/bonusTxt: \"4x\"", won);
            Assert.Contains("Bet1/highlight: image highlight", won);
            // The numbers fit stake × 9 × bonus: 10 × 9 × 4 = 360 on spot 1.
            Assert.Contains("totalWinTxt: \"360.00\"", won);
            Assert.Contains("coinAnimImg: image coinAnimImg", won);
            s.WaitFor("bonusPopup/popup/bonusTxt: \"4X\"");
            Assert.DoesNotContain("vibrate", s.Errors);

            s.Do("click TakeButton");
            // The 9900 left after staking 100, plus the 360 taken, gives 10260.
            s.WaitFor("balanceTxt: \"10260.00\"");
            s.WaitFor("msgTxt: \"Minimum Bet Is 1\""); // the claim's reply has come: betting reopens
            // Prev re-places the previous round's bets, so each spot, Bet9 included, shows 10
            // again.
            s.Do("click PrevButton");
            Assert.Contains("Bet9/valTxt: \"10\"", s.Show());
            s.Do("click BetButton");
            s.WaitFor("msgTxt: \"Bet Accepted\"");
            // The win's highlight and coin fall are over by then (their clips' events, 5 s and 2 s).
            var next = s.WaitFor("timerTxt: \"15\"");
            Assert.DoesNotContain("highlight", next);
            Assert.DoesNotContain("coinAnimImg", next);

            // Leaving and re-entering with the toggle flipped back keeps the bet already sent:
            // Bet0 still shows 10. Round 2 wins on 1 again, and this time "vibrate" is logged.
            s.Do("click exitBtn");
            s.WaitFor("Btn_funtargetGreen: image");
            s.Do("click menuBtn", "click vibrationToggle", "click subMenuBlocker", "click Btn_funtargetGreen");
            var back = s.WaitFor("msgTxt: \"Bet Accepted\"");
            Assert.Contains("Bet0/valTxt: \"10\"", back);
            s.WaitFor("msgTxt: \"Congratulation!!! You Win.\"", 40);
            Assert.Contains("vibrate", s.Errors);
        }

        [Fact]
        public void AnUnsentBetGoesOutAtTenTheTableClosesALostRoundClearsAndPrevRepeatsIt()
        {
            // Seed 3: round 1 draws 8.
            using var s = Enter(new ServerOptions { Round = 30, Seed = 3 }, "player3");
            // Nothing is pressed to send this bet; once the clock starts blinking, the bet goes
            // out by itself within 10 s.
            s.Do("click Chip10", "click Bet3");
            s.WaitFor("clockBaseBlink: image clockBaseBlink", 30);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 10);
            // After the bet is sent, new clicks on spots are refused.
            s.Do("click Bet7");
            Assert.DoesNotContain("Bet7/valTxt", s.Show());
            // The spin ends with more than 11 s of the next round left, so betting reopens at once.
            var lost = s.WaitFor("History0/winNoTxt: \"8\"", 30);
            Assert.Contains("winNumberBoard: image winNumber8", lost);
            Assert.Contains("msgTxt: \"Minimum Bet Is 1\"", lost);
            Assert.DoesNotContain("Bet3/valTxt", lost);
            // The lost stake stays gone: 10000 - 10 = 9990.
            Assert.Contains("balanceTxt: \"9990.00\"", lost);
            // Prev charges the stake again (9990 - 10 = 9980), and the repeated bet also goes out
            // on its own before the window closes.
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("Bet3/valTxt: \"10\"", again);
            Assert.Contains("balanceTxt: \"9980.00\"", again);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 25);
            Assert.Equal(5, s.FailedWinRequestsWithoutTheServer()); // maxRetryCount tries, a second apart
        }

        [Fact]
        public void TheExitButtonTheBackKeyAndAPauseReturnToTheLobby()
        {
            // Each of the three exits (the button, the escape key, and pause then resume) must
            // land back in the lobby, and the lobby's game button showing marks that it has
            // loaded.
            using var s = Enter(new ServerOptions(), "player4");
            s.Do("click exitBtn");
            s.WaitFor("Btn_funtargetGreen: image");
            s.Do("click Btn_funtargetGreen");
            s.WaitFor("scene GreenFuntarget");
            s.Do("key escape");
            s.WaitFor("Btn_funtargetGreen: image");
            s.Do("click Btn_funtargetGreen");
            s.WaitFor("scene GreenFuntarget");
            s.Do("pause", "resume");
            s.WaitFor("scene Lobby");
        }
    }
}
