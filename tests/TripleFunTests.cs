// Triple Fun (scene TripleFun, G-22) through the host and the server stand-in's take-game rounds.
// Seeded servers draw known rounds: round 1 is the round running when the server starts.
using System.Linq;
using System.Text.RegularExpressions;
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    public class TripleFunTests
    {
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click Btn_tripleFun");
            s.WaitFor("msgTxt: \"Minimum Bet Is 5\"");
            return s;
        }

        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void ZoomChipsSpotsRowsTabsCancelClearAndHoldFollowTheBoardRulesAndAnExpiredKeyGoesToLogin()
        {
            using var s = Enter(new ServerOptions(), "player1");
            Assert.Contains("Chip5/chipGlow", s.Show());
            // Zoom on: the first tap on a panel only enlarges it, the next one bets; a tab waits for the triple zoom too.
            s.Do("click Chip10", "click singlePanel/Bet3");
            var shown = s.Show();
            Assert.Contains("Chip10/chipGlow", shown);
            Assert.DoesNotContain("Chip5/chipGlow", shown);
            Assert.DoesNotContain("Bet3/valTxt", shown);
            Assert.Contains("BlackImage", shown);
            s.Do("click singlePanel/Bet3", "click singlePanel/Bet3", "click singlePanel/Bet3 right", "click Tab4");
            shown = s.Show();
            Assert.Contains("singlePanel/Bet3/valTxt: \"10\"", shown);
            Assert.Contains("Tab0: image tabSelected", shown);
            s.Do("click Tab4");
            Assert.Contains("Tab4: image tabSelected", s.Show());

            // Zoom off: taps bet at once; rows, columns and the whole board bet on every member.
            s.Do("click ZoomOffButton", "click Bet07", "click doublePanel/Col7", "click doublePanel/Row9", "click doublePanel/Row9 right");
            shown = s.Show();
            Assert.Contains("ZoomOffButton: image ZoomOffButton, not interactable", shown);
            Assert.Contains("Bet07/valTxt: \"20\"", shown);
            Assert.Contains("Bet77/valTxt: \"10\"", shown);
            Assert.Contains("Bet97/valTxt: \"10\"", shown);
            Assert.DoesNotContain("Bet98/valTxt", shown);
            s.Do("click Triple4/All", "click Triple4/Row5");
            shown = s.Show();
            Assert.Contains("Bet400/valTxt: \"10\"", shown);
            Assert.Contains("Bet459/valTxt: \"20\"", shown);
            Assert.Contains("totalBetTxt: \"1220\"", shown);
            Assert.Contains("balanceTxt: \"8780.00\"", shown);

            // Cancel takes back the whole of the last spot touched; chip 0 clears the spot tapped.
            s.Do("click CancelSpecificBetButton", "click Chip0", "click Bet456");
            shown = s.Show();
            Assert.DoesNotContain("Bet459/valTxt", shown);
            Assert.DoesNotContain("Bet456/valTxt", shown);
            Assert.Contains("Bet455/valTxt: \"20\"", shown);

            s.Do("click Chip5", "hold singlePanel/Bet8 1");
            int held = int.Parse(Player.Find("singlePanel/Bet8/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 15, 40);
            // A second pointer on a spot and on a row while the first is held: one hold's bets, none after the release.
            s.HoldWithASecondPointer(1, "singlePanel/Bet2", "doublePanel/Row3");
            Assert.InRange(int.Parse(Session.Text("singlePanel/Bet2/valTxt")), 15, 40);
            string total = Session.Text("totalBetTxt");
            s.Wait(0.5);
            Assert.Equal(total, Session.Text("totalBetTxt"));
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            s.Do("click Chip1000", "hold Bet99 1.5", "click Bet99");
            Assert.Contains("Bet99/valTxt: \"5000\"", s.Show());

            s.Post("/player_out", gameData.gameKey);
            s.Do("click BetButton");
            s.WaitFor("scene Login");
        }

        static void BetOnEverySpot(Session s)
        {
            s.Do("click ZoomOffButton", "click Chip5", "click doublePanel/All");
            for (int i = 0; i < 10; i++) s.Do("click singlePanel/Bet" + i, "click Tab" + i, $"click Triple{i}/All");
        }

        [Fact]
        public void ARoundWonOnEverySpotSpinsPaysTheBonusAfterBothClockResyncsAndTakeAndPrevWork()
        {
            // Seed 2: round 1 draws 165 with bonus 4. A round of 70 s has both resync ticks, 60 and 30.
            using var s = Enter(new ServerOptions { Round = 70, Seed = 2 }, "player2");
            Assert.Matches("timerTxt: \"01:0[0-9]\"", s.Show());
            BetOnEverySpot(s);
            s.Do("click BetButton");
            s.WaitFor("msgTxt: \"Bet Accepted\"");
            Assert.Contains("balanceTxt: \"4450.00\"", s.Show());

            // Back in the lobby and in again: the accepted stake is drawn again, on the tab of the last triple.
            s.Do("click exitBtn");
            s.WaitFor("Btn_tripleFun: image");
            s.Do("click Btn_tripleFun");
            var back = s.WaitFor("msgTxt: \"Bet Accepted\"");
            Assert.Contains("Tab9: image tabSelected", back);
            Assert.Contains("Bet999/valTxt: \"5\"", back);
            Assert.Contains("Bet00/valTxt: \"5\"", back);

            var won = s.WaitFor("msgTxt: \"Congratulation!!! You Win.\"", 80);
            Assert.Equal(2, Count(s.Errors, "timer update response"));
            Assert.Contains("needleFullWinNoTxt: \"165\"", won);
            Assert.Contains("Wheel1: rotation 36", won);
            Assert.Contains("Wheel2: rotation 216", won);
            Assert.Contains("Wheel3: rotation 180", won);
            Assert.Contains("singlePanel/Bet5/highLight", won);
            Assert.Contains("doublePanel/Bet65/highLight", won);
            Assert.Contains("Triple1/Bet165/highLight", won);
            Assert.Contains("Tab1: image tabSelected", won);
            Assert.Contains("SingleHistory0/winNoTxt: \"5\"", won);
            Assert.Contains("DoubleHistory0/winNoTxt: \"65\"", won);
            Assert.Contains("TripleHistory0/winNoTxt: \"165\"", won);
            Assert.Contains("totalWinTxt: \"19980\"", won); // 5 x (9 + 90 + 900) x 4
            s.WaitFor("bonusPopup/popup/bonusTxt: \"4X\"");

            s.Do("click TakeButton");
            s.WaitFor("PrevButton: image PrevButton\n"); // interactable again: the claim's reply is in
            s.Wait(0.6); // the take's count-up runs 0.5 s
            s.WaitFor("balanceTxt: \"24430.00\"");
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("Bet999/valTxt: \"5\"", again);
            Assert.Contains("balanceTxt: \"18880.00\"", again);
        }

        [Fact]
        public void AnUnsentBetGoesOutAtTenTheTableClosesALostRoundClearsAndPrevRepeatsIt()
        {
            // Seed 3: round 1 draws 864.
            using var s = Enter(new ServerOptions { Round = 25, Seed = 3 }, "player3");
            Assert.Matches("timerTxt: \"00:[12][0-9]\"", s.Show());
            s.Do("click ZoomOffButton", "click singlePanel/Bet3");
            s.WaitFor("clockBaseBlink: image clockBaseBlink", 25);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 10);
            s.Do("click singlePanel/Bet7");
            Assert.DoesNotContain("Bet7/valTxt", s.Show());
            // The spin ends with more than 11 s of the next round left, so betting reopens at once.
            var lost = s.WaitFor("TripleHistory0/winNoTxt: \"864\"", 30);
            Assert.Contains("needleFullWinNoTxt: \"864\"", lost);
            Assert.Contains("msgTxt: \"Minimum Bet Is 5\"", lost);
            Assert.DoesNotContain("Bet3/valTxt", lost);
            Assert.Contains("balanceTxt: \"9995.00\"", lost);
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("singlePanel/Bet3/valTxt: \"5\"", again);
            Assert.Contains("balanceTxt: \"9990.00\"", again);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 25);
            Assert.Equal(5, s.FailedWinRequestsWithoutTheServer()); // maxRetryCount tries, a second apart
        }

        [Fact]
        public void TheExitButtonAndTheBackKeyReturnToTheLobby()
        {
            using var s = Enter(new ServerOptions(), "player4");
            s.Do("click exitBtn");
            s.WaitFor("Btn_tripleFun: image");
            s.Do("click Btn_tripleFun");
            s.WaitFor("scene TripleFun");
            s.Do("key escape");
            s.WaitFor("Btn_tripleFun: image");
        }
    }
}
