// Titli Sorat (scene TitliSorat, G-10) through the host and the server stand-in's take-game rounds, entered
// through the lobby button that lobby.cs's list hides. Seed 2: round 1 draws 1 with bonus 4, round 2 draws 1.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    public class TitliSoratTests
    {
        /// <summary>
        /// This game is entered through its hidden lobby button. The "MINIMUM BET IS 2" message
        /// marks betting as open.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.OpenHidden("Btn_titlisorat");
            s.WaitFor("msgTxt: \"MINIMUM BET IS 2\"");
            return s;
        }

        [Fact]
        public void ChipsSpotsClearDoubleAndHoldFollowTheTableRulesExitAndBackKeyLeaveAndAnExpiredKeyGoesToLogin()
        {
            using var s = Enter(new ServerOptions(), "player1");
            // Chip2 is the chip chosen on entry.
            Assert.Contains("Chip2/glow", s.Show());
            s.Do("click Chip10", "click Bet3", "click Bet3", "click Bet3 right");
            var shown = s.Show();
            Assert.Contains("Chip10/glow", shown);
            Assert.DoesNotContain("Chip2/glow", shown);
            Assert.Contains("Bet3/valTxt: \"10\"", shown);
            // Balances here are shown without decimals.
            Assert.Contains("balanceTxt: \"9990\"", shown);
            s.Do("hold Bet4 1");
            int held = int.Parse(Player.Find("Bet4/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // DblButton doubles every spot: Bet3 goes to 20 and Bet4 to twice its held value.
            s.Do("click DblButton");
            shown = s.Show();
            Assert.Contains("Bet3/valTxt: \"20\"", shown);
            Assert.Contains($"Bet4/valTxt: \"{2 * held}\"", shown);
            s.Do("click Chip0", "click Bet3");
            Assert.DoesNotContain("Bet3/valTxt", s.Show());
            // Clear also moves the choice back to Chip2, even though Chip0 was chosen just before.
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000\"", shown);
            Assert.Contains("Chip2/glow", shown);
            Assert.Contains("ClearButton: image ClearButton, not interactable", shown);
            // A second pointer on a held spot takes over its hold, so the one release ends the repeat.
            s.HoldWithASecondPointer(1, "Bet6");
            int pressed = int.Parse(Session.Text("Bet6/valTxt"));
            Assert.InRange(pressed, 6, 16);
            s.Wait(1);
            Assert.Contains($"Bet6/valTxt: \"{pressed}\"", s.Show());
            s.Do("click ClearButton");
            // Whatever the hold's length, the hold and the extra click must leave exactly 5000 on
            // Bet5.
            s.Do("click Chip1000", "hold Bet5 1.5", "click Bet5");
            Assert.Contains("Bet5/valTxt: \"5000\"", s.Show());

            // The exit button and the Escape key both lead back to the lobby.
            s.Do("click exitBtn");
            s.WaitFor("scene Lobby");
            s.OpenHidden("Btn_titlisorat");
            s.WaitFor("scene TitliSorat");
            s.Do("key escape");
            s.WaitFor("scene Lobby");
            s.OpenHidden("Btn_titlisorat");
            s.WaitFor("msgTxt: \"MINIMUM BET IS 2\"");
            // With the key ended by /player_out, sending a bet takes the game back to Login.
            s.Post("/player_out", gameData.gameKey);
            s.Do("click Bet0", "click BetButton");
            s.WaitFor("scene Login");
        }

        [Fact]
        public void AWonRoundSweepsToThePicturePaysTheBonusAndTakesThenAnUnsentBetGoesOutAtTenLosesAndRepeats()
        {
            // Seed 2 with 30-second rounds.
            using var s = Enter(new ServerOptions { Round = 30, Seed = 2 }, "player2");
            s.Do("click Chip10");
            for (int i = 0; i < 10; i++) s.Do("click Bet" + i);
            // One 10 on each of the ten spots makes 100, sent with BetButton.
            s.Do("click BetButton");
            s.WaitFor("msgTxt: \"BET ACCEPTED\"");
            // Leaving and returning keeps the accepted bet: the message and Bet0's 10 are both
            // restored.
            s.Do("click exitBtn");
            s.WaitFor("scene Lobby");
            s.OpenHidden("Btn_titlisorat");
            var back = s.WaitFor("msgTxt: \"BET ACCEPTED\"");
            Assert.Contains("Bet0/valTxt: \"10\"", back);
            s.WaitFor("msgTxt: \"NO MORE BET\"", 30);
            // The result sweep lights Bet5 on its way. When the win shows, only one Bet?/glow is
            // left, on spot 1.
            s.WaitFor("Bet5/glow: image glow", 15);
            var won = s.WaitFor("msgTxt: \"CONGRATULATIONS!!! YOU WIN.\"", 15);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(won, "Bet./glow"));
            Assert.Contains("Bet1/glow: image glow", won);
            Assert.Contains("History0/historyImage: image picture1", won);
            Assert.Contains("History0/txtBonus: \"4x\"", won);
            Assert.Contains("bonusAnim/bonusImage: image bonus4x", won);
            Assert.Contains("coinAnimImg: image coinAnimImg", won);
            // 10 × 9 × 4 = 360 for the 10 on spot 1 with bonus 4. Take pays it in: 10000 − 100 +
            // 360 = 10260.
            Assert.Contains("totalWinTxt: \"360\"", won);
            Assert.Contains("vibrate", s.Errors);
            s.Do("click TakeButton");
            s.WaitFor("balanceTxt: \"10260");

            s.WaitFor("msgTxt: \"MINIMUM BET IS 2\"");
            // The 10 on Bet3 is never sent with BetButton, yet BET ACCEPTED appears within the
            // round. After that, Bet7 is refused.
            s.Do("click Chip10", "click Bet3");
            s.WaitFor("msgTxt: \"BET ACCEPTED\"", 25);
            s.Do("click Bet7");
            Assert.DoesNotContain("Bet7/valTxt", s.Show());
            // The sweep ends with more than 11 s of the next round left, so betting reopens at once.
            var lost = s.WaitFor("History1/txtBonus: \"4x\"", 30);
            Assert.Contains("msgTxt: \"MINIMUM BET IS 2\"", lost);
            Assert.DoesNotContain("Bet3/valTxt", lost);
            Assert.Contains("balanceTxt: \"10250\"", lost);
            // PrevButton puts the 10 back on Bet3, leaving 10250 − 10 = 10240.
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("Bet3/valTxt: \"10\"", again);
            Assert.Contains("balanceTxt: \"10240\"", again);
        }
    }
}
