// Spin2Win Timer (scene Spin2WinTimer, G-24) through the host and the server stand-in's timer rounds on port 25007.
// Seeded servers draw known rounds: round 1 starts with the server.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    public class S2WTimerTests
    {
        // The lobby's button is hidden by lobby.cs's list of offered games: entered through its listener.
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            // The password is "pass" followed by the name's last character, so "player1" logs in
            // with "pass1".
            s.LogIn(player, "pass" + player[^1]);
            s.OpenHidden("Btn_spin2winTimer");
            // The countdown's "00:" prefix shows that the timer scene has loaded and its round
            // clock is running before any bet is placed.
            s.WaitFor("timerTxt: \"00:");
            return s;
        }

        [Fact]
        public void AWonRoundOnEverySpotPaysTheBonusAndShowsInMyHistoryThenRepeatALostRoundAndAnExpiredKey()
        {
            // Seed 4: round 1 draws 8 with bonus 4, round 2 draws 5 with bonus 1.
            using var s = Enter(new ServerOptions { Round = 20, Seed = 4 }, "player1");
            var shown = s.Show();
            Assert.Contains("Popupmsg/message: image placebet", shown);
            Assert.DoesNotContain("s2wloadingBg", shown);
            Assert.Contains("Chip1/glow: image glow", shown);
            // With Chip10 chosen, two taps put 20 on Bet3 and the right-click takes one chip back.
            // That leaves 10 on the spot and a balance of 10000 − 10 = 9990.
            s.Do("click Chip10", "click Bet3", "click Bet3", "click Bet3 right");
            shown = s.Show();
            Assert.DoesNotContain("Chip1/glow", shown);
            Assert.Contains("Bet3/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            // A one-second hold keeps adding the chip while pressed, so 30 to 80 means three to
            // eight chips of 10.
            s.Do("hold Bet4 1");
            int held = int.Parse(Player.Find("Bet4/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // Double applies to every spot: Bet3 goes from 10 to 20, and Bet4 to twice its held
            // value.
            s.Do("click DoubleButton");
            shown = s.Show();
            Assert.Contains("Bet3/valTxt: \"20\"", shown);
            Assert.Contains($"Bet4/valTxt: \"{2 * held}\"", shown);
            // Clear refunds everything: every valTxt disappears, the balance returns to 10000, and
            // Clear is disabled with nothing left to clear.
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            Assert.Contains("ClearButton: image ClearButton, not interactable", shown);
            // Odd and Even together put one 10 chip on each of the ten spots, hence a total of
            // 100.
            s.Do("click OddButton", "click EvenButton");
            Assert.Contains("totalBetTxt: \"100.00\"", s.Show());

            // After lastcall and nomorebet the spots are locked, so the tap on Bet0 must leave its
            // 10 unchanged.
            s.WaitFor("message: image lastcall", 20);
            shown = s.WaitFor("message: image nomorebet", 10);
            Assert.Contains("Bet0: image Bet0, not interactable", shown);
            s.Do("click Bet0");
            Assert.Contains("Bet0/valTxt: \"10\"", s.Show());
            s.WaitFor("message: image betok", 5);
            // Only the 10 on spot 8 wins: 10 × 9 × 4 = 360 with bonus 4, and the balance becomes
            // 10000 − 100 + 360 = 10260.
            var won = s.WaitFor("WinPopup/popup/winTxt: \"360.00\"", 20);
            Assert.Contains("FinalWinNoTxt: \"8\"", won);
            Assert.Contains("FinalBonus: image bonus4", won);
            Assert.Contains("Bet8/Highlight: image Highlight", won);
            Assert.Contains("History0/txtWinNo: \"8\"", won);
            Assert.Contains("History0/txtBonus: \"4x\"", won);
            Assert.Contains("CoinFlow: image CoinFlow", won);
            Assert.Contains("balanceTxt: \"10260.00\"", won);
            // The vibration is written to standard error, which Session collects in Errors.
            Assert.Contains("vibrate", s.Errors);

            // Info opens on the rules page, and its own tab button is disabled while that page is
            // shown.
            s.Do("click InfoButton");
            shown = s.Show();
            Assert.Contains("RulesScrollRect/rules: image rules", shown);
            Assert.Contains("RulesButton: image RulesButton, not interactable", shown);
            // The history tab lists round 1 as one row, with the whole 100 staked and the result
            // as number and bonus.
            s.Do("click HistoryButton");
            shown = s.Show();
            Assert.Contains("historyRow(Clone)/gameIdTxt: \"G241\"", shown);
            Assert.Contains("historyRow(Clone)/playTxt: \"100.00\"", shown);
            Assert.Contains("historyRow(Clone)/resultTxt: \"8 - 4x\"", shown);
            Assert.Contains("HistoryPage/totalWinTxt: \"360.00\"", shown);
            s.Do("click InfoCloseButton");
            Assert.DoesNotContain("Infpage", s.Show());

            // Round 2: the balance refresh has taken the server's balance; Repeat replays the accepted bets.
            s.WaitFor("message: image placebet", 10);
            // Repeat puts the ten 10 bets back, so the balance is 10260 − 100 = 10160.
            s.Do("click RepeatButton");
            shown = s.Show();
            Assert.Contains("Bet9/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"10160.00\"", shown);
            // A second pointer while the first is held: one hold's bets, none after the release.
            s.HoldWithASecondPointer(1, "Bet5");
            Assert.InRange(int.Parse(Session.Text("Bet5/valTxt")) - 10, 30, 80);
            string total = Session.Text("totalBetTxt");
            s.Wait(0.5);
            Assert.Equal(total, Session.Text("totalBetTxt"));
            // Clear and then one 10 on Bet3 make round 2's whole stake 10. The /player_out request
            // ends the key the game still holds.
            s.Do("click ClearButton", "click Bet3");
            s.Post("/player_out", gameData.gameKey);
            // Round 2 draws 5, so the Bet3 stake is lost: there is no popup, the win is zero, the
            // balance is 10260 − 10 = 10250, and round 1's 8 moves to History1.
            var lost = s.WaitFor("History0/txtWinNo: \"5\"", 40);
            Assert.Contains("History1/txtWinNo: \"8\"", lost);
            Assert.Contains("totalWinTxt: \"0.00\"", lost);
            Assert.Contains("balanceTxt: \"10250.00\"", lost);
            Assert.DoesNotContain("WinPopup/popup", lost);
            // With its key ended, the game returns to Login after the round.
            s.WaitFor("scene Login", 5);
        }

        [Fact]
        public void ABetAboveTheBalanceExitAndTheBackKeyAPlayerWithoutBetsSpinsAndTheServerGoingAway()
        {
            // Seed 1: round 1 draws 2.
            using var s = Enter(new ServerOptions { Round = 20, Seed = 1 }, "player2");
            // Ten 1000 chips on Bet0 and Bet1 use up the whole 10000, so the eleventh chip, on
            // Bet2, is refused with the topup message.
            s.Do("click Chip1000");
            for (int i = 0; i < 5; i++) s.Do("click Bet0", "click Bet1");
            s.Do("click Bet2");
            var shown = s.Show();
            Assert.Contains("Popupmsg/message: image topup", shown);
            Assert.DoesNotContain("Bet2/valTxt", shown);
            Assert.Contains("balanceTxt: \"0.00\"", shown);

            // Both the close button and the Escape key lead back to the lobby. The 10000 shown on
            // re-entry means the 10000 staked before leaving came back.
            s.Do("click CloseButton");
            s.WaitFor("scene Lobby");
            s.OpenHidden("Btn_spin2winTimer");
            s.WaitFor("timerTxt: \"00:");
            s.Do("key escape");
            s.WaitFor("scene Lobby");
            s.OpenHidden("Btn_spin2winTimer");
            Assert.Contains("balanceTxt: \"10000.00\"", s.WaitFor("timerTxt: \"00:"));

            // Once round 1's 2 is shown, stopping the server brings up the network error while the
            // spots stay locked.
            s.WaitFor("FinalWinNoTxt: \"2\"", 35);
            s.StopServer();
            shown = s.WaitFor("networkErrorMsg: image networkErrorMsg", 5);
            Assert.Contains("Bet0: image Bet0, not interactable", shown);
        }
    }
}
