// Fun Roulette American (scene AmericanFunRlt, G-19) through the host and the server stand-in's take-game rounds.
// Seeded servers draw known rounds: round 1 is the round running when the server starts.
using GameHost;
using StandInServer;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FunRouletteAmericanTests
    {
        /// <summary>
        /// Enters straight from the lobby button and treats the minimum-bet message as the sign
        /// that betting is open.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click Btn_funroulette2");
            s.WaitFor("msgTxt: \"Please Bet to Start Game . Minimum Bet = 1\"");
            return s;
        }

        [Fact]
        public void ChipsSpotsCancelLastSpotZoomedLayoutAndClearWorkAndAnExpiredKeyGoesToLogin()
        {
            using var s = Enter(new ServerOptions(), "player1");
            var shown = s.Show();
            Assert.Contains("Chip1: image Chip1Selected", shown);
            // The pattern only accepts a timer under one minute.
            Assert.Matches("timerTxt: \"00:[0-5][0-9]\"", shown);
            Assert.Contains("zoomTxt: \"Wheel Zoom: ON\"", shown);
            // Bet17 ends at 10 after two clicks and one right click; with Bet00 and Red at 10
            // each, 30 is staked and 10000 - 30 = 9970.00.
            s.Do("click Chip10", "click Bet17", "click Bet17", "click Bet17 right", "click Bet00", "click Red");
            shown = s.Show();
            Assert.Contains("Chip10: image Chip10Selected", shown);
            // The trailing newline makes sure Chip1's image is the plain one, not Chip1Selected.
            Assert.Contains("Chip1: image Chip1\n", shown);
            Assert.Contains("Bet17/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"9970.00\"", shown);
            // A bet zooms the layout: the wheel and Take make room for the table.
            Assert.DoesNotContain("wheelSpinner", shown);
            Assert.DoesNotContain("TakeButton", shown);

            // Cancelling the last spot removes only Red, the most recent stake, and the button is
            // not interactable afterwards.
            s.Do("click CancelSpecificBetButton");
            shown = s.Show();
            Assert.DoesNotContain("Red/valTxt", shown);
            Assert.Contains("Bet00/valTxt: \"10\"", shown);
            Assert.Contains("CancelSpecificBetButton: image CancelSpecificBetButton, not interactable", shown);
            // The hold is range-checked because its repeats depend on time; Chip0 then clears
            // Bet17's stake instead of adding to it.
            s.Do("hold Street4 1", "click Chip0", "click Bet17");
            Assert.InRange(int.Parse(Player.Find("Street4/valTxt").GetComponent<TMP_Text>().text), 30, 80);
            Assert.DoesNotContain("Bet17/valTxt", s.Show());

            // The one-second wait lets the zoom change finish before the wheel and Take are
            // checked.
            s.Do("click ZoomButton");
            s.Wait(1);
            shown = s.Show();
            Assert.Contains("zoomTxt: \"Wheel Zoom: OFF\"", shown);
            Assert.Contains("wheelSpinner/wheel", shown);
            Assert.Contains("TakeButton", shown);

            // CancelBetButton refunds all stakes at once.
            s.Do("click CancelBetButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);

            // With the key expired, the next bet request fails and the session ends on the Login
            // scene.
            s.Post("/player_out", gameData.gameKey);
            s.Do("click Chip1", "click Bet1", "click BetButton");
            s.WaitFor("scene Login");
        }

        [Fact]
        public void ADoubleZeroWinsThroughItsRelativesOnTheZoomedWheelAndTakeRepeatAndReentryWork()
        {
            // Seed 89: round 1 draws 37, "00".
            using var s = Enter(new ServerOptions { Round = 30, Seed = 89 }, "player2");
            // Bet00, Split0-00 and Trio00-2-3 all cover 00, and Bet5 does not.
            s.Do("click Chip10", "click Bet00", "click Split0-00", "click Trio00-2-3", "click Bet5", "click BetButton");
            s.WaitFor("msgTxt: \"Bet Accepted\"");
            var spin = s.WaitFor("diamondAnim/diamondAnim: image diamondAnim", 30);
            Assert.Contains("BlackImage: image BlackImage", spin);
            var won = s.WaitFor("msgTxt: \"Congratulation!!! You Win.\"", 15);
            // 10 x 36 + 10 x 18 + 10 x 12
            Assert.Contains("totalWinTxt: \"660\"", won);
            Assert.Contains("Bet00/winMarker: image winMarker", won);
            Assert.Contains("History0/winNoTxt: \"00\"", won);
            // The history shows 00 in green.
            Assert.Equal(Color.green, Player.Find("History0/winNoTxt").GetComponent<TMP_Text>().color);

            // Take credits the win; PrevButton appears afterwards and restakes the round's bets,
            // which BetButton sends again.
            s.Do("click TakeButton");
            s.WaitFor("balanceTxt: \"10620.00\"");
            s.WaitFor("PrevButton");
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("Trio00-2-3/valTxt: \"10\"", again);
            Assert.Contains("balanceTxt: \"10580.00\"", again);
            s.Do("click BetButton");
            s.WaitFor("msgTxt: \"Bet Accepted\"");

            // Leaving through exitBtn and entering again in the same round shows the accepted
            // stakes, and escape then leaves for the lobby.
            s.Do("click exitBtn");
            s.WaitFor("Btn_funroulette2: image");
            s.Do("click Btn_funroulette2");
            var back = s.WaitFor("msgTxt: \"Bet Accepted\"");
            Assert.Contains("Split0-00/valTxt: \"10\"", back);
            s.Do("key escape");
            s.WaitFor("scene Lobby");
        }

        [Fact]
        public void AnUnsentBetGoesOutAtTenALostRoundClearsAndPrevRepeatsIt()
        {
            // Seed 3: round 1 draws 32.
            using var s = Enter(new ServerOptions { Round = 30, Seed = 3 }, "player3");
            // Bet3 is staked but BetButton is never pressed; the bet is sent by itself, and after
            // that Bet7 is refused.
            s.Do("click Chip10", "click Bet3");
            s.WaitFor("msgTxt: \"Bet Accepted\"", 30);
            s.Do("click Bet7");
            Assert.DoesNotContain("Bet7/valTxt", s.Show());
            var lost = s.WaitFor("History0/winNoTxt: \"32\"", 30);
            // A losing 32 is shown in red.
            Assert.Equal(Color.red, Player.Find("History0/winNoTxt").GetComponent<TMP_Text>().color);
            // After the round, betting reopens, Bet3 is cleared and the balance is 10000 - 10 =
            // 9990.00.
            Assert.Contains("msgTxt: \"Please Bet to Start Game . Minimum Bet = 1\"", lost);
            Assert.DoesNotContain("Bet3/valTxt", lost);
            Assert.Contains("balanceTxt: \"9990.00\"", lost);
            // PrevButton restakes Bet3 (9990 - 10 = 9980.00), and the repeated bet is again sent
            // without BetButton.
            s.Do("click PrevButton");
            var again = s.Show();
            Assert.Contains("Bet3/valTxt: \"10\"", again);
            Assert.Contains("balanceTxt: \"9980.00\"", again);
            Assert.Contains("BetButton: image BetButton", again);
            s.WaitFor("msgTxt: \"Bet Accepted\"", 25);
            Assert.Equal(5, s.FailedWinRequestsWithoutTheServer()); // maxRetryCount tries, a second apart
        }
    }
}
