// Spin2Win Pro (scene Spin2WinPro, G-13) through the host and the server stand-in's smart games.
// Seeded servers draw known spins, in the order they are bought.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    public class Spin2WinProTests
    {
        /// <summary>
        /// This game is entered by a plain click on its lobby button. An auto-spin count of 1 marks
        /// the scene as ready.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click Btn_spin2winPro");
            s.WaitFor("autoSpinCountTxt: \"1\"");
            return s;
        }

        [Fact]
        public void ChipsSpotsOddEvenDoubleClearAndALostSpinThenRepeatTopupExitAndAnExpiredKey()
        {
            // Seed 1: the first spin draws 2 with bonus 1.
            using var s = Enter(new ServerOptions { Seed = 1 }, "player1");
            var shown = s.Show();
            Assert.Contains("Chip1/glow: image glow", shown);
            // Spin stays disabled until a bet is on the board.
            Assert.Contains("SpinButton: image SpinButton, not interactable", shown);
            s.Do("click Chip10", "click Bet3", "click Bet3", "click Bet3 right");
            shown = s.Show();
            Assert.Contains("Chip10/glow", shown);
            Assert.DoesNotContain("Chip1/glow", shown);
            Assert.Contains("Bet3/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            s.Do("hold Bet4 1");
            int held = int.Parse(Player.Find("Bet4/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // A second pointer while the first is held: one hold's bets, none after the release.
            s.HoldWithASecondPointer(1, "Bet5");
            Assert.InRange(int.Parse(Session.Text("Bet5/valTxt")), 30, 80);
            string total = Session.Text("totalBetTxt");
            s.Wait(0.5);
            Assert.Equal(total, Session.Text("totalBetTxt"));
            // Odd and Even add 10 to every spot, then Double doubles them all. Bet3 becomes (10 +
            // 10) × 2 = 40, Bet4 becomes (held + 10) × 2, and Bet0 becomes (0 + 10) × 2 = 20.
            s.Do("click OddButton", "click EvenButton", "click DoubleButton");
            shown = s.Show();
            Assert.Contains("Bet3/valTxt: \"40\"", shown);
            Assert.Contains($"Bet4/valTxt: \"{2 * (held + 10)}\"", shown);
            Assert.Contains("Bet0/valTxt: \"20\"", shown);
            // With Chip0 chosen, a tap on a spot removes all of that spot's bet.
            s.Do("click Chip0", "click Bet3");
            Assert.DoesNotContain("Bet3/valTxt", s.Show());
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            // The count moves in steps rather than by one: from 1, two Plus then three Minus must
            // end on 100.
            s.Do("click PlusButton", "click PlusButton", "click MinusButton", "click MinusButton", "click MinusButton");
            Assert.Contains("autoSpinCountTxt: \"100\"", s.Show());
            s.Do("click PlusButton");

            // A single 10 on Bet3 against a draw of 2 loses, so spot 2 is highlighted and no win
            // popup appears.
            s.Do("click Chip10", "click Bet3", "click SpinButton");
            var lost = s.WaitFor("History0/txtWinNo: \"2\"", 15);
            Assert.Contains("FinalWinNoTxt: \"2\"", lost);
            Assert.Contains("FinalBonus: image bonus1", lost);
            Assert.Contains("Bet2/Highlight", lost);
            Assert.DoesNotContain("WinPopup/popup", lost);
            // Repeat becomes interactable only after the board is cleared, at a balance of 10000 −
            // 10 = 9990. Repeat then puts the 10 back on Bet3, leaving 9980.
            shown = s.WaitFor("RepeatButton: image RepeatButton\n", 6);
            Assert.DoesNotContain("Bet3/valTxt", shown);
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            s.Do("click RepeatButton");
            shown = s.Show();
            Assert.Contains("Bet3/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"9980.00\"", shown);

            // Nine 1000 chips fit, leaving 9980 − 9000 = 980. The tenth, on Bet9, is refused with
            // the topup message because 980 is less than 1000.
            s.Do("click Chip1000");
            for (int i = 0; i < 10; i++) s.Do("click Bet" + i);
            shown = s.Show();
            Assert.Contains("Popupmsg/message: image topup", shown);
            Assert.Contains("balanceTxt: \"980.00\"", shown);

            // Leaving returns every unspun bet, the 10 from Repeat plus 9000 in chips: 980 + 9010
            // = 9990. The spin history survives the exit.
            s.Do("click exitBtn");
            s.WaitFor("Btn_spin2winPro: image");
            s.Do("click Btn_spin2winPro");
            shown = s.WaitFor("History0/txtWinNo: \"2\"");
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            s.Do("key escape");
            s.WaitFor("Btn_spin2winPro: image");
            s.Do("click Btn_spin2winPro");
            s.WaitFor("History0/txtWinNo: \"2\"");
            // A bet on Bet3, then /player_out ends the key, so the spin is sent with it and the
            // game falls back to Login.
            s.Do("click Bet3");
            s.Post("/player_out", gameData.gameKey);
            s.Do("click SpinButton");
            s.WaitFor("scene Login");
        }

        [Fact]
        public void AutoSpinsWinWithTheBonusPopupThenTheWheelsBonusImageAndStopEndsTheRun()
        {
            // Seed 48: the first spin draws 8 with bonus 20, the second 3 with bonus 10.
            using var s = Enter(new ServerOptions { Seed = 48 }, "player2");
            // One 10 on each of the ten spots makes a stake of 100 per spin.
            s.Do("click Chip10", "click OddButton", "click EvenButton");
            // Three Plus then one Minus must give 5 spins.
            s.Do("click PlusButton", "click PlusButton", "click PlusButton", "click MinusButton");
            Assert.Contains("autoSpinCountTxt: \"5\"", s.Show());
            // During the run Stop replaces Spin and the bonus wheel animation plays.
            s.Do("click SpinButton");
            var spinning = s.Show();
            Assert.Contains("StopButton: image StopButton", spinning);
            Assert.DoesNotContain("SpinButton", spinning);
            Assert.Contains("BonusAnim: image BonusAnim", spinning);

            // 10 × 9 × 20 = 1800 on spot 8, and the balance is 10000 − 100 + 1800 = 11700. At
            // bonus 20 there is no FinalBonus image; the bonus popup reads 20X instead.
            var won = s.WaitFor("WinPopup/popup/winTxt: \"1800.00\"", 15);
            Assert.Contains("FinalWinNoTxt: \"8\"", won);
            Assert.DoesNotContain("FinalBonus", won);
            Assert.Contains("CoinFlow: image CoinFlow", won);
            Assert.Contains("balanceTxt: \"11700.00\"", won);
            Assert.Contains("History0/txtBonus: \"20x\"", won);
            s.WaitFor("bonusPopup/popup/bonusTxt: \"20X\"");
            Assert.Contains("vibrate", s.Errors);

            // The count reads 4 after the first spin. Stop drops it to 1, yet the spin already
            // under way still pays out.
            s.WaitFor("autoSpinCountTxt: \"4\"", 6);
            s.Do("click StopButton");
            Assert.Contains("autoSpinCountTxt: \"1\"", s.Show());
            // The second spin pays 10 × 9 × 10 = 900 with bonus 10, and the balance is 11700 − 100
            // + 900 = 12500. The first spin's 8 moves to History1.
            won = s.WaitFor("WinPopup/popup/winTxt: \"900.00\"", 15);
            Assert.Contains("FinalBonus: image bonus10", won);
            Assert.Contains("balanceTxt: \"12500.00\"", won);
            Assert.Contains("History1/txtWinNo: \"8\"", won);
            // After the run, Spin is disabled, the board and coins are gone, and Repeat is
            // offered. One second later the bonus animation is gone too.
            var after = s.WaitFor("SpinButton: image SpinButton, not interactable", 6);
            Assert.DoesNotContain("valTxt", after);
            Assert.DoesNotContain("CoinFlow", after);
            Assert.Contains("RepeatButton: image RepeatButton\n", after);
            s.Wait(1);
            Assert.DoesNotContain("BonusAnim", s.Show());
        }
    }
}
