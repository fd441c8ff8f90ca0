// Jeeto Rashi Timer (scene JeetoRashiTimer, G-24) through the host and the server stand-in's websocket rounds.
// Round 1 starts with the server; a seeded server draws known rounds.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    public class JeetoRashiTimerTests
    {
        /// <summary>Logs in and enters a rashi game through its hidden lobby button; returns once betting is open.</summary>
        internal static Session Enter(ServerOptions options, string player, string button)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.OpenHidden(button);
            s.WaitFor("msgTxt: \"Place your chips\"", 45);
            return s;
        }

        /// <summary>Chips, spots, hold, double, clear, the table's limits and the info page, all in one betting window.</summary>
        internal static void TableRules(Session s)
        {
            s.Do("click Chip10", "click Bet3", "click Bet3", "click Bet3 right");
            var shown = s.Show();
            Assert.Contains("Bet3/valTxt: \"10\"", shown);
            Assert.Contains("balanceTxt: \"9990.00\"", shown);
            Assert.Contains("totalBetTxt: \"10.00\"", shown);
            s.Do("hold Bet4 1");
            int held = int.Parse(Player.Find("Bet4/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            s.Do("click DoubleButton");
            shown = s.Show();
            Assert.Contains("Bet3/valTxt: \"20\"", shown);
            Assert.Contains($"Bet4/valTxt: \"{2 * held}\"", shown);
            s.Do("click Chip0", "click Bet3");
            Assert.DoesNotContain("Bet3/valTxt", s.Show());
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            Assert.Contains("ClearButton: image ClearButton, not interactable", shown);

            // A second finger presses the held spot; the one release ends the repeat.
            s.Do("click Chip10");
            s.HoldWithASecondPointer(0.8, "Bet6");
            int Stake() => int.Parse(Session.Text("Bet6/valTxt"));
            int released = Stake();
            s.Wait(0.5);
            Assert.Equal(released, Stake());
            Assert.InRange(released, 10, 50);
            s.Do("click ClearButton");

            // A spot holds 5000 at most; a chip above the balance asks for a top-up.
            s.Do("click Chip1000", "hold Bet5 1.5", "hold Bet11 1.5", "click Bet7");
            shown = s.Show();
            Assert.Contains("Bet5/valTxt: \"5000\"", shown);
            Assert.Contains("Bet11/valTxt: \"5000\"", shown);
            Assert.DoesNotContain("Bet7/valTxt", shown);
            Assert.Contains("balanceTxt: \"0.00\"", shown);
            Assert.Contains("msgTxt: \"Topup your account\"", shown);
            s.Do("click ClearButton", "click InfoButton");
            shown = s.Show();
            Assert.Contains("Infpage/totalBetTxt: \"0.00\"", shown);
            s.Do("click closeInfoBtn");
            Assert.DoesNotContain("Infpage", s.Show());
        }

        [Fact]
        public void ChipsSpotsHoldDoubleClearLimitsAndTheInfoPageFollowTheTableAndCloseTheBackKeyAndALostServerLeave()
        {
            using var s = Enter(new ServerOptions { Round = 40 }, "player1", "Btn_jeetoRashiTimer");
            TableRules(s);
            s.Do("click CloseButton");
            s.WaitFor("Btn_funtargetGreen: image");
            s.OpenHidden("Btn_jeetoRashiTimer");
            s.WaitFor("scene JeetoRashiTimer");
            s.Do("key escape");
            s.WaitFor("Btn_funtargetGreen: image");
            s.OpenHidden("Btn_jeetoRashiTimer");
            s.WaitFor("msgTxt: \"", 10);
            s.StopServer();
            s.WaitFor("networkErrorMsg: image networkErrorMsg", 10);
        }

        /// <summary>
        /// Seed 10: round 1 draws 11 with bonus 2, round 2 draws 9. A bet on every spot goes out at 5 s and wins
        /// on spot 11; the next round repeats it less spot 9 and loses; the key expires before the refresh.
        /// </summary>
        internal static void RoundWonRepeatedAndLost(Session s, string handId, System.Action<Session> atSpin = null, System.Action<Session> atNextRound = null)
        {
            s.Do("click Chip10");
            for (int i = 0; i < 12; i++) s.Do("click Bet" + i);
            Assert.Contains("balanceTxt: \"9880.00\"", s.Show());
            s.WaitFor("msgTxt: \"Last chance\"", 20);
            Assert.Contains("timerTxt: \"10\"", s.Show());
            s.WaitFor("msgTxt: \"No more bets\"", 6);
            Assert.Contains("Bet0: image Bet0, not interactable", s.Show());
            s.WaitFor("msgTxt: \"Bet accepted successfully\"", 5);
            s.WaitFor("timerTxt: \"00\"", 5);
            atSpin?.Invoke(s);

            var won = s.WaitFor("popup/winTxt: \"220\"", 20);
            Assert.Contains("FinalWinSymbol: image winSymbol11", won);
            Assert.Contains("FinalBonus: image bonus2", won);
            Assert.Contains("History0/historyImage: image history11", won);
            Assert.Contains("History0/txtBonus: \"2x\"", won);
            Assert.Contains("totalWinTxt: \"220.00\"", won);
            Assert.Contains("balanceTxt: \"10100.00\"", won);
            Assert.Contains("CoinFlow: image CoinFlow", won);
            s.Do("click InfoButton");
            var info = s.Show();
            Assert.Contains("historyRow(Clone)/bonusTxt: \" - 2x\"", info);
            Assert.Contains("Infpage/totalWinTxt: \"220.00\"", info);

            // The next round shows the refreshed round number; Repeat re-places all twelve spots, spot 9 is taken back.
            var next = s.WaitFor("msgTxt: \"Place your chips\"", 10);
            Assert.Contains($"handIdTxt: \"{handId}2\"", next);
            Assert.DoesNotContain("valTxt", next);
            Assert.DoesNotContain("CoinFlow", next);
            atNextRound?.Invoke(s);
            s.Do("click RepeatButton", "click Bet9 right");
            next = s.Show();
            Assert.Contains("Bet11/valTxt: \"10\"", next);
            Assert.DoesNotContain("Bet9/valTxt", next);
            Assert.Contains("balanceTxt: \"9990.00\"", next);
            Assert.Contains("totalBetTxt: \"110.00\"", next);
            s.Post("/player_out", gameData.gameKey);
            var lost = s.WaitFor("History0/historyImage: image history9", 40);
            Assert.Contains("History1/historyImage: image history11", lost);
            Assert.Contains("totalWinTxt: \"0.00\"", lost);
            Assert.DoesNotContain("popup/winTxt", lost);
            s.WaitFor("scene Login", 5);
        }

        [Fact]
        public void ABetOnEverySpotGoesOutAtFiveWinsOnSpotElevenRepeatsItLosesTheNextRoundAndAnExpiredKeyGoesToLogin()
        {
            using var s = Enter(new ServerOptions { Round = 20, Seed = 10 }, "player2", "Btn_jeetoRashiTimer");
            RoundWonRepeatedAndLost(s, "JR16");
        }
    }
}
