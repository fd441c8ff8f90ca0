// The BrownRoulette scene ("Roulette Spin") as Unity held it (notes/roulette2.md, section D).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        static void RegisterBrownRoulette()
        {
            Runtime.AddScene("BrownRoulette", BrownRoulette);
        }

        /// <summary>The single-zero wheel's pockets in order, as SpinRoulette turns them.</summary>
        static readonly int[] WheelOrder = { 0, 32, 15, 19, 4, 21, 2, 25, 17, 34, 6, 27, 13, 36, 11, 30, 8, 23, 10, 5, 24, 16, 33, 1, 20, 14, 31, 9, 22, 18, 29, 7, 28, 12, 35, 3, 26 };

        static void BrownRoulette()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<BrownRoulette>("BrownRoulette", canvas);
            game.bonusPopup = Kit.BonusPopup(canvas);

            var table = Kit.UI("table", canvas).transform;
            (game.BetPosButtons, game.TablePositions) = RouletteTable<RouletteBetPos>(table, false, pos =>
            {
                pos.manager = game;
                pos.dispCoin = Sprites("coin", 7);
                if (pos.winMarker) Animated<RouletteWinMarker>(pos.winMarker, nameof(RouletteWinMarker.StopHighlightAnim), 2f);
            });
            // The racetrack: each number with its two neighbours on either side of the wheel.
            var track = Kit.UI("racetrack", canvas).transform;
            game.NeighbourPositions = WheelOrder.Select((n, i) =>
            {
                var pos = Kit.Button("Neighbour" + n, track).gameObject.AddComponent<NeighbourBetPos>();
                pos.manager = game;
                pos.glow = Array.Empty<Image>();
                pos.members = Enumerable.Range(i - 2, 5).Select(j => game.TablePositions[WheelOrder[(j + 37) % 37]]).ToArray();
                return pos.GetComponent<Button>();
            }).ToArray();

            var chips = game.coinSelectionManagerClass = Kit.Add<RouletteCoinSelectionManager>("coinSelectionManager", canvas);
            game.Coins = chips.coins = new[] { 2, 5, 10, 20, 50, 100, 500, 1000, 0 }.Select(v =>
            {
                var coin = Kit.Button("Chip" + v, canvas).gameObject.AddComponent<RouletteCoin>();
                coin.coinValue = v;
                coin.coinButton = coin.GetComponent<Button>();
                coin.glowImage = Kit.Image("glow", coin.transform);
                coin.coinButton.onClick.AddListener(() => chips.SelectCoin(coin));
                return coin;
            }).ToArray();
            game.RemoveButton = game.Coins[8].coinButton;

            var wheel = game.wheelSpinner = Kit.Add<SpinRoulette>("wheelSpinner", canvas);
            wheel.wheel = Kit.Image("wheel", wheel.transform).rectTransform;
            wheel.ballPivot = (RectTransform)Kit.UI("ballPivot", wheel.transform).transform;
            wheel.ball = Kit.Image("ball", wheel.ballPivot).rectTransform;
            wheel.manager = game;
            var side = wheel.roundWheel = Kit.Add<BrownRoundRouletteWheel>("roundWheel", canvas);
            side.roundWheel = Kit.Image("sideWheel", side.transform).rectTransform;
            side.winBall = Kit.Image("winBall", side.transform).gameObject;
            side.mainRoulette = wheel;

            var history = game.Historymanager = Kit.Add<RouletteHistoryManager>("history", canvas);
            history.GreenHistory = Enumerable.Range(0, 12).Select(i => Kit.Text("Green" + i, history.transform)).ToArray();
            history.BlackHistory = Enumerable.Range(0, 12).Select(i => Kit.Text("Black" + i, history.transform)).ToArray();
            history.RedHistory = Enumerable.Range(0, 12).Select(i => Kit.Text("Red" + i, history.transform)).ToArray();
            var popup = game.Popupmsg = Kit.Add<popupMessage>("Popupmsg", canvas);
            popup.message = Kit.Image("message", popup.transform).gameObject;
            popup.images = new[] { "placebet", "betok", "lastcall", "nomorebet", "wait", "minimum10" }.Select(Kit.Sprite).ToArray();

            game.DoubleButton = Kit.Button("DoubleButton", canvas, game.DoubleButtonClick);
            game.RepeatButton = Kit.Button("RepeatButton", canvas, game.PrevButtonClick);
            game.ClearButton = Kit.Button("ClearButton", canvas, game.clearAllBetPos_Clicked);
            game.SpinButton = Kit.Button("SpinButton", canvas, game.SpinButtonClick);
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
