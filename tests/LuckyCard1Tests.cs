// Lucky Card 1 (scene LuckyCard1, G-24), Jeeto Rashi's twin with twelve cards, through the host and the server
// stand-in's websocket rounds.
using StandInServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reuses Jeeto Rashi's helpers, passing the Btn_luckyCard1 button so the same table rules and
    /// round checks run on this game.
    /// </summary>
    public class LuckyCard1Tests
    {
        [Fact]
        public void ChipsSpotsHoldDoubleClearLimitsAndTheInfoPageFollowTheTableAndCloseTheBackKeyAndALostServerLeave()
        {
            using var s = JeetoRashiTimerTests.Enter(new ServerOptions { Round = 40 }, "player1", "Btn_luckyCard1");
            JeetoRashiTimerTests.TableRules(s);
            s.Do("click CloseButton");
            s.WaitFor("Btn_funtargetGreen: image");
            s.OpenHidden("Btn_luckyCard1");
            s.WaitFor("scene LuckyCard1");
            s.Do("key escape");
            s.WaitFor("Btn_funtargetGreen: image");
            s.OpenHidden("Btn_luckyCard1");
            // Any message shows the game is running; once the server stops, the network error
            // image must appear within 10 s.
            s.WaitFor("msgTxt: \"", 10);
            s.StopServer();
            s.WaitFor("networkErrorMsg: image networkErrorMsg", 10);
        }

        [Fact]
        public void ABetOnEverySpotGoesOutAtFiveWinsOnCardElevenRepeatsItLosesTheNextRoundAndAnExpiredKeyGoesToLogin()
        {
            using var s = JeetoRashiTimerTests.Enter(new ServerOptions { Round = 20, Seed = 10 }, "player2", "Btn_luckyCard1");
            // The hand id is expected to start with "JR16" here as well, so the next round must
            // show "JR162".
            JeetoRashiTimerTests.RoundWonRepeatedAndLost(s, "JR16");
        }
    }
}
