// The Triple Fun scene as Unity held it (notes/tplfun.md, section D1).
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>
        /// Registers the TripleFun builder under that scene name. Register in Scenes.cs calls this.
        /// </summary>
        static void RegisterTripleFun()
        {
            Runtime.AddScene("TripleFun", TripleFun);
        }

        /// <summary>A bet spot named after the number it shows (Bet7, Bet07, Bet007), of type Single, Double or Triple.</summary>
        static Button TplFunSpot(string name, Transform parent, TplFun game, string type)
        {
            // The caller chooses the name. The single board passes Bet{i}, and TplFunBoard passes
            // two- or three-digit padded names.
            var spot = Kit.Button(name, parent);
            var pos = spot.gameObject.AddComponent<TplFunBetPos>();
            pos.manager = game;
            // betPosType is one of the strings "Single", "Double" or "Triple" that the callers
            // pass.
            pos.betPosType = type;
            pos.baseImage = Kit.Image("baseImage", spot.transform);
            pos.highLight = Kit.Image("highLight", spot.transform).gameObject;
            pos.posTxtOut = Kit.Text("posTxtOut", spot.transform);
            pos.posTxtIn = Kit.Text("posTxtIn", spot.transform);
            pos.valTxt = Kit.Text("valTxt", spot.transform);
            return spot;
        }

        /// <summary>A board of 100 spots in ten rows, with its row, column and whole-board buttons.</summary>
        static Double TplFunBoard(string name, Transform parent, TplFun game, string type, int tab)
        {
            var board = Kit.Add<Double>(name, parent);
            board.parentType = type;
            board.TripletabId = tab;
            // Triple boards use three digits and Double boards two. For example, tab 3, row 4,
            // column 7 gives 347, which becomes "Bet347". On the Double board (tab 0), row 0,
            // column 7 gives 7, which "D2" pads to "Bet07".
            string digits = type == "Triple" ? "D3" : "D2";
            // Ten rows of ten spots are created, and each row array goes into the board's field
            // Row0 to Row9, named by a string through Kit.Set.
            for (int row = 0; row < 10; row++)
                Kit.Set(board, "Row" + row, Enumerable.Range(0, 10)
                    .Select(col => TplFunSpot("Bet" + (tab * 100 + row * 10 + col).ToString(digits), board.transform, game, type)).ToArray());
            // There are 21 names in this order: Row0 to Row9, Col0 to Col9, then All.
            // AllRowColButtons keeps the same indexes, so index 10 is Col0 and index 20 is All.
            var names = Enumerable.Range(0, 10).Select(i => "Row" + i).Concat(Enumerable.Range(0, 10).Select(i => "Col" + i)).Append("All");
            board.AllRowColButtons = names.Select(n =>
            {
                var button = Kit.Button(n, board.transform);
                // The RowColAll buttons point to the game, not to the board they sit on.
                button.gameObject.AddComponent<RowColAll>().manager = game;
                return button;
            }).ToArray();
            return board;
        }

        static void TripleFun()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<TplFun>("TplFun", canvas);
            game.bonusPopup = Kit.BonusPopup(canvas);

            var wheels = Kit.UI("wheels", canvas);
            // Range(1, 3) yields 1, 2 and 3, giving Wheel1 to Wheel3. The tuple assignment below
            // maps array indexes 0 to 2 onto wheel1 to wheel3.
            var controllers = Enumerable.Range(1, 3).Select(i =>
            {
                var wheel = Kit.Add<TplFunWheelController>("Wheel" + i, wheels.transform);
                // Each controller's wheel field is its own RectTransform, split into 10 segments.
                Kit.Set(wheel, "wheel", (RectTransform)wheel.transform);
                Kit.Set(wheel, "totalSegments", 10);
                wheel.TplFunClass = game;
                return wheel;
            }).ToArray();
            (game.wheel1, game.wheel2, game.wheel3) = (controllers[0], controllers[1], controllers[2]);

            game.singleBets = Kit.Add<Single>("singlePanel", canvas);
            // The single panel's spots are named without padding, Bet0 to Bet9.
            game.singleBets.BetPosButtons = Enumerable.Range(0, 10).Select(i => TplFunSpot("Bet" + i, game.singleBets.transform, game, "Single")).ToArray();
            // The Double board is built with tab 0, so its names run from Bet00 to Bet99.
            game.doubleBets = TplFunBoard("doublePanel", canvas, game, "Double", 0);
            game.tripleBets = Kit.Add<Triple>("triplePanel", canvas);
            var tabs = game.tabSelectionManagerClass = Kit.Add<TplFunTabSelectionManager>("tabs", game.tripleBets.transform);
            tabs.manager = game;
            tabs.Tabs = Enumerable.Range(0, 10).Select(i =>
            {
                var button = Kit.Button("Tab" + i, tabs.transform);
                var tab = button.gameObject.AddComponent<TplFunTab>();
                tab.TabButton = button;
                tab.TabId = i;
                // PosName is the tab's three-digit range. For example, i = 2 gives "200-299", and
                // i = 0 gives "000-099".
                tab.PosName = $"{i * 100:D3}-{i * 100 + 99:D3}";
                tab.PosTxt = Kit.Text("PosTxt", button.transform);
                tab.buttonImage = button.GetComponent<Image>();
                tab.normalSprite = Kit.Sprite("tabNormal");
                tab.selectedSprite = Kit.Sprite("tabSelected");
                // The lambda captures this iteration's tab, so each button selects its own tab.
                button.onClick.AddListener(() => tabs.SelectTab(tab));
                return tab;
            }).ToArray();
            // Triple board i is built with tab i, so Triple4 holds Bet400 to Bet499. Each board
            // also gets a TriplePanel whose PanelId equals i.
            game.tripleBets.DoublePanels = Enumerable.Range(0, 10).Select(i =>
            {
                var board = TplFunBoard("Triple" + i, game.tripleBets.transform, game, "Triple", i);
                var panel = board.gameObject.AddComponent<TriplePanel>();
                panel.PanelId = i;
                panel.borders = new[] { Kit.Image("border", board.transform) };
                return board;
            }).ToArray();
            // tabs.TriplePanel takes the boards' objects in the same order, so tab i, PanelId i
            // and TriplePanel[i] all refer to the same hundred.
            tabs.TriplePanel = game.tripleBets.DoublePanels.Select(d => d.gameObject).ToArray();

            var coinPanel = Kit.UI("coinPanel", canvas);
            var coins = game.coinSelectionManagerClass = Kit.Add<TplFunCoinSelectionManager>("coinSelectionManager", canvas);
            int[] chipValues = { 5, 10, 50, 100, 500, 1000, 0 }; // the first is the default chip, 5 the minimum bet
            // Seven chips are built, and one array is shared by game.Coins and the manager's
            // coins.
            game.Coins = coins.coins = chipValues.Select(v =>
            {
                // The chips are parented under coinPanel, which the layout changer later receives
                // as a single transform.
                var button = Kit.Button("Chip" + v, coinPanel.transform);
                var chip = button.gameObject.AddComponent<TplFunCoin>();
                chip.coinValue = v;
                chip.coinButton = button;
                chip.glowImage = Kit.Image("chipGlow", button.transform);
                button.onClick.AddListener(() => coins.SelectCoin(chip));
                return chip;
            }).ToArray();

            // Three sets of ten history boxes are named SingleHistory0, DoubleHistory0 and so on,
            // built by TplFunHistory.
            game.SingleHistoryBox = TplFunHistory("SingleHistory", canvas);
            game.DoubleHistoryBox = TplFunHistory("DoubleHistory", canvas);
            game.TripleHistoryBox = TplFunHistory("TripleHistory", canvas);
            // The win manager is not stored on the game; its only link is its TplFunClass
            // back-reference.
            Kit.Add<TplFunWinManager>("TplFunWinManager", canvas).TplFunClass = game;
            Kit.Add<escapetolobby>("escapetolobby", canvas);

            game.BetButton = Kit.Button("BetButton", canvas, game.BetButtonClick);
            game.PrevButton = Kit.Button("PrevButton", canvas, game.PrevButtonClick);
            game.TakeButton = Kit.Button("TakeButton", canvas, game.takeButtonClicked);
            // The button stored as CancelBetButton is named "ClearButton" and clears all bets.
            game.CancelBetButton = Kit.Button("ClearButton", canvas, game.clearAllBetPos_Clicked);
            game.CancelSpecificBetButton = Kit.Button("CancelSpecificBetButton", canvas, game.cancelSpecificBetButton_Clicked);
            game.ZoomOnButton = Kit.Button("ZoomOnButton", canvas, game.ZoomOnClicked);
            game.ZoomOffButton = Kit.Button("ZoomOffButton", canvas, game.ZoomOffClicked);
            // The exit button is kept only so the layout changer can receive its transform.
            var exit = Kit.Button("exitBtn", canvas, game.closeThisGame);
            game.BetButtonAnim = Kit.UI("BetButtonAnim", game.BetButton.transform);
            game.PrevBtnAnim = Kit.UI("PrevBtnAnim", game.PrevButton.transform);
            game.TakeButtonAnim = Kit.UI("TakeButtonAnim", game.TakeButton.transform);
            game.clockBaseBlink = Kit.Image("clockBaseBlink", canvas).gameObject;
            var timerBox = Kit.UI("timerBox", canvas);
            // timerTxt is placed under timerBox and set on the game by field name, so it moves
            // with the box the layout changer holds.
            Kit.Set(game, "timerTxt", Kit.Text("timerTxt", timerBox.transform));

            // The layout changer receives the transforms of the wheels container, the three bet
            // panels, the timer box, both cancel buttons, the coin panel and the exit button.
            var layout = game.betLayoutChanger = Kit.Add<TplFunBetLayoutChanger>("betLayoutChanger", canvas);
            layout.BlackImage = Kit.Image("BlackImage", canvas).gameObject;
            // blackImage is the transform of the same BlackImage object.
            layout.blackImage = layout.BlackImage.transform;
            layout.wheel = (RectTransform)wheels.transform;
            layout.singlePanel = (RectTransform)game.singleBets.transform;
            layout.doublePanel = (RectTransform)game.doubleBets.transform;
            layout.triplePanel = (RectTransform)game.tripleBets.transform;
            layout.timerBox = (RectTransform)timerBox.transform;
            layout.cancelButton = (RectTransform)game.CancelBetButton.transform;
            layout.cancelSpecificButton = (RectTransform)game.CancelSpecificBetButton.transform;
            layout.coinPanel = coinPanel.transform;
            layout.exitButton = exit.transform;
            // The layout changer is filled before the game, and both are filled after all hand-set
            // references.
            Kit.Fill(layout, canvas);
            Kit.Fill(game, canvas);
        }

        /// <summary>
        /// Builds ten boxes, name0 to name9, on the canvas, fills each one, and returns their
        /// GameObjects.
        /// </summary>
        static GameObject[] TplFunHistory(string name, Transform canvas) => Enumerable.Range(0, 10).Select(i =>
        {
            var box = Kit.Add<TplFunHistoryBox>(name + i, canvas);
            Kit.Fill(box);
            return box.gameObject;
        }).ToArray();
    }
}
