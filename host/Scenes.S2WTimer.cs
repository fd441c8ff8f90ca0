// The Spin2WinTimer scene as Unity held it (notes/tplfun.md, section D3).
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>
        /// Registers the Spin2WinTimer builder under that scene name. Register in Scenes.cs calls
        /// this.
        /// </summary>
        static void RegisterS2WTimer()
        {
            Runtime.AddScene("Spin2WinTimer", Spin2WinTimer);
        }

        static void Spin2WinTimer()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<S2WTimer>("S2WTimer", canvas);
            // serverIP gets only the host part of ServerUrl, taken through Uri.Host, so the scheme
            // and port are dropped.
            game.serverIP = ServerHost;

            // Ten spots Bet0 to Bet9 sit at the matching indexes, each carrying an S2WTimerBetPos
            // that points back to this game.
            game.BetPosButtons = new Button[10];
            for (int i = 0; i < 10; i++)
            {
                var spot = game.BetPosButtons[i] = Kit.Button("Bet" + i, canvas);
                var pos = spot.gameObject.AddComponent<S2WTimerBetPos>();
                pos.manager = game;
                pos.Highlight = Kit.Image("Highlight", spot.transform).gameObject;
                Kit.Fill(pos);
            }

            // The manager type and the chip builder are the Pro ones, so this scene has the same
            // eight chips as Spin2WinPro, with one array shared by game.Coins and the manager's
            // coins.
            var chips = game.coinSelectionManagerClass = Kit.Add<S2WProCoinSelectionManager>("coinSelectionManager", canvas);
            game.Coins = chips.coins = S2WProChips(chips, canvas, 1, 5, 10, 50, 100, 500, 1000, 0);

            var wheel = game.wheelSpinner = Kit.Image("wheel", canvas).gameObject.AddComponent<S2WTimerWheelSpinner>();
            // Unlike the Pro spinner's S2WProClass, this spinner's back-reference field is named
            // manager.
            wheel.manager = game;
            wheel.BonusAnim = Kit.Image("BonusAnim", canvas).gameObject;
            var finalBonus = Kit.Image("FinalBonus", canvas);
            wheel.FinalBonus = finalBonus.gameObject;
            wheel.RectFinalBonus = finalBonus.rectTransform;
            wheel.FinalWinNoTxt = Kit.Text("FinalWinNoTxt", canvas);
            wheel.RectFinalWinNoTxt = wheel.FinalWinNoTxt.rectTransform;
            wheel.bonusSprites = Sprites("bonus", 11);

            game.HistoryBox = Enumerable.Range(0, 10).Select(i =>
            {
                // The history items use the Pro item type, filled and stored as GameObjects.
                var box = Kit.Add<S2WProHistoryItem>("History" + i, canvas);
                Kit.Fill(box);
                return box.gameObject;
            }).ToArray();
            game.HistorySprites = Sprites("history", 10);
            // timerFillImage exists only in this scene, not in the Pro one.
            game.timerFillImage = Kit.Image("timerFillImage", canvas);

            game.OddButton = Kit.Button("OddButton", canvas, game.ODDButton_Clicked);
            game.EvenButton = Kit.Button("EvenButton", canvas, game.EVENButton_Clicked);
            game.DoubleButton = Kit.Button("DoubleButton", canvas, game.DoubleButtonClick);
            game.RepeatButton = Kit.Button("RepeatButton", canvas, game.PrevButtonClick);
            game.ClearButton = Kit.Button("ClearButton", canvas, game.clearAllBetPos_Clicked);
            // CloseButton is wired to the same exitButton_clicked handler that Pro's unstored exit
            // button uses.
            game.CloseButton = Kit.Button("CloseButton", canvas, game.exitButton_clicked);

            // The info page tree is built as follows: the infopage component on the canvas, its
            // Infpage image, and under that the buttons, the rules scroll view and the history
            // page.
            var info = game.infopage = Kit.Add<S2WInfopage>("infopage", canvas);
            // InfoButton sits on the canvas but calls the info page's showInfoPage.
            game.InfoButton = Kit.Button("InfoButton", canvas, info.showInfoPage);
            info.Infpage = Kit.Image("Infpage", info.transform).gameObject;
            var page = info.Infpage.transform;
            info.RulesButton = Kit.Button("RulesButton", page, info.showRules);
            info.HistoryButton = Kit.Button("HistoryButton", page, info.showHistory);
            Kit.Button("InfoCloseButton", page, info.closeInfoPage);
            info.RulesScrollRect = Kit.Add<ScrollRect>("RulesScrollRect", page);
            // RulesPage is the ScrollRect's own object, so showing or hiding it also shows or
            // hides the rules image inside it.
            info.RulesPage = info.RulesScrollRect.gameObject;
            Kit.Image("rules", info.RulesPage.transform);
            info.HistoryPage = Kit.UI("HistoryPage", page);
            info.HistoryContent = Kit.UI("HistoryContent", info.HistoryPage.transform).transform;
            // The history row prefab gets an S2WHistoryItem, which is filled on the prefab itself.
            info.historyPrefab = Kit.Prefab("historyRow");
            Kit.Fill(info.historyPrefab.AddComponent<S2WHistoryItem>());
            // The info page is filled with HistoryPage's transform, after every reference above
            // has been set by hand.
            Kit.Fill(info, info.HistoryPage.transform);

            game.CoinFlow = CoinFlow(canvas);
            game.WinPopupClass = S2WWinPopup(canvas);
            game.Popupmsg = S2WPopupMessages(canvas);
            // networkErrorMsg and s2wloadingBg are plain images whose objects are handed to the
            // controller.
            game.networkErrorMsg = Kit.Image("networkErrorMsg", canvas).gameObject;
            game.s2wloadingBg = Kit.Image("s2wloadingBg", canvas).gameObject;
            Kit.Add<escapetolobby>("escapetolobby", canvas);
            Kit.Fill(game, canvas);
        }
    }
}
