// The Fun Target scenes as Unity held them (notes/funtarget.md, section D).
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>
        /// Registers one scene, GreenFuntarget; its builder constructs the whole scene each time it
        /// is called.
        /// </summary>
        static void RegisterFunTarget()
        {
            Runtime.AddScene("GreenFuntarget", GreenFuntarget);
        }

        /// <summary>Numbered sprites as named blank placeholders: name0, name1, ...</summary>
        static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(i => Kit.Sprite(name + i)).ToArray();

        /// <summary>The coin fall that funGreenCoinAnim shows after a win and its clip's event hides after it played.</summary>
        static funGreenCoinAnim CoinFall(Transform canvas)
        {
            // Animated receives the image's GameObject, the stopCoinAnim method name and a length;
            // the funGreenCoinAnim and the Animator are then fetched from what it returns, so that
            // object must carry both or these fields stay null.
            var image = Animated<funGreenCoinAnim>(Kit.Image("coinAnimImg", canvas).gameObject, nameof(funGreenCoinAnim.stopCoinAnim), 2f);
            var coins = image.GetComponent<funGreenCoinAnim>();
            coins.coinAnimImg = image;
            coins.coinAnimator = image.GetComponent<Animator>();
            return coins;
        }

        static void GreenFuntarget()
        {
            var canvas = Kit.Canvas().transform;
            // game is the funtargetGreen controller; each part built below is tied to it, either
            // as a field of game or through a back-reference such as manager or
            // funtargetGreenClass.
            var game = Kit.Add<funtargetGreen>("funtargetGreen", canvas);

            game.bonusPopup = Kit.BonusPopup(canvas);

            // Ten bet spots, Bet0 to Bet9. Each funGreenBetPosNo points back at game and owns a
            // highlight child animated with the StopHighlightAnim name, just as the coin fall is
            // with stopCoinAnim.
            game.BetPosButtons = new Button[10];
            for (int i = 0; i < 10; i++)
            {
                var spot = game.BetPosButtons[i] = Kit.Button("Bet" + i, canvas);
                var pos = spot.gameObject.AddComponent<funGreenBetPosNo>();
                pos.manager = game;
                pos.highlight = Animated<fungreenWinPosHighlight>(Kit.Image("highlight", spot.transform).gameObject,
                    nameof(fungreenWinPosHighlight.StopHighlightAnim), 5f);
                Kit.Fill(pos);
            }

            // Eight chips in this order, named Chip1, Chip5 and so on up to Chip0. game.Chips
            // keeps their Image objects, not the Chip components, and each Chip reaches game
            // through manager.
            int[] chipValues = { 1, 5, 10, 50, 100, 500, 1000, 0 };
            game.Chips = chipValues.Select(v =>
            {
                var image = Kit.Image("Chip" + v, canvas);
                var chip = image.gameObject.AddComponent<Chip>();
                chip.chipVal = v;
                chip.manager = game;
                chip.coinImg = image;
                // The glow is a child of the chip image; chipGlow is that same glow's GameObject,
                // so both fields address one object.
                chip.glowImg = Kit.Image("chipGlow", image.transform);
                chip.chipGlow = chip.glowImg.gameObject;
                return image;
            }).ToArray();

            // The board and the bonus animation are shared: game and wheelSpinner hold the same
            // instances, and wheelSpinner also points back at game.
            var board = Kit.Add<winNumberboxController>("winNumberBoard", canvas);
            board.board = board.gameObject.AddComponent<Image>();
            // Ten sprites, winNumber0 to winNumber9.
            board.sprites = Sprites("winNumber", 10);
            game.winNumberboxControllerClass = board;
            var bonus = game.funGreenBonusAnimClass = Kit.Add<funGreenBonusAnim>("bonusAnim", canvas);
            // Indexes 0, 1 and 2 hold the 1x, 2x and 4x sprites, in that order.
            bonus.bonusImgs = new[] { Kit.Sprite("bonus1x"), Kit.Sprite("bonus2x"), Kit.Sprite("bonus4x") };
            bonus.bonusAnimImg = Kit.Image("bonusAnimImg", bonus.transform).gameObject;
            bonus.bonusAnimator = bonus.bonusAnimImg.AddComponent<Animator>();
            Kit.Fill(bonus);
            game.funGreenCoinAnimClass = CoinFall(canvas);
            game.wheelSpinner = Kit.Add<WheelSpinner>("wheel", canvas);
            game.wheelSpinner.winNumberboxControllerClass = board;
            game.wheelSpinner.funGreenBonusAnimClass = bonus;
            game.wheelSpinner.funtargetGreenClass = game;
            // The win manager and the escape handler are reached only through their own
            // back-reference to game; the scene keeps no other handle on them.
            Kit.Add<ftgWinManager>("ftgWinManager", canvas).funtargetGreenClass = game;
            Kit.Add<escapeFunGreen>("escapeFunGreen", canvas).funtargetGreenClass = game;

            // Ten history boxes, History0 to History9; game keeps their GameObjects, not the
            // funGreenHistoryBox components.
            game.HistoryBox = Enumerable.Range(0, 10).Select(i =>
            {
                var box = Kit.Add<funGreenHistoryBox>("History" + i, canvas);
                Kit.Fill(box);
                return box.gameObject;
            }).ToArray();

            // Each button gets the matching game method as its click handler; the exit button is
            // not stored on game.
            game.BetButton = Kit.Button("BetButton", canvas, game.BetButtonClick);
            game.PrevButton = Kit.Button("PrevButton", canvas, game.PrevButtonClick);
            game.TakeButton = Kit.Button("TakeButton", canvas, game.takeButtonClicked);
            game.ClearButton = Kit.Button("ClearButton", canvas, game.clearAllBetPos_Clicked);
            game.DblButton = Kit.Button("DblButton", canvas, game.DoubleButtonClick);
            Kit.Button("exitBtn", canvas, game.closeThisGame);
            // Each Anim object is created as a child of its button's transform.
            game.BetButtonAnim = Kit.UI("BetButtonAnim", game.BetButton.transform);
            game.PrevBtnAnim = Kit.UI("PrevBtnAnim", game.PrevButton.transform);
            game.TakeButtonAnim = Kit.UI("TakeButtonAnim", game.TakeButton.transform);
            game.clockBaseBlink = Kit.Image("clockBaseBlink", canvas).gameObject;
            // game is filled last, after every explicit assignment above has been made.
            Kit.Fill(game, canvas);
        }
    }
}
