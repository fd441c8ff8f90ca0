// Blue Roulette (scene BlueRoulette, G-16) and Green Roulette (scene GreenRoulette, G-15) through the host and the
// server stand-in's timer rounds on port 25009. Seeded servers draw known rounds: round 1 starts with the server.
using GameHost;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BlueRouletteTests
    {
        /// <summary>
        /// Waits for a hand id beginning with "R1", which means the table has loaded its first
        /// round.
        /// </summary>
        static Session Enter(ServerOptions options, string player, string button = "Btn_blueRoulette")
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click " + button);
            s.WaitFor("handIdTxt: \"R1");
            return s;
        }

        /// <summary>
        /// Reads a transform's z angle in degrees, 0 to 360. The wheel checks below compare these
        /// angles within half a degree.
        /// </summary>
        static float Rotation(string name) => Player.Find(name).transform.localEulerAngles.z;
        static Color Fill() => Player.Find("timerFillImage").GetComponent<Image>().color;

        [Fact]
        public void TableAndRacetrackBetsRulesThenAWonRoundWithMarkerBallSideWheelBonusAndRepeat()
        {
            // Seed 4: round 1 draws 30 with bonus 5.
            using var s = Enter(new ServerOptions { Round = 25, Seed = 4 }, "player1");
            var shown = s.Show();
            Assert.Contains("Popupmsg/message: image placebet", shown);
            Assert.Contains("handIdTxt: \"R161\"", shown);
            Assert.Contains("Chip2/glow: image glow", shown);
            Assert.Contains("Chip0: image Chip0, not interactable", shown);
            // Two clicks of 10 less one right click leave 10 on Bet17 and 9990 in the balance.
            // During betting the timer fill is green.
            s.Do("click Chip10", "click Bet17", "click Bet17", "click Bet17 right");
            shown = s.Show();
            Assert.DoesNotContain("Chip2/glow", shown);
            Assert.Contains("Bet17/valTxt: \"10\"", shown);
            Assert.Contains("Bet17/coin: image coin2", shown);
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            Assert.Equal(new Color32(49, 255, 0, 163), Fill());
            // The held amount depends on timing, so it is read back and checked against a range.
            s.Do("hold Split0-1 1");
            int held = int.Parse(Player.Find("Split0-1/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // Neighbour0 puts one chip on 0 and on each of its wheel neighbours 3, 26, 32 and 15.
            // The right click takes all five off again, so Double only doubles Bet17 (10 to 20)
            // and the split.
            s.Do("click Neighbour0");
            shown = s.Show();
            foreach (var n in new[] { 3, 26, 0, 32, 15 }) Assert.Contains($"Bet{n}/valTxt: \"10\"", shown);
            s.Do("click Neighbour0 right", "click DoubleButton");
            shown = s.Show();
            Assert.DoesNotContain("Bet0/valTxt", shown);
            Assert.Contains("Bet17/valTxt: \"20\"", shown);
            Assert.Contains($"Split0-1/valTxt: \"{2 * held}\"", shown);
            // With Chip0 selected, a click removes Bet17's stake. Clear returns the rest and the
            // default Chip2 glows again.
            s.Do("click Chip0", "click Bet17");
            Assert.DoesNotContain("Bet17/valTxt", s.Show());
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            Assert.Contains("Chip2/glow", shown);
            s.Do("click RulesButton");
            Assert.Contains("Rules: image Rules", s.Show());
            s.Do("click closeRulesBtn");
            Assert.DoesNotContain("Rules: image", s.Show());

            // 30 and its neighbours 11, 36, 8, 23, and Black: 60 staked, 30 pays 10 x 36 x 5.
            s.Do("click Chip10", "click Neighbour30", "click Black");
            s.WaitFor("message: image lastcall", 10);
            // Nomorebet locks the spots and the close button and turns the fill yellow. A click
            // after it adds nothing.
            shown = s.WaitFor("message: image nomorebet", 6);
            Assert.Contains("Bet0: image Bet0, not interactable", shown);
            Assert.Contains("CloseButton: image CloseButton, not interactable", shown);
            Assert.Equal(new Color32(244, 250, 0, 163), Fill());
            s.Do("click Bet0");
            Assert.DoesNotContain("Bet0/valTxt", s.Show());
            s.WaitFor("message: image betok", 5);
            var won = s.WaitFor("finalWinNoTxt: \"30\"", 20);
            Assert.Contains("Bet30/winMarker: image winMarker", won);
            Assert.Contains("history/Red0: \"30\"", won);
            // The win shows with its effects, not as the wheel stops.
            Assert.DoesNotContain("totalWinTxt", won);
            Assert.Equal(Color.red, Player.Find("finalWinNoTxt").GetComponent<TMPro.TMP_Text>().color);
            Assert.Equal(new Color32(255, 0, 0, 163), Fill());
            // Pocket 15 of the wheel's 37: the side wheel turns to it, the ball lies in it.
            Assert.Equal(15 * 360.0 / 37, Rotation("sideWheel"), 0.5);
            // The ball's angle relative to the turning wheel is kept positive by +720 and taken
            // modulo 360. It must be the side wheel's angle counted the other way round.
            Assert.Equal(360 - 15 * 360.0 / 37, (Rotation("ballPivot") - Rotation("wheelSpinner/wheel") + 720) % 360, 0.5);
            s.WaitFor("bonusPopup/popup/bonusTxt: \"5X\"", 5);
            shown = s.WaitFor("coinFlyAnim: image coinFlyAnim", 5);
            Assert.Contains("balanceTxt: \"11740.00\"", shown);
            Assert.Contains("totalWinTxt: \"You Won 1800.00\"", shown);
            // The win also calls for a vibration, which the host records among the session's
            // errors.
            Assert.Contains("vibrate", s.Errors);

            // Round 2: the hand id counts on, the marker has gone, Repeat replays the accepted bets.
            shown = s.WaitFor("handIdTxt: \"R162\"", 10);
            Assert.DoesNotContain("winMarker", shown);
            Assert.DoesNotContain("valTxt", shown);
            // Repeat replays round 1's accepted 60: 11740 − 60 = 11680.
            s.Do("click RepeatButton");
            shown = s.Show();
            Assert.Contains("Bet30/valTxt: \"10\"", shown);
            Assert.Contains("Black/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"11680.00\"", shown);
        }

        [Fact]
        public void ABetAboveTheBalanceALostRoundExitAndBackKeyJoiningAfterTheDrawAndTheServerGoingAway()
        {
            // Seed 1: round 1 draws 9.
            using var s = Enter(new ServerOptions { Round = 20, Seed = 1 }, "player2");
            s.Do("click Chip1000");
            // Ten chips of 1000 use the whole balance, so the eleventh is refused with the top-up
            // message.
            for (int i = 0; i < 11; i++) s.Do("click Dozen1");
            var shown = s.Show();
            Assert.Contains("msgTxt: \"TOP UP YOUR ACCOUNT\"", shown);
            Assert.Contains("Dozen1/valTxt: \"10000\"", shown);
            s.Do("click ClearButton", "click Chip10", "click Bet17");
            var lost = s.WaitFor("finalWinNoTxt: \"9\"", 30);
            Assert.Contains("history/Red0: \"9\"", lost);
            Assert.DoesNotContain("totalWinTxt", lost);
            // 9 misses Bet17, so only its 10 is gone and no bonus shows.
            Assert.Contains("balanceTxt: \"9990.00\"", lost);
            Assert.DoesNotContain("bonusPopup/popup", lost);

            // Joining between the draw and the next round: wait for it, the wheel at the last number.
            s.WaitFor("CloseButton: image CloseButton\n", 3);
            s.Do("click CloseButton");
            s.WaitFor("Btn_blueRoulette: image");
            s.Do("click Btn_blueRoulette");
            shown = s.WaitFor("history/Red0: \"9\"");
            Assert.Contains("Popupmsg/message: image wait", shown);
            Assert.Contains("Bet17: image Bet17, not interactable", shown);
            Assert.Contains("ballPivot/ball: image ball", shown);
            Assert.Equal(27 * 360.0 / 37, Rotation("sideWheel"), 0.5); // 9 is pocket 27
            s.Do("key escape");
            s.WaitFor("Btn_blueRoulette: image");
            s.Do("click Btn_blueRoulette");
            s.WaitFor("history/Red0: \"9\"");
            // The rejoined table is left open while the server stops, so the error panel is
            // checked with the spots locked.
            s.StopServer();
            shown = s.WaitFor("networkErrorMsg: image networkErrorMsg", 5);
            Assert.Contains("Bet17: image Bet17, not interactable", shown);
            s.Do("click CloseButton");
            s.WaitFor("scene Lobby");
        }

        [Fact]
        public void GreenRoulettePlaysARoundAndAnExpiredKeyEndsItAtTheRefresh()
        {
            // Seed 1: round 1 draws 9, a red number: Red pays 2.
            using var s = Enter(new ServerOptions { Round = 20, Seed = 1 }, "player3", "Btn_greenRoulette");
            Assert.Contains("handIdTxt: \"R151\"", s.Show());
            Assert.Contains("scene GreenRoulette", s.Show());
            s.Do("click Chip10", "click Red");
            // The socket keeps the player its initial_start named, so the round still pays Red: 10
            // × 2 = 20. Only the balance refresh that follows runs into the expired key and goes
            // to Login.
            s.Post("/player_out", gameData.gameKey);
            var won = s.WaitFor("finalWinNoTxt: \"9\"", 30);
            Assert.DoesNotContain("totalWinTxt", won);
            s.WaitFor("totalWinTxt: \"You Won 20.00\"", 5);
            s.WaitFor("scene Login", 10);
        }
    }
}
