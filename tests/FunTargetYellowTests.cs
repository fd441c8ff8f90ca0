// Fun Target Yellow (scene YellowFuntarget, G-18) through the host and the server stand-in's take-game rounds.
// Seeded servers draw known rounds: round 1 is the round running when the server starts.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the same steps as the green table on the yellow one, which marks chips and spots with
    /// sprites and cancels bets with its own buttons.
    /// </summary>
    public class FunTargetYellowTests
    {
        /// <summary>
        /// Same entry as the green table: the password comes from the name's last character, and
        /// the method returns once betting is open.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click Btn_funtargetYellow");
            s.WaitFor("msgTxt: \"Minimum Bet Is 1\"");
            return s;
        }

        [Fact]
        public void ChipsSpotsCancelClearHoldAndLimitsFollowTheTableRulesExitAndBackKeyLeaveAndAnExpiredKeyGoesToLogin()
        {
            using var s = Enter(new ServerOptions(), "player1");
            Assert.Contains("Chip1: image selectedSprite", s.Show());
            // Bet3 ends at 10 (two chips in, one taken back) and Bet5 at 10, so 20 leaves the
            // balance at 9980.
            s.Do("click Chip10", "click Bet3", "click Bet3", "click Bet3 right", "click Bet5");
            var shown = s.Show();
            Assert.Contains("Chip10: image selectedSprite", shown);
            Assert.Contains("Chip1: image normalSprite", shown);
            Assert.Contains("Bet3: image bettedSprite", shown);
            Assert.Contains("Bet3/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"9980.00\"", shown);
            // Cancel-specific removes only the last spot bet on, Bet5, leaves Bet3 alone and then
            // disables itself.
            s.Do("click CancelSpecificBetButton");
            shown = s.Show();
            Assert.DoesNotContain("Bet5/valTxt", shown);
            Assert.Contains("Bet3/valTxt: \"10\"", shown);
            Assert.Contains("CancelSpecificBetButton: image CancelSpecificBetButton, not interactable", shown);
            s.Do("hold Bet4 1");
            int held = int.Parse(Player.Find("Bet4/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // With Chip0 selected, a click on the held spot clears Bet4.
            s.Do("click Chip0", "click Bet4");
            Assert.DoesNotContain("Bet4/valTxt", s.Show());
            // A second pointer on a held spot takes over its hold, so the one release ends the repeat.
            s.Do("click Chip1");
            s.HoldWithASecondPointer(1, "Bet8");
            int pressed = int.Parse(Session.Text("Bet8/valTxt"));
            Assert.InRange(pressed, 3, 8);
            s.Wait(1);
            Assert.Contains($"Bet8/valTxt: \"{pressed}\"", s.Show());
            // Cancel-all returns every stake, restoring 10000, and leaves itself disabled.
            s.Do("click CancelBetButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            Assert.Contains("CancelBetButton: image CancelBetButton, not interactable", shown);
            // A spot takes at most 5000; with the whole balance staked, no chip can be placed.
            s.Do("click Chip1000", "hold Bet5 1.5", "click Bet5", "hold Bet6 1.5", "click Chip1", "click Bet7");
            shown = s.Show();
            Assert.Contains("Bet5/valTxt: \"5000\"", shown);
            Assert.Contains("Bet6/valTxt: \"5000\"", shown);
            Assert.DoesNotContain("Bet7/valTxt", shown);
            Assert.Contains("balanceTxt: \"0.00\"", shown);

            // After the exit and the back key, a bet is left on Bet3 unsent; the key is then
            // ended, so pressing Bet sends the host back to Login.
            s.Do("click exitBtn");
            s.WaitFor("Btn_funtargetYellow: image");
            s.Do("click Btn_funtargetYellow");
            s.WaitFor("scene YellowFuntarget");
            s.Do("key escape");
            s.WaitFor("Btn_funtargetYellow: image");
            s.Do("click Btn_funtargetYellow");
            s.WaitFor("msgTxt: \"Minimum Bet Is 1\"");
            s.Do("click Bet3");
            s.Post("/player_out", gameData.gameKey);
            s.Do("click BetButton");
            s.WaitFor("scene Login");
        }

        [Fact]
        public void AWonRoundSpinsPaysABonusOfTenAndTakesThenAnUnsentBetGoesOutAtTenLosesAndPrevRepeatsIt()
        {
            // Seed 2: round 1 draws 1 with bonus 10, round 2 draws 1 with bonus 1.
            using var s = Enter(new ServerOptions { Round = 30, Seed = 2 }, "player2");
            s.Do("click Chip10");
            for (int i = 0; i < 10; i++) s.Do("click Bet" + i);
            s.Do("click BetButton");
            s.WaitFor("msgTxt: \"Bet Accepted\"");
            var won = s.WaitFor("msgTxt: \"Congratulation!!! You Win.\"", 40);
            // This table shows its win without decimals: 10 × 9 × 10 = 900 on spot 1. Vibration is
            // logged because the toggle was never touched in this session.
            Assert.Contains("wheel: rotation 36", won);
            Assert.Contains("History0/winNoTxt: \"1\"", won);
            Assert.Contains("History0/bonusTxt: \"10x\"", won);
            Assert.Contains("Bet1/highlight: image highlight", won);
            Assert.Contains("totalWinTxt: \"900\"", won);
            Assert.Contains("coinAnimImg: image coinAnimImg", won);
            Assert.Contains("vibrate", s.Errors);
            s.WaitFor("bonusPopup/popup/bonusTxt: \"10X\"");
            s.Do("click TakeButton");
            // The 9900 left after staking, plus 900, gives 10800.
            s.WaitFor("balanceTxt: \"10800.00\"");

            s.Do("click Chip10", "click Bet3");
            var closing = s.WaitFor("clockBaseBlink: image clockBaseBlink", 30);
            // The clock starts blinking while the timer reads between 00:11 and 00:15.
            Assert.Matches("timerTxt: \"00:1[1-5]\"", closing);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 10);
            s.Do("click Bet7");
            Assert.DoesNotContain("Bet7/valTxt", s.Show());
            s.WaitFor("msgTxt: \"No More Bet\"", 10);
            // The spin ends with more than 11 s of the next round left, so betting reopens at once.
            var lost = s.WaitFor("History1/bonusTxt: \"10x\"", 20);
            Assert.Contains("msgTxt: \"Minimum Bet Is 1\"", lost);
            Assert.DoesNotContain("Bet3/valTxt", lost);
            // The lost stake is gone (10800 - 10 = 10790), and Prev below charges it again for
            // 10780.
            Assert.Contains("balanceTxt: \"10790.00\"", lost);
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("Bet3/valTxt: \"10\"", again);
            Assert.Contains("balanceTxt: \"10780.00\"", again);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 25);
            Assert.Equal(5, s.FailedWinRequestsWithoutTheServer()); // maxRetryCount tries, a second apart
        }
    }
}
