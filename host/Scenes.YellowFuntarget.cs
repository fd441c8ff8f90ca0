// The Fun Target Yellow scene as Unity held it (notes/funtarget.md, section D2).
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>
        /// Registers the YellowFuntarget builder under that scene name. Register in Scenes.cs calls
        /// this.
        /// </summary>
        static void RegisterYellowFuntarget()
        {
            Runtime.AddScene("YellowFuntarget", YellowFuntarget);
        }

        static void YellowFuntarget()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<YellowFuntarget>("YellowFuntarget", canvas);
            game.bonusPopup = Kit.BonusPopup(canvas);

            game.BetPosButtons = new Button[10];
            for (int i = 0; i < 10; i++)
            {
                var spot = game.BetPosButtons[i] = Kit.Button("Bet" + i, canvas);
                var pos = spot.gameObject.AddComponent<YellowFunBetPos>();
                pos.manager = game;
                // ButtonImage is the spot button's own Image, not a child image.
                pos.ButtonImage = spot.GetComponent<Image>();
                // The highlight is a child of the spot, so it moves with the button.
                pos.highlight = Kit.Image("highlight", spot.transform).gameObject;
                Kit.Fill(pos);
            }

            var chips = game.coinSelectionManagerClass = Kit.Add<YellowFunCoinSelectionManager>("coinSelectionManager", canvas);
            // There are eight chips, from 1 up to 1000, then 0. The array is shared by game.Coins
            // and the manager's coins.
            int[] chipValues = { 1, 5, 10, 50, 100, 500, 1000, 0 };
            game.Coins = chips.coins = chipValues.Select(v =>
            {
                var button = Kit.Button("Chip" + v, canvas);
                var coin = button.gameObject.AddComponent<YellowFunCoinButton>();
                coin.coinValue = v;
                coin.coinButton = button;
                coin.buttonImage = button.GetComponent<Image>();
                // Each coin is filled before its listener is added. The lambda captures this
                // iteration's coin.
                Kit.Fill(coin);
                button.onClick.AddListener(() => chips.SelectCoin(coin));
                return coin;
            }).ToArray();

            var bonus = game.yellowFunBonusAnimClass = Kit.Add<YellowFunBonusAnim>("bonusAnim", canvas);
            // The bonus sprites go in the order 1x, 2x, 4x, so index 2 is the 4x picture.
            bonus.bonusImgs = new[] { Kit.Sprite("bonus1x"), Kit.Sprite("bonus2x"), Kit.Sprite("bonus4x") };
            bonus.bonusAnimImg = Kit.Image("bonusAnimImg", bonus.transform).gameObject;
            // The animator sits on bonusAnimImg's object, not on the bonusAnim object.
            bonus.bonusAnimator = bonus.bonusAnimImg.AddComponent<Animator>();
            Kit.Fill(bonus);
            // The coin-fall component built by CoinFall is stored in funGreenCoinAnimClass.
            game.funGreenCoinAnimClass = CoinFall(canvas);
            // The spinner is given the same bonus instance the game holds, plus a back-reference
            // to the game.
            game.wheelSpinner = Kit.Add<YellowFunWheelSpinner>("wheel", canvas);
            game.wheelSpinner.yellowFunBonusAnimClass = bonus;
            game.wheelSpinner.yellowFuntargetClass = game;
            // The win manager is both stored on the game and pointed back at it.
            game.yellowFunWinManagerClass = Kit.Add<YellowFunWinManager>("yellowFunWinManager", canvas);
            game.yellowFunWinManagerClass.yellowFuntargetClass = game;
            Kit.Add<escapetolobby>("escapetolobby", canvas);

            game.HistoryBox = Enumerable.Range(0, 10).Select(i =>
            {
                var box = Kit.Add<YellowFunHistoryBox>("History" + i, canvas);
                Kit.Fill(box);
                return box.gameObject;
            }).ToArray();

            // Each handler is a method group bound to this game. CancelBetButton clears all bets.
            game.BetButton = Kit.Button("BetButton", canvas, game.BetButtonClick);
            game.PrevButton = Kit.Button("PrevButton", canvas, game.PrevButtonClick);
            game.TakeButton = Kit.Button("TakeButton", canvas, game.takeButtonClicked);
            game.CancelBetButton = Kit.Button("CancelBetButton", canvas, game.clearAllBetPos_Clicked);
            game.CancelSpecificBetButton = Kit.Button("CancelSpecificBetButton", canvas, game.cancelSpecificBetButton_Clicked);
            Kit.Button("exitBtn", canvas, game.exitButton_clicked);
            // The five animation objects are children of their buttons, so they move and hide with
            // them.
            game.BetButtonAnim = Kit.UI("BetButtonAnim", game.BetButton.transform);
            game.PrevBtnAnim = Kit.UI("PrevBtnAnim", game.PrevButton.transform);
            game.TakeButtonAnim = Kit.UI("TakeButtonAnim", game.TakeButton.transform);
            game.CancelBetButtonAnim = Kit.UI("CancelBetButtonAnim", game.CancelBetButton.transform);
            game.CancelSpecificBetButtonAnim = Kit.UI("CancelSpecificBetButtonAnim", game.CancelSpecificBetButton.transform);
            game.clockBaseBlink = Kit.Image("clockBaseBlink", canvas).gameObject;
            game.needleBlink = Kit.Image("needleBlink", canvas).gameObject;
            // The controller is filled last, once every field above has been set explicitly.
            Kit.Fill(game, canvas);
        }
    }
}
