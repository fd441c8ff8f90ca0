// The BlueRoulette and GreenRoulette scenes as Unity held them (notes/roulette2.md, section D): the same classes,
// the same default server port, another scene name and art.
using UnityEngine;
using UnityEngine.StandIn;

namespace GameHost
{
    static partial class Scenes
    {
        static void RegisterBlueRoulette()
        {
            Runtime.AddScene("BlueRoulette", BlueRoulette);
            // GreenRoulette reuses this builder, so both scenes get identical objects and differ
            // here only by scene name.
            Runtime.AddScene("GreenRoulette", BlueRoulette);
        }

        static void BlueRoulette()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<managerBlueRoulette>("managerBlueRoulette", canvas);
            game.serverIP = ServerHost;
            game.bonusPopup = Kit.BonusPopup(canvas);

            (game.BetPosButtons, game.TablePositions) = RouletteTable<BlueRouletteBetPos>(Kit.UI("table", canvas).transform, false, pos =>
            {
                pos.manager = game;
                pos.dispCoin = Sprites("coin", 7);
                // Only spots the table gave a win marker get the animation.
                if (pos.winMarker) Animated<RouletteWinMarker>(pos.winMarker, nameof(RouletteWinMarker.StopHighlightAnim), 2f);
            });
            // Has to follow the table, because the racetrack indexes TablePositions by pocket
            // number.
            game.NeighbourPositions = Racetrack<BlueNeighbourBetPos>(canvas, game.TablePositions, pos => pos.manager = game);
            game.Coins = RouletteCoins(canvas, out game.coinSelectionManagerClass);
            // Coins[8] is the 0 chip, the last of the nine values RouletteCoins makes, so the
            // remove button is the eraser chip.
            game.RemoveButton = game.Coins[8].coinButton;

            var wheel = game.wheelSpinner = Kit.Add<BlueRouletteWheel>("wheelSpinner", canvas);
            wheel.wheel = Kit.Image("wheel", wheel.transform).rectTransform;
            wheel.ballPivot = (RectTransform)Kit.UI("ballPivot", wheel.transform).transform;
            wheel.ball = Kit.Image("ball", wheel.ballPivot).rectTransform;
            wheel.manager = game;
            var side = wheel.roundWheel = Kit.Add<sideWheel>("roundWheel", canvas);
            side.roundWheel = Kit.Image("sideWheel", side.transform).rectTransform;
            side.winBall = Kit.Image("winBall", side.transform).gameObject;

            game.Historymanager = RouletteHistory(canvas);
            game.Popupmsg = RoulettePopup(canvas);
            game.timerFillImage = Kit.Image("timerFillImage", canvas);
            game.networkErrorMsg = Kit.Image("networkErrorMsg", canvas).gameObject;

            game.DoubleButton = Kit.Button("DoubleButton", canvas, game.DoubleButtonClick);
            game.RepeatButton = Kit.Button("RepeatButton", canvas, game.PrevButtonClick);
            game.ClearButton = Kit.Button("ClearButton", canvas, game.clearAllBetPos_Clicked);
            game.RulesButton = Kit.Button("RulesButton", canvas, game.showRules);
            game.CloseButton = Kit.Button("CloseButton", canvas, game.exitButton_clicked);
            game.Rules = Kit.Image("Rules", canvas).gameObject;
            Kit.Button("closeRulesBtn", game.Rules.transform, game.hideRules);
            game.coinFlyAnim = Animated<rouletteCoinFlyAnim>(Kit.Image("coinFlyAnim", canvas).gameObject, nameof(rouletteCoinFlyAnim.StopAnim), 2f);
            Kit.Add<escapetolobby>("escapetolobby", canvas);
            Kit.Fill(game, canvas);
        }
    }
}
