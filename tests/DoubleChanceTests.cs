// Double Chance (scene DoubleChance, G-23) through the host and the server stand-in's timer rounds on port 25005.
// Seeded servers draw known rounds: round 1 starts with the server.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test builds its own Session from ServerOptions, disposes it through using, drives the
    /// scene with text commands and checks the text snapshots that Show and WaitFor return.
    /// </summary>
    public class DoubleChanceTests
    {
        /// <summary>
        /// The password is "pass" plus the name's last character, so "player1" logs in with
        /// "pass1"; Open then leaves the scene in a counting round.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            Open(s);
            return s;
        }

        // The lobby's button, then until the clock counts the round (Awake shows "00").
        static string Open(Session s)
        {
            s.WaitFor("Btn_doubleChance: image");
            s.Do("click Btn_doubleChance");
            s.WaitFor("scene DoubleChance");
            string shown;
            // Show runs before the bound check, so after 100 waits of 0.1 s (about 10 s) one more
            // snapshot is taken and returned; the loop ends quietly even if the timer still reads
            // "00".
            for (int i = 0; (shown = s.Show()).Contains("timerTxt: \"00\"") && i < 100; i++) s.Wait(0.1);
            return shown;
        }

        [Fact]
        public void AWonRoundOnEverySpotPaysTheBonusAndShowsInTheHistoryThenRepeatALostRoundAndAnExpiredKey()
        {
            // Seed 4: round 1 draws 81 with bonus 4, round 2 draws 56 with bonus 1.
            using var s = Enter(new ServerOptions { Round = 20, Seed = 4 }, "player1");
            // The second argument bounds the wait in seconds, and the snapshot that matched is
            // returned for the asserts.
            var shown = s.WaitFor("msgTxt: \"Place your chips\"", 2);
            Assert.Contains("msgTxt: \"Place your chips\"", shown);
            Assert.DoesNotContain("DCloadingBg", shown);
            Assert.Contains("Chip2/glow: image glow", shown);
            Assert.Contains("Double07/posTxtOut: \"07\"", shown);
            s.Do("click Chip10", "click Andar3", "click Andar3", "click Andar3 right", "hold Double47 1");
            shown = s.Show();
            Assert.DoesNotContain("Chip2/glow", shown);
            Assert.Contains("Andar3/valTxt: \"10\"", shown);
            Assert.Contains("Andar3/posTxtIn: \"3\"", shown);
            // A hold repeats the chip for as long as it lasts, so the stake is read back rather
            // than fixed, and the range only checks that repeats happened.
            int held = int.Parse(Player.Find("Double47/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // With Andar3 at 10 after two clicks and one right click, a held stake of 50 would
            // leave 10000 - 10 - 50 = 9940.00.
            Assert.Contains($"balance1Txt: \"{10000 - 10 - held}.00\"", shown);

            // A row stakes on the ten Double boxes of one Bahar digit, a column takes from those of one Andar digit.
            s.Do("click Row2", "click Column5 right", "click DoubleButton");
            shown = s.Show();
            Assert.Contains("Double29/valTxt: \"20\"", shown);
            Assert.DoesNotContain("Double25/valTxt", shown);
            Assert.Contains($"Double47/valTxt: \"{2 * held}\"", shown);
            Assert.Contains("Andar3/valTxt: \"20\"", shown);
            s.Do("click InfoButton");
            // With no round played yet, the history button is not interactable.
            Assert.Contains("HistoryButton: image HistoryButton, not interactable", s.Show());
            s.Do("click PlaySlipButton");
            shown = s.Show();
            // The Double slip pages its rows: the first page shows 20 but not 47, and rightButton
            // moves on to the page holding 47 and brings up a leftButton.
            Assert.Contains("AndarSlip/positionContainer/slipRow(Clone)/winAmountText: \"190\"", shown);
            Assert.Contains("DoubleSlip/positionContainer/slipRow(Clone)/playNoText: \"20\"", shown);
            Assert.DoesNotContain("playNoText: \"47\"", shown);
            s.Do("click DoubleSlip/rightButton");
            shown = s.Show();
            Assert.Contains("DoubleSlip/positionContainer/slipRow(Clone)/playNoText: \"47\"", shown);
            Assert.Contains("DoubleSlip/leftButton", shown);
            s.Do("click InfoCloseButton", "click ClearButton");
            shown = s.Show();
            // Clear refunds every stake at once, and the info page is closed.
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balance1Txt: \"10000.00\"", shown);
            Assert.DoesNotContain("Infpage", shown);

            // Odd and Even put one chip on each of the 120 spots.
            s.Do("click Chip2", "click OddButton", "click EvenButton");
            shown = s.Show();
            // Chip2 on 100 Double boxes, 10 Andar spots and 10 Bahar spots gives 120 x 2 = 240.
            Assert.Contains("totalBet1Txt: \"240.00\"", shown);
            Assert.Contains("Bahar9/valTxt: \"2\"", shown);
            shown = s.WaitFor("msgTxt: \"No more bets\"", 20);
            Assert.Contains("Double00: image Double00, not interactable", shown);
            Assert.Contains("CloseButton: image CloseButton, not interactable", shown);
            // After "No more bets" the boxes ignore clicks, so Double00 keeps its stake of 2.
            s.Do("click Double00");
            Assert.Contains("Double00/valTxt: \"2\"", s.Show());
            s.WaitFor("msgTxt: \"Bet accepted successfully\"", 5);
            // The bet history panel lists the accepted stakes, down to Double99 and the single
            // Andar stakes of 2.
            shown = s.WaitFor("WheelPanelHistory/DoubleContent/betDoubleRow(Clone)/posTxt: \"99\"", 15);
            Assert.Contains("AndarContent/betSingleRow(Clone)/betValTxt: \"2\"", shown);
            // The draw 81 wins on Double81, Bahar8 and Andar1; with 240 staked, the balance goes
            // 10000 - 240 + 912 = 10672.00.
            var won = s.WaitFor("WinPopup/popup/winTxt: \"912.00\"", 15);
            Assert.Contains("ceneterWinNoTxt: \"81\"", won);
            // Both rotations are the drawn digit times 36: Bahar 8 gives 288, and Andar 1 gives
            // 36.
            Assert.Contains("BaharWheel: image BaharWheel, rotation 288", won);
            Assert.Contains("AndarWheel: image AndarWheel, rotation 36", won);
            Assert.Contains("Andar1/highLight", won);
            Assert.Contains("Bahar8/highLight", won);
            Assert.Contains("Double81/highLight", won);
            // Only the drawn order counts, so the reversed number 18 gets no highlight.
            Assert.DoesNotContain("Double18/highLight", won);
            s.WaitFor("bonusPopup/popup/bonusTxt: \"4X\"", 1); // the box opens 1 s after the spin, as the win popup comes
            Assert.Contains("History0/Double: \"81\"", won);
            Assert.Contains("History0/Bahar: \"8\"", won);
            Assert.Contains("History0/Andar: \"1\"", won);
            Assert.Contains("balance1Txt: \"10672.00\"", won);
            // The win's vibration shows up in the session's Errors list.
            Assert.Contains("vibrate", s.Errors);

            s.Do("click InfoButton");
            shown = s.Show();
            // The history page now holds a row for the round just played, with the same 912.00
            // total win.
            Assert.Contains("historyRow(Clone)/gameIdTxt: \"G231\"", shown);
            Assert.Contains("historyRow(Clone)/resultTxt: \"81\"", shown);
            Assert.Contains("HistoryPage/totalWinTxt: \"912.00\"", shown);
            s.Do("click RulesButton");
            Assert.Contains("RulesScrollRect/rules: image rules", s.Show());
            s.Do("click InfoCloseButton");

            // Round 2: the wheel panel is back, Repeat replays the accepted bets; then a lost bet and an expired key.
            s.WaitFor("msgTxt: \"Place your chips\"", 15);
            s.Wait(0.3); // the win popup shrinks for 0.25 s as betting opens
            shown = s.Show();
            Assert.DoesNotContain("WinPopup/popup", shown);
            Assert.DoesNotContain("highLight", shown);
            // Repeat restakes round 1's 240, so the balance becomes 10672 - 240 = 10432.00.
            s.Do("click RepeatButton");
            shown = s.Show();
            Assert.Contains("Double99/valTxt: \"2\"", shown);
            Assert.Contains("balance1Txt: \"10432.00\"", shown);
            // A second pointer down on a held box or row leaves no repeat going after the release.
            s.HoldWithASecondPointer(1, "Andar5");
            s.HoldWithASecondPointer(1, "Row3");
            // The total after both releases is kept and compared half a second later, and any
            // repeat still going would have raised it.
            string total = Session.Text("totalBet1Txt");
            s.Wait(0.5);
            Assert.Contains($"totalBet1Txt: \"{total}\"", s.Show());
            // Chip2 is still selected, so Andar3 takes 2 and the balance becomes 10672 - 2 =
            // 10670.
            s.Do("click ClearButton", "click Andar3");
            // Posting player_out with the current key expires it; the round still plays out, then
            // the session ends on the Login scene.
            s.Post("/player_out", gameData.gameKey);
            // Round 2 draws 56, so the Andar digit is 6 and the Andar3 stake loses with no win
            // popup.
            var lost = s.WaitFor("History0/Double: \"56\"", 40);
            Assert.Contains("History1/Double: \"81\"", lost);
            Assert.Contains("totalWin1Txt: \"0.00\"", lost);
            Assert.Contains("balance1Txt: \"10670.00\"", lost);
            Assert.DoesNotContain("WinPopup/popup", lost);
            s.WaitFor("scene Login", 5);
        }

        [Fact]
        public void ABetAboveTheBalanceExitAndTheBackKeyAPlayerWithoutBetsSpinsAndTheServerGoingAway()
        {
            // Seed 1: round 1 draws 24.
            using var s = Enter(new ServerOptions { Round = 20, Seed = 1 }, "player2");
            s.WaitFor("msgTxt: \"Place your chips\"", 5);
            // Ten clicks of Chip1000 on Double00 to Double09 stake 10 x 1000 = 10000, the whole
            // balance, so the eleventh click is refused with a top-up message.
            s.Do("click Chip1000");
            for (int i = 0; i < 10; i++) s.Do("click Double" + i.ToString("00"));
            s.Do("click Double10");
            var shown = s.Show();
            Assert.Contains("msgTxt: \"Topup your account\"", shown);
            Assert.DoesNotContain("Double10/valTxt", shown);
            Assert.Contains("balance1Txt: \"0.00\"", shown);

            // Leaving by CloseButton or by the escape key drops the unsent stakes, and the
            // reopened table shows the full 10000.00 again.
            s.Do("click CloseButton");
            Open(s);
            s.Do("key escape");
            Assert.Contains("balance1Txt: \"10000.00\"", Open(s));

            // Once round 1 has drawn 24 the server is stopped; the network error appears within 5
            // s and the boxes stay not interactable.
            s.WaitFor("ceneterWinNoTxt: \"24\"", 35);
            s.StopServer();
            shown = s.WaitFor("networkErrorMsg: image networkErrorMsg", 5);
            Assert.Contains("Double00: image Double00, not interactable", shown);
        }
    }
}
