// Khelo Rashi Timer (scene KheloRashiTimer, G-24), Jeeto Rashi's twin with a fill bar and a layout that slides
// between betting and the wheel, through the host and the server stand-in's websocket rounds.
using GameHost;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reuses Jeeto Rashi's entry and round helpers and adds checks on where the wheel layout sits
    /// and how full the timer bar is.
    /// </summary>
    public class KheloRashiTimerTests
    {
        /// <summary>
        /// The wheel layout's anchored y: 800 while betting is open, 0 once it has slid in for the
        /// spin.
        /// </summary>
        static float WheelY => ((RectTransform)Player.Find("WheelItems").transform).anchoredPosition.y;

        [Fact]
        public void ChipsSpotsHoldDoubleClearLimitsAndTheInfoPageFollowTheTableAndCloseTheBackKeyAndALostServerLeave()
        {
            using var s = JeetoRashiTimerTests.Enter(new ServerOptions { Round = 40 }, "player1", "Btn_kheloRashiTimer");
            // Right after entry the wheel sits out at 800, before any spin.
            Assert.Equal(800, WheelY);
            JeetoRashiTimerTests.TableRules(s);
            s.Do("click CloseButton");
            s.WaitFor("Btn_funtargetGreen: image");
            s.OpenHidden("Btn_kheloRashiTimer");
            s.WaitFor("scene KheloRashiTimer");
            s.Do("key escape");
            s.WaitFor("Btn_funtargetGreen: image");
            s.OpenHidden("Btn_kheloRashiTimer");
            s.WaitFor("msgTxt: \"", 10);
            s.StopServer();
            s.WaitFor("networkErrorMsg: image networkErrorMsg", 10);
        }

        [Fact]
        public void ARoundFillsTheBarSlidesTheWheelInAtZeroWinsRepeatsSpotElevenSlidesBackAndLosesTheNext()
        {
            using var s = JeetoRashiTimerTests.Enter(new ServerOptions { Round = 20, Seed = 10 }, "player2", "Btn_kheloRashiTimer");
            s.Wait(1.1); // the first tick
            float fill = Player.Find("timerFillImage").GetComponent<Image>().fillAmount;
            // After the first tick the bar is partly filled, neither empty nor full.
            Assert.InRange(fill, 0.01f, 0.99f);
            // "KR16" is the expected hand-id prefix; the helper checks for "KR162" in the next
            // round.
            JeetoRashiTimerTests.RoundWonRepeatedAndLost(s, "KR16",
                atSpin: _ =>
                {
                    // One second after the timer reaches 00, the wheel has slid to 0 and the bar
                    // is full.
                    s.Wait(1);
                    Assert.Equal(0, WheelY);
                    Assert.Equal(1, Player.Find("timerFillImage").GetComponent<Image>().fillAmount);
                },
                atNextRound: _ =>
                {
                    // One second into the next round the wheel is back at 800.
                    s.Wait(1);
                    Assert.Equal(800, WheelY);
                });
        }
    }
}
