// The roulette scenes as Unity held them (notes/roulette1.md, section D), and the roulette table that
// every roulette game's scene holds, built from the table's rules.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>
        /// Two scenes share the roulette table builder: the European one with a single zero and the
        /// American one with 00.
        /// </summary>
        static void RegisterRoulette()
        {
            Runtime.AddScene("FunRouletteEuropean", FunRouletteEuropean);
            Runtime.AddScene("AmericanFunRlt", AmericanFunRlt);
        }

        /// <summary>A bet spot of a roulette table: its name, its Type (which sets its payout) and the numbers it pays on.</summary>
        record RouletteSpot(string Name, string Type, int[] Numbers);

        /// <summary>
        /// The red numbers of the wheel. Red and Black below divide 1 to 36 by this list, so 0 and
        /// 00 fall into neither group.
        /// </summary>
        static readonly int[] RedNumbers = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

        /// <summary>
        /// The spots of a single-zero table (156) or of a double-zero table, where 37 is "00": straights, splits, trios,
        /// streets, corners, lines, columns, dozens and the six even-money groups.
        /// </summary>
        static List<RouletteSpot> RouletteSpots(bool doubleZero)
        {
            // Spots are appended in a fixed order, straights first; RouletteTable depends on the
            // Button list it builds keeping this same order.
            var spots = new List<RouletteSpot>();
            // Label writes 37 as 00, so double-zero names read Bet00 and Split0-00.
            string Label(int n) => n == 37 ? "00" : n.ToString();
            void Add(string type, string name, IEnumerable<int> numbers) => spots.Add(new RouletteSpot(name, type, numbers.ToArray()));
            // AddJoined puts the labels after the prefix, joined by dashes; for example, Trio with
            // 0, 37 and 2 gives Trio0-00-2.
            void AddJoined(string type, string prefix, params int[] numbers) => Add(type, prefix + string.Join("-", numbers.Select(Label)), numbers);

            int[] zeros = doubleZero ? new[] { 0, 37 } : new[] { 0 };
            // Each zero borders these numbers of the first street.
            int[][] zeroRow = doubleZero ? new[] { new[] { 0, 1, 2 }, new[] { 37, 2, 3 } } : new[] { new[] { 0, 1, 2, 3 } };
            // This makes 37 straights on a single-zero table and 38 with 00.
            foreach (int n in zeros.Concat(Enumerable.Range(1, 36))) Add("Straight", "Bet" + Label(n), new[] { n });
            // Each row begins with its zero. Single zero's row 0,1,2,3 gives the splits 0-1, 0-2
            // and 0-3; the double-zero rows 0,1,2 and 00,2,3 give 0-1, 0-2, 00-2 and 00-3.
            foreach (var row in zeroRow)
                foreach (int n in row.Skip(1)) AddJoined("Splits", "Split", row[0], n);
            // The double-zero table adds a split between its two zeros, and further down the trio
            // 0-00-2.
            if (doubleZero) AddJoined("Splits", "Split", 0, 37);
            for (int n = 1; n <= 36; n++)
            {
                // n % 3 != 0 skips the right column, so n and n+1 always share a street: 2 and 3
                // are joined, but 3 and 4 are not. This gives 24 side splits.
                if (n % 3 != 0) AddJoined("Splits", "Split", n, n + 1);
                // n <= 33 keeps n+3 within 36, which gives 33 splits between rows.
                if (n <= 33) AddJoined("Splits", "Split", n, n + 3);
            }
            foreach (var row in zeroRow)
                for (int i = 1; i + 1 < row.Length; i++) AddJoined("Trios", "Trio", row[0], row[i], row[i + 1]);
            if (doubleZero) AddJoined("Trios", "Trio", 0, 37, 2);
            // Streets start at 1, 4 and so on up to 34, giving twelve streets of three numbers
            // each.
            for (int n = 1; n <= 34; n += 3) Add("Streets", "Street" + n, Enumerable.Range(n, 3));
            for (int n = 1; n <= 32; n++)
                if (n % 3 != 0) Add("Corner", $"Corner{n}-{n + 4}", new[] { n, n + 1, n + 3, n + 4 });
            // A line is two adjacent streets, starting at 1 and ending with Line31-36, which makes
            // eleven lines.
            for (int n = 1; n <= 31; n += 3) Add("Lines", $"Line{n}-{n + 5}", Enumerable.Range(n, 6));
            // Column c holds c, c+3 and so on up to c+33; for example, Column1 is 1, 4, ..., 34.
            for (int c = 1; c <= 3; c++) Add("Columns", "Column" + c, Enumerable.Range(0, 12).Select(i => c + 3 * i));
            // Dozen1 covers 1 to 12 and Dozen3 covers 25 to 36.
            for (int d = 0; d < 3; d++) Add("Twelves", "Dozen" + (d + 1), Enumerable.Range(12 * d + 1, 12));
            var all = Enumerable.Range(1, 36).ToList();
            Add("Groups", "Low", all.Where(n => n <= 18));
            Add("Groups", "Even", all.Where(n => n % 2 == 0));
            Add("Groups", "Red", all.Where(n => RedNumbers.Contains(n)));
            Add("Groups", "Black", all.Where(n => !RedNumbers.Contains(n)));
            Add("Groups", "Odd", all.Where(n => n % 2 == 1));
            Add("Groups", "High", all.Where(n => n > 18));
            // Totals: a single-zero table has 37+60+2+12+22+11+3+3+6 = 156 spots; a double-zero
            // table has 38+62+3 with the same rest, 160 spots.
            return spots;
        }

        /// <summary>
        /// The table's spots under `table`: each a Button with the game's bet-spot component T, its Type, a coin and a value
        /// text, then set up by the game; a straight spot also holds a hidden win marker and, as relatives, every spot
        /// that pays on its number. Returns the spots (BetPosButtons) and the straight spot of each number (TablePositions).
        /// </summary>
        static (Button[] Spots, Button[] Numbers) RouletteTable<T>(Transform table, bool doubleZero, Action<T> setUp) where T : Component
        {
            var rules = RouletteSpots(doubleZero);
            // ToList runs the Select at once, so every spot is built and set up before relatives
            // are assigned. setUp therefore sees Type, coin, valTxt and any winMarker, but not
            // relatives.
            var spots = rules.Select(rule =>
            {
                var button = Kit.Button(rule.Name, table);
                var pos = button.gameObject.AddComponent<T>();
                Kit.Set(pos, "Type", rule.Type);
                Kit.Set(pos, "glow", Array.Empty<Image>());
                Kit.Set(pos, "coin", Kit.Image("coin", button.transform).gameObject);
                Kit.Set(pos, "valTxt", Kit.Text("valTxt", button.transform));
                // Only straight spots get a win marker, and it is created inactive.
                if (rule.Type == "Straight") Kit.Set(pos, "winMarker", Kit.Image("winMarker", button.transform, active: false).gameObject);
                setUp(pos);
                return pos;
            }).ToList();
            // Indexed by number, with 00 at 37, which is why the double-zero table needs 38 slots.
            var numbers = new Button[doubleZero ? 38 : 37];
            // rules and spots share indexes because spots was made from rules in order; this lets
            // j index rules inside the Where.
            for (int i = 0; i < rules.Count; i++)
            {
                if (rules[i].Type != "Straight") continue;
                int n = rules[i].Numbers[0];
                numbers[n] = spots[i].GetComponent<Button>();
                // A straight's relatives include the straight itself. For 5 they are Bet5,
                // Split4-5, Split5-6, Split2-5, Split5-8, Street4, four corners, Line1-6, Line4-9,
                // Column2, Dozen1, Low, Odd and Red.
                Kit.Set(spots[i], "relatives", spots.Where((_, j) => rules[j].Numbers.Contains(n)).ToArray());
            }
            // The first array follows RouletteSpots order; the second holds one Button per number.
            return (spots.Select(s => s.GetComponent<Button>()).ToArray(), numbers);
        }

        /// <summary>
        /// Eight chip values used by both roulette scenes, in this order.
        /// </summary>
        static readonly int[] RouletteChips = { 1, 5, 10, 50, 100, 500, 1000, 0 };

        static void FunRouletteEuropean()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<funrouletteEu>("funrouletteEu", canvas);
            game.bonusPopup = Kit.BonusPopup(canvas);

            var table = Kit.UI("table", canvas);
            // The zoom component sits on the table object itself, while GreenBg is a separate
            // image directly under the canvas.
            game.tableZoomClass = table.AddComponent<BettingTableZoom>();
            game.tableZoomClass.GreenBg = Kit.Image("GreenBg", canvas).gameObject;
            (game.BetPosButtons, game.TablePositions) = RouletteTable<funrouletteEuBetPos>(table.transform, false, pos =>
            {
                // setUp runs once for each of the 156 spots. Only straights got a marker above, so
                // only they are animated.
                pos.manager = game;
                // The marker's clip hides it when it has played (its Animation Event).
                if (pos.winMarker) Animated<funrouletteEuWinMarker>(pos.winMarker, nameof(funrouletteEuWinMarker.StopHighlightAnim), 5f);
            });

            // The selection manager and game share one coin array, and each chip's click hands the
            // chip itself to SelectCoin.
            var chooser = game.coinSelectionManagerClass = Kit.Add<funrouletteEuCoinSelectionManager>("coinSelectionManager", canvas);
            game.Coins = chooser.coins = RouletteChips.Select(v =>
            {
                var chip = Kit.Button("Chip" + v, canvas).gameObject.AddComponent<funrouletteEuCoinButton>();
                chip.coinValue = v;
                chip.coinButton = chip.GetComponent<Button>();
                chip.glowImage = Kit.Image("chipGlow", chip.transform);
                chip.coinButton.onClick.AddListener(() => chooser.SelectCoin(chip));
                return chip;
            }).ToArray();

            var wheel = game.wheelSpinner = Kit.Add<FunRltWheelNew>("wheelSpinner", canvas);
            wheel.wheel = Kit.Image("wheel", wheel.transform).rectTransform;
            // The ball is a child of ballPivot, and ballPivot is a child of the spinner beside the
            // wheel image, so any rotation of ballPivot carries the ball with it.
            wheel.ballPivot = (RectTransform)Kit.UI("ballPivot", wheel.transform).transform;
            wheel.ball = Kit.Image("ball", wheel.ballPivot).rectTransform;
            wheel.manager = game;
            // The win manager gets a back-reference to game.
            game.WinManagerClass = Kit.Add<funrouletteEuWinManager>("winManager", canvas);
            game.WinManagerClass.funrouletteEuClass = game;

            game.HistoryBox = Enumerable.Range(0, 10).Select(i =>
            {
                var box = Kit.Add<funrouletteEuHistoryBox>("History" + i, canvas);
                // Each history box gets the black, green and red sprites at indexes 0, 1 and 2.
                box.colorBase = new[] { Kit.Sprite("black"), Kit.Sprite("green"), Kit.Sprite("red") };
                Kit.Fill(box);
                return box.gameObject;
            }).ToArray();

            game.BetButton = Kit.Button("BetButton", canvas, game.BetButtonClick);
            game.PrevButton = Kit.Button("PrevButton", canvas, game.PrevButtonClick);
            game.TakeButton = Kit.Button("TakeButton", canvas, game.takeButtonClicked);
            game.CancelBetButton = Kit.Button("CancelBetButton", canvas, game.clearAllBetPos_Clicked);
            game.ZoomButton = Kit.Button("ZoomButton", canvas, game.zoomToggle);
            // ZoomOff is the zoom label's starting text.
            Kit.Text("zoomTxt", game.ZoomButton.transform, "ZoomOff");
            Kit.Button("exitBtn", canvas, game.exitButton_clicked);
            game.BetButtonAnim = Kit.UI("BetButtonAnim", game.BetButton.transform);
            game.PrevBtnAnim = Kit.UI("PrevBtnAnim", game.PrevButton.transform);
            game.TakeButtonAnim = Kit.UI("TakeButtonAnim", game.TakeButton.transform);
            game.CancelBetButtonAnim = Kit.UI("CancelBetButtonAnim", game.CancelBetButton.transform);
            game.clockBaseBlink = Kit.Image("clockBaseBlink", canvas).gameObject;
            Kit.Add<escapetolobby>("escapetolobby", canvas);
            Kit.Fill(game, canvas);
        }

        static void AmericanFunRlt()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<AmericanFunRlt>("AmericanFunRlt", canvas);
            game.bonusPopup = Kit.BonusPopup(canvas);
            // BetLayoutController collects the RectTransforms of the table, wheel, chips and
            // buttons as each is built, and is filled last with a new zoomedLayout object.
            var layout = game.BetLayoutControllerClass = Kit.Add<BetLayoutController>("BetLayoutController", canvas);

            var table = Kit.UI("table", canvas);
            layout.table = (RectTransform)table.transform;
            (game.BetPosButtons, game.TablePositions) = RouletteTable<AmericanFunRltBetPos>(table.transform, true, pos => pos.manager = game);

            var chooser = game.coinSelectionManagerClass = Kit.Add<AmericanFunRltCoinSelectionManager>("coinSelectionManager", canvas);
            // Select's index picks the layout fields chip1 to chip8: Chip1 goes to chip1 and Chip0
            // to chip8.
            game.Coins = chooser.coins = RouletteChips.Select((v, i) =>
            {
                var button = Kit.Button("Chip" + v, canvas);
                var chip = button.gameObject.AddComponent<AmericanFunRltCoinButton>();
                chip.coinValue = v;
                chip.coinButton = button;
                chip.buttonImage = button.GetComponent<Image>();
                // normalSprite captures whatever sprite the button image has at this moment;
                // selectedSprite is a separate sprite named after the chip with Selected added.
                chip.normalSprite = chip.buttonImage.sprite;
                chip.selectedSprite = Kit.Sprite("Chip" + v + "Selected");
                button.onClick.AddListener(() => chooser.SelectCoin(chip));
                Kit.Set(layout, "chip" + (i + 1), button.transform);
                return chip;
            }).ToArray();

            // The wheel, pivot and ball are built in the same tree as in the European scene, plus
            // a diamondAnim child that holds the diamond and diamondAnim images.
            var wheel = game.wheelSpinner = Kit.Add<RouletteControllerAmerican>("wheelSpinner", canvas);
            layout.wheel = (RectTransform)wheel.transform;
            wheel.wheel = Kit.Image("wheel", wheel.transform).rectTransform;
            wheel.ballPivot = (RectTransform)Kit.UI("ballPivot", wheel.transform).transform;
            wheel.ball = Kit.Image("ball", wheel.ballPivot).rectTransform;
            wheel.AmericanFunRltClass = game;
            wheel.diamondAnimClass = Kit.Add<AmericanFnrltDiamondAnim>("diamondAnim", wheel.transform);
            wheel.diamondAnimClass.diamond = Kit.Image("diamond", wheel.diamondAnimClass.transform).gameObject;
            wheel.diamondAnimClass.diamondAnim = Kit.Image("diamondAnim", wheel.diamondAnimClass.transform).gameObject;
            game.WinManagerClass = Kit.Add<AmericanFunRltWinManager>("winManager", canvas);
            game.WinManagerClass.AmericanFunRltClass = game;

            game.HistoryBox = Enumerable.Range(0, 10).Select(i =>
            {
                var box = Kit.Add<AmericanFunRltHistoryBox>("History" + i, canvas);
                Kit.Fill(box);
                return box.gameObject;
            }).ToArray();

            game.BetButton = Kit.Button("BetButton", canvas, game.BetButtonClick);
            game.PrevButton = Kit.Button("PrevButton", canvas, game.PrevButtonClick);
            game.TakeButton = Kit.Button("TakeButton", canvas, game.takeButtonClicked);
            game.CancelBetButton = Kit.Button("CancelBetButton", canvas, game.clearAllBetPos_Clicked);
            game.CancelSpecificBetButton = Kit.Button("CancelSpecificBetButton", canvas, game.cancelSpecificBetButton_Clicked);
            game.ZoomButton = Kit.Button("ZoomButton", canvas, game.zoomButtonClicked);
            // Wheel Zoom: ON is the label's starting text.
            Kit.Text("zoomTxt", game.ZoomButton.transform, "Wheel Zoom: ON");
            Kit.Button("exitBtn", canvas, game.exitButton_clicked);
            game.BetButtonAnim = Kit.UI("BetButtonAnim", game.BetButton.transform);
            game.PrevBtnAnim = Kit.UI("PrevBtnAnim", game.PrevButton.transform);
            game.TakeButtonAnim = Kit.UI("TakeButtonAnim", game.TakeButton.transform);
            game.CancelBetButtonAnim = Kit.UI("CancelBetButtonAnim", game.CancelBetButton.transform);
            game.CancelSpecificBetButtonAnim = Kit.UI("CancelSpecificBetButtonAnim", game.CancelSpecificBetButton.transform);
            game.clockBaseBlink = Kit.Image("clockBaseBlink", canvas).gameObject;
            // The layout takes each button's RectTransform only after all the buttons exist;
            // PrevButton serves as its rebetButton.
            layout.zoomButton = (RectTransform)game.ZoomButton.transform;
            layout.cancelButton = (RectTransform)game.CancelBetButton.transform;
            layout.cancelSpecificButton = (RectTransform)game.CancelSpecificBetButton.transform;
            layout.takeButton = (RectTransform)game.TakeButton.transform;
            layout.betButton = (RectTransform)game.BetButton.transform;
            layout.rebetButton = (RectTransform)game.PrevButton.transform;
            layout.BlackImage = Kit.Image("BlackImage", canvas).gameObject;
            Kit.Fill(layout, Kit.UI("zoomedLayout", canvas).transform);
            Kit.Add<escapetolobby>("escapetolobby", canvas);
            Kit.Fill(game, canvas);
        }
    }
}
