// Andar Bahar (scene AndarBahar, G-14) through the host and the server stand-in's websocket rounds (port 3005).
// A round: 20 s of betting up to the draw, the deal, the next round 12 s after the draw.
using GameHost;
using StandInServer;
using Xunit;

namespace Tests
{
    public class AndarBaharTests
    {
        /// <summary>
        /// Logs in with the password "pass" plus the name's last character and opens the table. The
        /// wait ends only when the Bet0 line finishes right after its image name, without ", not
        /// interactable", so betting is open on return.
        /// </summary>
        static Session Enter(ServerOptions options, string player)
        {
            var s = new Session(options);
            s.LogIn(player, "pass" + player[^1]);
            s.Do("click Btn_andarBahar");
            s.WaitFor("Canvas/Bet0: image Bet0\n");
            return s;
        }

        [Fact]
        public void ChipsSpotsHoldClearDoubleAndTheLimitsFollowTheTableRulesAndExitAndBackKeyLeave()
        {
            // A 30-second round leaves room for the clicks and holds below before bets close.
            using var s = Enter(new ServerOptions { Round = 30 }, "player1");
            var shown = s.Show();
            Assert.Contains("Chip5/glow: image glow", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            // Three clicks of 10 put 30 on Bet3 and the right click takes one chip back off,
            // leaving 20 on the spot and 10000 − 20 = 9980 in the balance.
            s.Do("click Chip10", "click Bet3", "click Bet3", "click Bet3", "click Bet3 right");
            shown = s.Show();
            Assert.Contains("Chip10/glow: image glow", shown);
            Assert.DoesNotContain("Chip5/glow", shown);
            Assert.Contains("Bet3/valTxt: \"20\"", shown);
            Assert.Contains("Bet3/chip: image chip10", shown);
            Assert.Contains("totalBetTxt: \"20.00\"", shown);
            Assert.Contains("balanceTxt: \"9980.00\"", shown);
            s.Do("hold Bet22 1");
            // A held spot keeps adding chips while pressed. How many it adds in one second depends
            // on timing, so the value is read back and checked against a range rather than an
            // exact number.
            int held = int.Parse(Player.Find("Bet22/valTxt").GetComponent<TMPro.TMP_Text>().text);
            Assert.InRange(held, 30, 80);
            // Double doubles every spot, so Bet3 goes from 20 to 40 and Bet22 from held to 2 ×
            // held.
            s.Do("click DoubleButton");
            shown = s.Show();
            Assert.Contains("Bet3/valTxt: \"40\"", shown);
            Assert.Contains($"Bet22/valTxt: \"{2 * held}\"", shown);
            // Clear takes every stake off the table and returns it to the balance. With nothing
            // left to clear, the button turns non-interactable.
            s.Do("click ClearButton");
            shown = s.Show();
            Assert.DoesNotContain("valTxt", shown);
            Assert.Contains("balanceTxt: \"10000.00\"", shown);
            Assert.Contains("ClearButton: image ClearButton, not interactable", shown);

            // A second pointer down on a held spot leaves no repeat going after the release.
            s.HoldWithASecondPointer(1, "Bet5");
            // The total is taken right after the release. Half a second later it must be
            // unchanged, otherwise a repeat is still adding chips.
            string total = Session.Text("totalBetTxt");
            Assert.NotEqual("0.00", total);
            s.Wait(0.5);
            Assert.Contains($"totalBetTxt: \"{total}\"", s.Show());
            s.Do("click ClearButton");

            // A spot holds at most 5000; the balance runs out after two full spots.
            s.Do("click Chip500", "hold Bet0 2", "click Bet0", "hold Bet1 2");
            shown = s.Show();
            Assert.Contains("Bet0/valTxt: \"5000\"", shown);
            Assert.Contains("Bet0/chip: image chip500", shown);
            Assert.Contains("balanceTxt: \"0.00\"", shown);
            // With a zero balance the click on Bet2 adds nothing and brings up the top-up message
            // in both panels.
            s.Do("click Bet2");
            shown = s.Show();
            Assert.DoesNotContain("Bet2/valTxt", shown);
            Assert.Contains("Popupmsg/message: image topup", shown);
            Assert.Contains("Dialogue/message: image topup", shown);

            // Close leaves for the lobby. The reload shows 10000.00 again, so none of these stakes
            // was placed with the server. The escape key leaves the same way.
            s.Do("click CloseButton");
            s.WaitFor("Btn_andarBahar: image");
            s.Do("click Btn_andarBahar");
            s.WaitFor("balanceTxt: \"10000.00\"");
            s.Do("key escape");
            s.WaitFor("Btn_andarBahar: image");
        }

        [Fact]
        public void ARoundOnEverySpotDealsToTheHouseCardsRankPaysTheSideAndRepeatsAndAnExpiredKeyGoesToLogin()
        {
            // Seed 1: round 1 draws the king of diamonds (card26) for Andar, bonus 1; round 2 the ten of clubs (card49) for Andar, bonus 2.
            using var s = Enter(new ServerOptions { Round = 20, Seed = 1 }, "player2");
            // 24 spots of 10 stake 240, leaving 9760.
            s.Do("click Chip10");
            for (int i = 0; i < 24; i++) s.Do("click Bet" + i);
            Assert.Contains("balanceTxt: \"9760.00\"", s.Show());
            // Lastcall comes before the draw. Nomorebet then locks the spots, and betok confirms
            // that the server took the bet.
            s.WaitFor("Popupmsg/message: image lastcall", 20);
            Assert.Contains("Canvas/Bet0: image Bet0, not interactable", s.WaitFor("Dialogue/message: image nomorebet", 6));
            s.WaitFor("Dialogue/message: image betok", 5);
            s.WaitFor("HouseCard: image card26", 8);
            s.WaitFor("Popupmsg/message: image letsplayAB", 2);
            // The server's deal puts cards of other ranks down first, Bahar first. The card of the
            // house card's rank falls last, on Andar for an Andar win. Card39 has the king's rank
            // and card16 is the Bahar card dealt before it.
            var dealt = s.WaitFor("AndarCard: image card39", 10);
            Assert.Contains("BaharCard: image card16", dealt);
            // Only winning spots light up: Bet22 does and Bet23 does not.
            s.WaitFor("Bet22/Highlight: image Highlight", 2);
            Assert.DoesNotContain("Bet23/Highlight", s.Show());
            // King: rank 120, high 20, diamonds 37.5, red 19.5, Andar 19.5.
            var won = s.WaitFor("WinPopup/popup/winTxt: \"216.50\"", 5);
            // 9760 + 216.50 = 9976.50. Round 1 then heads the history with its card and side.
            Assert.Contains("balanceTxt: \"9976.50\"", won);
            Assert.Contains("History0/historyImage: image card26", won);
            Assert.Contains("History0/sideImage: image andar", won);

            var next = s.WaitFor("Dialogue/message: image placebet", 10);
            Assert.DoesNotContain("valTxt", next);
            // A new round starts with an empty table. Repeat replays the 240 of round 1: 9976.50 −
            // 240 = 9736.50.
            s.Do("click RepeatButton");
            var again = s.Show();
            Assert.Contains("Bet9/valTxt: \"10\"", again);
            Assert.Contains("balanceTxt: \"9736.50\"", again);
            s.Do("click ClearButton", "click InfoButton");
            Assert.Contains("RulesScrollRect/rules: image rules", s.Show());
            s.Do("click HistoryButton");
            var rows = s.Show();
            // The history row keeps round 1's 240 staked and 216.50 won.
            Assert.Contains("historyItem(Clone)/gameIdTxt: \"G141\"", rows);
            Assert.Contains("historyItem(Clone)/playTxt: \"240.00\"", rows);
            Assert.Contains("historyItem(Clone)/winTxt: \"216.50\"", rows);
            // After Clear gives back the 240, one chip of 10 on Bet23 leaves 9966.50. The key is
            // then expired once betok confirms the bet.
            s.Do("click InfoCloseButton", "click Chip10", "click Bet23");
            s.WaitFor("Dialogue/message: image betok", 25);
            s.Post("/player_out", gameData.gameKey);
            // The lost round: the deal ends on Andar, nothing is won; the refresh after it finds the key expired.
            var lost = s.WaitFor("AndarCard: image card36", 20);
            // Card49 and card36 share a rank, so the deal ends on Andar. Bet23 loses and the
            // balance stays at 9966.50.
            Assert.Contains("HouseCard: image card49", lost);
            Assert.Contains("balanceTxt: \"9966.50\"", lost);
            Assert.Contains("totalWinTxt: \"0.00\"", lost);
            Assert.DoesNotContain("WinPopup/popup", lost);
            s.WaitFor("scene Login", 5);
        }

        [Fact]
        public void TheServerGoingAwayShowsTheNetworkErrorPanel()
        {
            using var s = Enter(new ServerOptions { Round = 20 }, "player3");
            s.StopServer();
            // Once the server stops, the error panel appears and the spots are locked. Its button
            // leads back to the lobby.
            var gone = s.WaitFor("networkErrorMsg: image networkErrorMsg", 10);
            Assert.Contains("Canvas/Bet0: image Bet0, not interactable", gone);
            s.Do("click networkErrorBtn");
            s.WaitFor("scene Lobby", 5);
        }
    }
}
