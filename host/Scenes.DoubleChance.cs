// The DoubleChance scene as Unity held it (notes/abdc.md, section D).
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        static void RegisterDoubleChance()
        {
            Runtime.AddScene("DoubleChance", DoubleChance);
        }

        static void DoubleChance()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<DoubleChance>("DoubleChance", canvas);
            game.serverIP = ServerHost;

            // Boxes Andar<n>, Bahar<n> and Double<nn> in grids; Row<n> and Column<n> stake on the Double boxes
            // of one Bahar (tens) or Andar (units) digit.
            Button[] Boxes(string name, int count, int columns, string type = null)
            {
                var grid = Kit.UI(name + "Grid", canvas);
                grid.AddComponent<GridLayoutGroup>();
                grid.AddComponent<DCResponsiveBetGrid>().columnCount = columns;
                return Enumerable.Range(0, count).Select(i =>
                {
                    // Single boxes are named with one digit (Andar0..Andar9), Double boxes with
                    // two (Double00..Double99). So the seventh Double box is Double07, not
                    // Double7.
                    var box = Kit.Button(name + i.ToString(type == null ? "0" : "00"), grid.transform);
                    var pos = box.gameObject.AddComponent<DCBetPos>();
                    pos.betPosType = type;
                    pos.manager = game;
                    pos.highLight = Kit.Image("highLight", box.transform).gameObject;
                    Kit.Fill(pos);
                    return box;
                }).ToArray();
            }
            // Ten boxes in 5 columns make two rows. Double's 100 boxes in 10 columns make a 10 by
            // 10 grid.
            game.AndarBetPosButtons = Boxes("Andar", 10, 5);
            game.BaharBetPosButtons = Boxes("Bahar", 10, 5);
            game.DoubleBetPosButtons = Boxes("Double", 100, 10, "Double");
            game.RowColButtons = Enumerable.Range(0, 20).Select(i =>
            {
                // Entries 0..9 are Row0..Row9, and entries 10..19 are Column0..Column9.
                var line = Kit.Button(i < 10 ? "Row" + i : "Column" + (i - 10), canvas);
                var rowCol = line.gameObject.AddComponent<DCRowCol>();
                rowCol.manager = game;
                // Row i (0-9) takes boxes i*10+k, whose tens digit is i. Column c takes k*10+c,
                // whose units digit is c. For example, Row3 is Double30..Double39, and Column3 is
                // Double03, Double13, ..., Double93.
                rowCol.members = Enumerable.Range(0, 10).Select(k => game.DoubleBetPosButtons[i < 10 ? i * 10 + k : k * 10 + i - 10]).ToArray();
                return line;
            }).ToArray();

            var chips = game.coinSelectionManagerClass = Kit.Add<DCCoinSelectionManager>("coinSelectionManager", canvas);
            // Eight values, with the 0 chip last. These chips sit under the manager rather than
            // the canvas, so their path ends coinSelectionManager/Chip<value>.
            game.Coins = chips.coins = new[] { 2, 10, 20, 50, 100, 500, 1000, 0 }.Select(v =>
            {
                var button = Kit.Button("Chip" + v, chips.transform);
                var coin = button.gameObject.AddComponent<DCCoin>();
                coin.coinValue = v;
                coin.coinButton = button;
                coin.glowImage = Kit.Image("glow", button.transform);
                button.onClick.AddListener(() => chips.SelectCoin(coin));
                return coin;
            }).ToArray();

            game.OddButton = Kit.Button("OddButton", canvas, game.ODDButton_Clicked);
            game.EvenButton = Kit.Button("EvenButton", canvas, game.EVENButton_Clicked);
            game.DoubleButton = Kit.Button("DoubleButton", canvas, game.DoubleButtonClick);
            game.RepeatButton = Kit.Button("RepeatButton", canvas, game.PrevButtonClick);
            game.ClearButton = Kit.Button("ClearButton", canvas, game.clearAllBetPos_Clicked);
            game.CloseButton = Kit.Button("CloseButton", canvas, game.exitButton_clicked);

            // The wheel panel slides from its betting place to rotationPanel's for the spin, with the staked boxes listed.
            var wheels = game.WheelContainer = Kit.Add<DCWheelContainer>("WheelContainer", canvas);
            wheels.manager = game;
            wheels.WheelPanel = (RectTransform)Kit.UI("WheelPanel", wheels.transform).transform;
            wheels.rotationPanel = (RectTransform)Kit.UI("rotationPanel", wheels.transform).transform;
            // rotationPanel starts 400 units below its parent's origin, which is where the panel
            // slides to for the spin.
            wheels.rotationPanel.localPosition = new Vector3(0, -400, 0);
            DCWheelController Wheel(string name)
            {
                var wheel = Kit.Image(name, wheels.WheelPanel).gameObject.AddComponent<DCWheelController>();
                // The wheel field is set through Kit.Set by name, to the controller's own
                // transform.
                Kit.Set(wheel, "wheel", wheel.transform);
                wheel.wheelContainer = wheels;
                return wheel;
            }
            wheels.BaharWheel = Wheel("BaharWheel");
            wheels.AndarWheel = Wheel("AndarWheel");
            wheels.centerTitle = Kit.Image("centerTitle", wheels.WheelPanel).gameObject;
            wheels.ceneterWinNoTxt = Kit.Text("ceneterWinNoTxt", wheels.WheelPanel);
            // Starts inactive, so show does not list it and Find cannot reach it until it is
            // turned on.
            wheels.wheelHighLight = Kit.Image("wheelHighLight", wheels.WheelPanel, active: false).gameObject;
            var betList = game.WheelPanelHistoryController = Kit.Add<DCWheelPanelHistory>("WheelPanelHistory", wheels.WheelPanel);
            betList.BetSingleHistoryPrefab = Kit.Prefab("betSingleRow");
            betList.BetDoubleHistoryPrefab = Kit.Prefab("betDoubleRow");
            foreach (var row in new[] { betList.BetSingleHistoryPrefab, betList.BetDoubleHistoryPrefab })
                Kit.Fill(row.AddComponent<DCBetHisItem>());
            Kit.Fill(betList);

            // Seven history columns each hold a Bahar, an Andar and a Double text. The three
            // arrays share indices, so index 2 of each lies under History2.
            var history = Enumerable.Range(0, 7).Select(i => Kit.UI("History" + i, canvas).transform).ToArray();
            game.BaharHistoryBox = history.Select(h => Kit.Text("Bahar", h)).ToArray();
            game.AndarHistoryBox = history.Select(h => Kit.Text("Andar", h)).ToArray();
            game.DoubleHistoryBox = history.Select(h => Kit.Text("Double", h)).ToArray();

            // The info page: history (opened first), rules, and the play slip of the running round in three pagers.
            var info = game.infopage = Kit.Add<DCInfopage>("infopage", canvas);
            info.manager = game;
            // Made right after info because its handler is info.showInfoPage.
            game.InfoButton = Kit.Button("InfoButton", canvas, info.showInfoPage);
            info.Infpage = Kit.Image("Infpage", info.transform).gameObject;
            var page = info.Infpage.transform;
            info.RulesButton = Kit.Button("RulesButton", page, info.showRules);
            info.HistoryButton = Kit.Button("HistoryButton", page, info.showHistory);
            info.PlaySlipButton = Kit.Button("PlaySlipButton", page, info.showPlaySlip);
            Kit.Button("InfoCloseButton", page, info.closeInfoPage);
            info.RulesScrollRect = Kit.Add<ScrollRect>("RulesScrollRect", page);
            // RulesPage is the scroll rect's own object, so showing or hiding it moves the scroll
            // rect too.
            info.RulesPage = info.RulesScrollRect.gameObject;
            Kit.Image("rules", info.RulesPage.transform);
            info.HistoryPage = Kit.UI("HistoryPage", page);
            info.HistoryContent = Kit.UI("HistoryContent", info.HistoryPage.transform).transform;
            info.historyPrefab = Kit.Prefab("historyRow");
            Kit.Fill(info.historyPrefab.AddComponent<DCHistoryItem>());
            info.PlaySlipPage = Kit.UI("PlaySlipPage", page);
            var slipRow = Kit.Prefab("slipRow");
            Kit.Fill(slipRow.AddComponent<DCSlipPiece>());
            DCSlipPager Pager(string name)
            {
                var pager = Kit.Add<DCSlipPager>(name, info.PlaySlipPage.transform);
                pager.positionPrefab = slipRow;
                pager.leftButton = Kit.Button("leftButton", pager.transform);
                pager.rightButton = Kit.Button("rightButton", pager.transform);
                Kit.Fill(pager);
                return pager;
            }
            // AndarSlip fills the inner pager, BaharSlip the outer one and DoubleSlip the double
            // one.
            info.innerBetSlipPager = Pager("AndarSlip");
            info.outerBetSlipPager = Pager("BaharSlip");
            info.doubleBetSlipPager = Pager("DoubleSlip");
            Kit.Fill(info, info.HistoryPage.transform);

            game.bonusPopup = Kit.BonusPopup(canvas);
            var win = game.WinPopupClass = Kit.Add<DCWinPopup>("WinPopup", canvas);
            win.popup = (RectTransform)Kit.Image("popup", win.transform).transform;
            win.winTxt = Kit.Text("winTxt", win.popup);
            var popup = game.Popupmsg = Kit.Add<DCPopupMessage>("Popupmsg", canvas);
            popup.message = Kit.Image("message", popup.transform).gameObject;
            popup.msgTxt = Kit.Text("msgTxt", popup.message.transform);
            game.networkErrorMsg = Kit.Image("networkErrorMsg", canvas).gameObject;
            game.DCloadingBg = Kit.Image("DCloadingBg", canvas).gameObject;
            Kit.Add<escapetolobby>("escapetolobby", canvas);
            Kit.Fill(game, canvas);
        }
    }
}
