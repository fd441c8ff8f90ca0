// The Spin2WinPro scene as Unity held it (notes/tplfun.md, section D2).
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>
        /// Registers the Spin2WinPro builder under that scene name. Register in Scenes.cs calls
        /// this.
        /// </summary>
        static void RegisterS2WPro()
        {
            // Spin2WinPro is passed as a method group, so nothing is built here; the scene's
            // objects are created only when the delegate is invoked.
            Runtime.AddScene("Spin2WinPro", Spin2WinPro);
        }

        /// <summary>The coin shower that CoinFlowAnim hides at start and its clip's event hides after it played.</summary>
        static GameObject CoinFlow(Transform canvas) =>
            Animated<CoinFlowAnim>(Kit.Image("CoinFlow", canvas).gameObject, nameof(CoinFlowAnim.StopCoinFlowAnim), 2f);

        /// <summary>An object that plays a clip whose event calls `function` of its script T after `seconds`.</summary>
        static GameObject Animated<T>(GameObject go, string function, float seconds) where T : Component
        {
            // The script T goes on the same object as the Animator. The clip's event names
            // `function` as a string, so that name has to match a method of T; CoinFlow uses
            // nameof to keep that match when the method is renamed.
            go.AddComponent<T>();
            var clip = go.AddComponent<Animator>();
            clip.eventFunction = function;
            // eventTime is in seconds, so CoinFlow's 2f fires StopCoinFlowAnim two seconds into
            // the clip.
            clip.eventTime = seconds;
            return go;
        }

        /// <summary>Chips Chip&lt;value&gt; with their glow, onClick to the manager's SelectCoin.</summary>
        static S2WProCoin[] S2WProChips(S2WProCoinSelectionManager manager, Transform parent, params int[] values) =>
            values.Select(v =>
            {
                // Each chip is named from its value, so the values 1, 5 and 0 give Chip1, Chip5
                // and Chip0.
                var button = Kit.Button("Chip" + v, parent);
                var coin = button.gameObject.AddComponent<S2WProCoin>();
                coin.coinValue = v;
                coin.coinButton = button;
                coin.glowImage = Kit.Image("glow", button.transform);
                // The lambda captures this iteration's coin, so each button selects its own chip.
                // All chips report to the one manager passed in.
                button.onClick.AddListener(() => manager.SelectCoin(coin));
                // ToArray runs the Select at once. Without it, the deferred query would create a
                // fresh set of buttons each time the result was enumerated.
                return coin;
            }).ToArray();

        /// <summary>The win popup: its panel and amount.</summary>
        static S2WProWinPopup S2WWinPopup(Transform canvas)
        {
            var win = Kit.Add<S2WProWinPopup>("WinPopup", canvas);
            // The popup panel is a child of WinPopup and winTxt is a child of the panel, so the
            // amount text moves and hides with the panel.
            win.popup = (RectTransform)Kit.Image("popup", win.transform).transform;
            win.winTxt = Kit.Text("winTxt", win.popup);
            return win;
        }

        /// <summary>The status message with its six sprites, in the order showMessage indexes them.</summary>
        static S2WPopupMessage S2WPopupMessages(Transform canvas)
        {
            var popup = Kit.Add<S2WPopupMessage>("Popupmsg", canvas);
            popup.message = Kit.Image("message", popup.transform).gameObject;
            // The array's positions are the indexes showMessage uses, so reordering these names
            // changes which sprite each message index shows. Kit.Sprite is passed as a method
            // group and is called once per name.
            popup.images = new[] { "placebet", "betok", "lastcall", "nomorebet", "topup", "wait" }.Select(Kit.Sprite).ToArray();
            return popup;
        }

        static void Spin2WinPro()
        {
            var canvas = Kit.Canvas().transform;
            // The controller sits on the canvas, and every reference built below is wired into it.
            var game = Kit.Add<S2WPro>("S2WPro", canvas);
            game.bonusPopup = Kit.BonusPopup(canvas);

            // The array is sized to the ten spots before the loop fills it. Index i holds the
            // button named Bet{i}, so Bet3 sits at index 3.
            game.BetPosButtons = new Button[10];
            for (int i = 0; i < 10; i++)
            {
                var spot = game.BetPosButtons[i] = Kit.Button("Bet" + i, canvas);
                var pos = spot.gameObject.AddComponent<S2WProBetPos>();
                // Every spot points back to the same S2WPro instance.
                pos.manager = game;
                pos.Highlight = Kit.Image("Highlight", spot.transform).gameObject;
                // The spot is filled only after manager and Highlight have been set by hand.
                Kit.Fill(pos);
            }

            var chips = game.coinSelectionManagerClass = Kit.Add<S2WProCoinSelectionManager>("coinSelectionManager", canvas);
            // The chained assignment makes game.Coins and the manager's coins the same array:
            // eight chips, 1 up to 1000, then 0.
            game.Coins = chips.coins = S2WProChips(chips, canvas, 1, 5, 10, 50, 100, 500, 1000, 0);

            // The spinner component lives on the wheel image's own object. The fields assigned
            // after this line hang off that component.
            var wheel = game.wheelSpinner = Kit.Image("wheel", canvas).gameObject.AddComponent<S2WProWheelSpinner>();
            wheel.S2WProClass = game;
            wheel.BonusAnim = Kit.Image("BonusAnim", canvas).gameObject;
            var finalBonus = Kit.Image("FinalBonus", canvas);
            wheel.FinalBonus = finalBonus.gameObject;
            // FinalBonus's object and its RectTransform come from the same image, so both fields
            // describe one element.
            wheel.RectFinalBonus = finalBonus.rectTransform;
            wheel.FinalWinNoTxt = Kit.Text("FinalWinNoTxt", canvas);
            wheel.RectFinalWinNoTxt = wheel.FinalWinNoTxt.rectTransform;
            // Eleven sprites with the "bonus" prefix are requested through Sprites for the
            // spinner.
            wheel.bonusSprites = Sprites("bonus", 11);

            // Ten history items, History0 to History9, are each filled and then returned as
            // GameObjects, so HistoryBox holds objects rather than the components.
            game.HistoryBox = Enumerable.Range(0, 10).Select(i =>
            {
                var box = Kit.Add<S2WProHistoryItem>("History" + i, canvas);
                Kit.Fill(box);
                return box.gameObject;
            }).ToArray();
            game.HistorySprites = Sprites("history", 10);

            // Each handler is a method group bound to this scene's game instance. Note that
            // RepeatButton is wired to PrevButtonClick.
            game.OddButton = Kit.Button("OddButton", canvas, game.ODDButton_Clicked);
            game.EvenButton = Kit.Button("EvenButton", canvas, game.EVENButton_Clicked);
            game.DoubleButton = Kit.Button("DoubleButton", canvas, game.DoubleButtonClick);
            game.RepeatButton = Kit.Button("RepeatButton", canvas, game.PrevButtonClick);
            game.ClearButton = Kit.Button("ClearButton", canvas, game.clearAllBetPos_Clicked);
            game.SpinButton = Kit.Button("SpinButton", canvas, game.SpinButtonClick);
            game.StopButton = Kit.Button("StopButton", canvas, game.StopButtonClick);
            game.PlusButton = Kit.Button("PlusButton", canvas, game.PLUSButtonClicked);
            game.MinusButton = Kit.Button("MinusButton", canvas, game.MINUSButtonClicked);
            // The exit button is not stored; only its onClick link to exitButton_clicked matters.
            Kit.Button("exitBtn", canvas, game.exitButton_clicked);

            game.wheelBlackHighlight = Kit.Image("wheelBlackHighlight", canvas).gameObject;
            game.wheelRingLight = Kit.Image("wheelRingLight", canvas).gameObject;
            game.wheelCenterRingLight = Kit.Image("wheelCenterRingLight", canvas).gameObject;
            // CoinFlow returns the object that Animated prepared with CoinFlowAnim and its timed
            // clip.
            game.CoinFlow = CoinFlow(canvas);
            game.WinPopupClass = S2WWinPopup(canvas);
            game.Popupmsg = S2WPopupMessages(canvas);
            Kit.Add<escapetolobby>("escapetolobby", canvas);
            // The controller is filled last, once every field above has been set explicitly.
            Kit.Fill(game, canvas);
        }
    }
}
