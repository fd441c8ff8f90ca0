// Fun Roulette European (scene FunRouletteEuropean, G-20) through the host and the server stand-in's take-game rounds.
// Seeded servers draw known rounds: round 1 is the round running when the server starts.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    public class FunRouletteEuropeanTests
    {
        /// <summary>
        /// Enters through the lobby button and treats the minimum-bet message as the sign that
        /// betting is open.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click Btn_funroulette1");
            s.WaitFor("msgTxt: \"Minimum Bet Is 1\"");
            return s;
        }

        /// <summary>
        /// Parses a spot's shown stake as a number, so it only suits spots whose text holds a
        /// stake.
        /// </summary>
        static int Value(string spot) => int.Parse(Player.Find(spot + "/valTxt").GetComponent<TMPro.TMP_Text>().text);

        [Fact]
        public void ChipsSpotsHoldEraserLimitsClearAndZoomFollowTheTableAndAnExpiredKeyGoesToLogin()
        {
            using var s = Enter(new ServerOptions(), "player1");
            Assert.Contains("Chip1/chipGlow", s.Show());
            // Bet17 ends at 10; with Dozen2 and Red at 10 each, 30 is staked, so totalBetTxt shows
            // 30 and the balance 10000 - 30 = 9970.00.
            s.Do("click Chip10", "click Bet17", "click Bet17", "click Bet17 right", "click Dozen2", "click Red");
            var shown = s.Show();
            Assert.Contains("Chip10/chipGlow", shown);
            Assert.DoesNotContain("Chip1/chipGlow", shown);
            Assert.Contains("Bet17/valTxt: \"10\"", shown);
            Assert.Contains("Dozen2/valTxt: \"10\"", shown);
            Assert.Contains("Red/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"9970.00\"", shown);
            Assert.Contains("totalBetTxt: \"30\"", shown);
            // The held stake depends on how many repeats fit into one second, so only its range is
            // checked.
            s.Do("hold Split4-5 1");
            Assert.InRange(Value("Split4-5"), 30, 80);
            // Chip0 removes Bet17's stake instead of adding to it.
            s.Do("click Chip0", "click Bet17");
            Assert.DoesNotContain("Bet17/valTxt", s.Show());

            // CancelBetButton refunds every stake, and with nothing left to cancel it is not
            // interactable.
            s.Do("click CancelBetButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            Assert.Contains("CancelBetButton: image CancelBetButton, not interactable", shown);

            // A straight spot takes at most 5000; no chip goes past the balance.
            s.Do("click Chip1000");
            // Bet5 takes five chips to reach 5000 and refuses the sixth; Column1 then takes the
            // remaining 5000, which leaves the balance at 0 so its sixth click adds nothing.
            for (int i = 0; i < 6; i++) s.Do("click Bet5");
            for (int i = 0; i < 6; i++) s.Do("click Column1");
            Assert.Equal(5000, Value("Bet5"));
            Assert.Equal(5000, Value("Column1"));
            Assert.Contains("balanceTxt: \"0.00\"", s.Show());

            // ZoomButton toggles: the first press shows ZoomOn with GreenBg, the second ZoomOff
            // without it.
            s.Do("click ZoomButton");
            shown = s.Show();
            Assert.Contains("zoomTxt: \"ZoomOn\"", shown);
            Assert.Contains("GreenBg: image GreenBg", shown);
            s.Do("click ZoomButton");
            shown = s.Show();
            Assert.Contains("zoomTxt: \"ZoomOff\"", shown);
            Assert.DoesNotContain("GreenBg", shown);

            // With the key expired, the next bet request fails and the session ends on the Login
            // scene.
            s.Post("/player_out", gameData.gameKey);
            s.Do("click Bet1", "click BetButton");
            s.WaitFor("scene Login");
        }

        [Fact]
        public void ADozenAndAColumnWinThroughTheNumbersRelativesWithTheBonusAndTakeRepeatAndReentryWork()
        {
            // Seed 2: round 1 draws 6 with bonus 3.
            using var s = Enter(new ServerOptions { Round = 30, Seed = 2 }, "player2");
            // 6 lies in Dozen1 and Column3 and on Bet6, and Bet20 loses; four stakes of 10 take
            // 40.
            s.Do("click Chip10", "click Bet6", "click Dozen1", "click Column3", "click Bet20", "click BetButton");
            s.WaitFor("msgTxt: \"Bet Accepted\"");
            var won = s.WaitFor("msgTxt: \"Congratulation!!! You Win.\"", 40);
            // (10 x 36 + 10 x 3 + 10 x 3) x 3
            Assert.Contains("totalWinTxt: \"1260\"", won);
            Assert.Contains("Bet6/winMarker: image winMarker", won);
            Assert.Contains("History0/winNoTxt: \"6\"", won);
            // The drawn 6 is shown on a black base in the history.
            Assert.Contains("History0/baseImage: image black", won);
            Assert.Contains("vibrate", s.Errors);
            s.WaitFor("bonusPopup/popup/bonusTxt: \"3X\"");

            s.Do("click TakeButton");
            // Take credits the win: 10000 - 40 + 1260 = 11220.00.
            s.WaitFor("balanceTxt: \"11220.00\"");
            // PrevButton restakes the 40: 11220 - 40 = 11180.00.
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("Dozen1/valTxt: \"10\"", again);
            Assert.Contains("balanceTxt: \"11180.00\"", again);
            s.Do("click BetButton");
            s.WaitFor("msgTxt: \"Bet Accepted\"");

            // Entering again in the same round shows the accepted stakes, with totalBetTxt back at
            // 40.
            s.Do("click exitBtn");
            s.WaitFor("Btn_funroulette1: image");
            s.Do("click Btn_funroulette1");
            var back = s.WaitFor("msgTxt: \"Bet Accepted\"");
            Assert.Contains("Column3/valTxt: \"10\"", back);
            Assert.Contains("totalBetTxt: \"40\"", back);
            s.Do("key escape");
            s.WaitFor("scene Lobby");
        }

        [Fact]
        public void AnUnsentBetGoesOutAtTenTheTableClosesALostRoundClearsAndPrevRepeatsIt()
        {
            // Seed 3: round 1 draws 32.
            using var s = Enter(new ServerOptions { Round = 30, Seed = 3 }, "player3");
            s.Do("click Chip10", "click Bet3");
            // Bet3 is left unsent; the clock starts blinking within 30 s and the bet goes out
            // within 10 s more, after which Bet7 is refused.
            s.WaitFor("clockBaseBlink: image clockBaseBlink", 30);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 10);
            s.Do("click Bet7");
            Assert.DoesNotContain("Bet7/valTxt", s.Show());
            // The drawn 32 shows on a red base and its spot is marked; betting reopens, and the
            // lost Bet3 leaves 9990.00.
            var lost = s.WaitFor("History0/winNoTxt: \"32\"", 30);
            Assert.Contains("History0/baseImage: image red", lost);
            Assert.Contains("Bet32/winMarker: image winMarker", lost);
            Assert.Contains("msgTxt: \"Minimum Bet Is 1\"", lost);
            Assert.DoesNotContain("Bet3/valTxt", lost);
            Assert.Contains("balanceTxt: \"9990.00\"", lost);
            // PrevButton restakes Bet3 for 9980.00, and the repeated bet goes out again without
            // BetButton.
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("Bet3/valTxt: \"10\"", again);
            Assert.Contains("balanceTxt: \"9980.00\"", again);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 25);
            Assert.Equal(5, s.FailedWinRequestsWithoutTheServer()); // maxRetryCount tries, a second apart
        }
    }
}
