// Roulette Spin (scene BrownRoulette, G-25) through the host and the server stand-in's smart games.
// Seeded servers draw known spins, in the order they are bought.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each spin is bought by pressing Spin, not run on a clock; a seeded server draws the spins in
    /// the order they are bought.
    /// </summary>
    public class RouletteSpinTests
    {
        /// <summary>
        /// Waits until the hand id text begins with "R25", which marks the table as loaded.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click Btn_rouletteSpin");
            s.WaitFor("handIdTxt: \"R25");
            return s;
        }

        /// <summary>
        /// The z angle of the named object in degrees, between 0 and 360.
        /// </summary>
        static float Rotation(string name) => Player.Find(name).transform.localEulerAngles.z;
        static int Value(string spot) => int.Parse(Session.Text(spot + "/valTxt"));


        [Fact]
        public void TableAndRacetrackBetsRulesAndAWonSpinWithMarkerBallSideWheelBonusAndRepeat()
        {
            // Seed 4: the first spin draws 30 with bonus 5.
            using var s = Enter(new ServerOptions { Seed = 4 }, "player1");
            var shown = s.Show();
            // Chip2 is selected on entry, and Spin stays disabled while nothing is staked.
            Assert.Contains("Chip2/glow: image glow", shown);
            Assert.Contains("SpinButton: image SpinButton, not interactable", shown);
            s.Do("click Chip10", "click Bet17", "click Bet17", "click Bet17 right");
            shown = s.Show();
            Assert.Contains("Chip10/glow", shown);
            Assert.DoesNotContain("Chip2/glow", shown);
            Assert.Contains("Bet17/valTxt: \"10\"", shown);
            Assert.Contains("Bet17/coin: image coin2", shown);
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            s.Do("hold Split0-1 1");
            int held = int.Parse(Player.Find("Split0-1/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // One click on the racetrack spot puts 10 on 0 and its wheel neighbours 3, 26, 32 and
            // 15.
            s.Do("click Neighbour0");
            shown = s.Show();
            foreach (var n in new[] { 3, 26, 0, 32, 15 }) Assert.Contains($"Bet{n}/valTxt: \"10\"", shown);
            // The right click takes those five stakes back; doubling then lifts Bet17 to 20 and
            // the split to twice its held amount.
            s.Do("click Neighbour0 right", "click DoubleButton");
            shown = s.Show();
            Assert.DoesNotContain("Bet0/valTxt", shown);
            Assert.Contains("Bet17/valTxt: \"20\"", shown);
            Assert.Contains($"Split0-1/valTxt: \"{2 * held}\"", shown);
            s.Do("click Chip0", "click Bet17");
            Assert.DoesNotContain("Bet17/valTxt", s.Show());
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            // After Clear, Chip2 is selected again, so the hold below uses Chip2.
            Assert.Contains("Chip2/glow", shown);
            // Two presses on a racetrack spot: the one release ends the repeat.
            s.HoldWithASecondPointer(1, "Neighbour0");
            int repeated = Value("Bet0");
            Assert.InRange(repeated, 6, 40);
            s.Wait(0.5);
            Assert.Equal(repeated, Value("Bet0"));
            s.Do("click ClearButton");
            Assert.DoesNotContain("valTxt", s.Show());
            s.Do("click RulesButton");
            Assert.Contains("Rules: image Rules", s.Show());
            s.Do("click closeRulesBtn");
            Assert.DoesNotContain("Rules: image", s.Show());

            // 30 and its neighbours 11, 36, 8, 23, and Black: 60 staked, 30 pays 10 x 36 x 5.
            s.Do("click Chip10", "click Neighbour30", "click Black", "click SpinButton");
            shown = s.Show();
            Assert.Contains("CloseButton: image CloseButton, not interactable", shown);
            // Six stakes of 10 are taken when the spin is bought: 10000 - 60 = 9940.
            Assert.Contains("balanceTxt: \"9940.00\"", shown);
            var won = s.WaitFor("finalWinNoTxt: \"30\"", 10);
            Assert.Contains("Bet30/winMarker: image winMarker", won);
            Assert.Contains("history/Red0: \"30\"", won);
            // The red text colour for 30 matches the red history entry.
            Assert.Equal(UnityEngine.Color.red, Player.Find("finalWinNoTxt").GetComponent<TMPro.TMP_Text>().color);
            // The win shows with its effects, not as the wheel stops.
            Assert.DoesNotContain("totalWinTxt", won);
            // Pocket 15 of the wheel's 37: the side wheel turns to it, the ball lies in it.
            Assert.Equal(15 * 360.0 / 37, Rotation("sideWheel"), 0.5);
            // Adding 720 keeps the difference positive before the modulo. Pocket 15 lies at about
            // 145.9°, so the ball's angle relative to the wheel should be about 214.1°.
            Assert.Equal(360 - 15 * 360.0 / 37, (Rotation("ballPivot") - Rotation("wheelSpinner/wheel") + 720) % 360, 0.5);
            s.WaitFor("bonusPopup/popup/bonusTxt: \"5X\"", 5);
            shown = s.WaitFor("coinFlyAnim: image coinFlyAnim", 5);
            // 9940 + 1800 = 11740, and 1800 = 10 × 36 × 5.
            Assert.Contains("balanceTxt: \"11740.00\"", shown);
            Assert.Contains("totalWinTxt: \"You Won 1800.00\"", shown);
            Assert.Contains("vibrate", s.Errors);
            // Matching up to the newline means the button line has no "not interactable", so
            // Repeat is enabled again and the table has been cleared.
            shown = s.WaitFor("RepeatButton: image RepeatButton\n", 5);
            Assert.DoesNotContain("valTxt", shown);
            Assert.DoesNotContain("totalWinTxt", shown);
            s.Do("click RepeatButton");
            shown = s.Show();
            Assert.Contains("Bet30/valTxt: \"10\"", shown);
            Assert.Contains("Black/valTxt: \"10\"", shown);
            // Repeat re-places all six stakes: 11740 - 60 = 11680.
            Assert.Contains("balanceTxt: \"11680.00\"", shown);
        }

        [Fact]
        public void ALostSpinTopUpExitBackKeyAndAnExpiredKey()
        {
            // Seed 1: the first spin draws 9 with bonus 1.
            using var s = Enter(new ServerOptions { Seed = 1 }, "player2");
            s.Do("click Chip10", "click Bet17", "click SpinButton");
            var lost = s.WaitFor("finalWinNoTxt: \"9\"", 10);
            Assert.Contains("history/Red0: \"9\"", lost);
            Assert.DoesNotContain("totalWinTxt", lost);
            var after = s.WaitFor("RepeatButton: image RepeatButton\n", 6);
            // A loss leaves the 9990 charged when the spin was bought, and no bonus popup shows.
            Assert.Contains("balanceTxt: \"9990.00\"", after);
            Assert.DoesNotContain("Bet17/valTxt", after);
            Assert.DoesNotContain("bonusPopup/popup", after);

            s.Do("click Chip1000");
            // Only nine of the ten Chip1000 clicks fit into 9990, so Dozen1 stops at 9000 and the
            // top-up message shows.
            for (int i = 0; i < 10; i++) s.Do("click Dozen1");
            var shown = s.Show();
            Assert.Contains("msgTxt: \"TOP UP YOUR ACCOUNT\"", shown);
            Assert.Contains("Dozen1/valTxt: \"9000\"", shown);

            // After leaving and coming back, the history and the 9990 balance are both still
            // shown.
            s.Do("click CloseButton");
            s.WaitFor("Btn_rouletteSpin: image");
            s.Do("click Btn_rouletteSpin");
            shown = s.WaitFor("history/Red0: \"9\"");
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            s.Do("key escape");
            s.WaitFor("Btn_rouletteSpin: image");
            s.Do("click Btn_rouletteSpin");
            s.WaitFor("history/Red0: \"9\"");
            // A bet is staked, the key is ended, and buying the spin then sends the host to Login.
            s.Do("click Bet1");
            s.Post("/player_out", gameData.gameKey);
            s.Do("click SpinButton");
            s.WaitFor("scene Login");
        }
    }
}
