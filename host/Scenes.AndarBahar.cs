// The Andar Bahar scene as Unity held it (notes/abdc.md, section D).
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        static void RegisterAndarBahar()
        {
            Runtime.AddScene("AndarBahar", AndarBahar);
        }

        /// <summary>A prefab carrying the script, its references filled.</summary>
        static GameObject Prefab<T>(string name) where T : Component
        {
            var prefab = Kit.Prefab(name);
            // The script is added and filled on the prefab itself, so every later copy of the
            // prefab carries the filled references.
            Kit.Fill(prefab.AddComponent<T>());
            return prefab;
        }

        static void AndarBahar()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<AndarBahar>("AndarBahar", canvas);
            game.serverIP = ServerHost;
            game.AndarBaharLoadingBg = Kit.Image("AndarBaharLoadingBg", canvas).gameObject;
            game.bonusPopup = Kit.BonusPopup(canvas);

            // Spots in the code's order: ranks A..K, low, seven, high, the four suits, red, black, Andar, Bahar.
            // Chip sprites by the largest chip that divides the stake: 5, 10, 50, 100, 500.
            var chipSprites = new[] { 5, 10, 50, 100, 500 }.Select(v => Kit.Sprite("chip" + v)).ToArray();
            // 24 spots follow the order above: 13 ranks + low, seven, high + 4 suits + red, black
            // + Andar, Bahar = 24.
            game.BetPosButtons = new Button[24];
            for (int i = 0; i < 24; i++)
            {
                var spot = game.BetPosButtons[i] = Kit.Button("Bet" + i, canvas);
                var pos = spot.gameObject.AddComponent<ABBetPos>();
                pos.manager = game;
                pos.buttonImages = new[] { spot.GetComponent<Image>() };
                pos.ChipImage = Kit.Image("chip", spot.transform);
                pos.Highlight = Kit.Image("Highlight", spot.transform).gameObject;
                pos.ChipSprites = chipSprites;
                Kit.Fill(pos);
            }

            var coins = game.coinSelectionManagerClass = Kit.Add<ABCoinSelectionManager>("coinSelectionManager", canvas);
            // These are the same five values as the chip sprites, in the same ascending order. A
            // chip's click selects it through the manager.
            game.Coins = coins.coins = new[] { 5, 10, 50, 100, 500 }.Select(v =>
            {
                var button = Kit.Button("Chip" + v, canvas);
                var coin = button.gameObject.AddComponent<ABCoin>();
                coin.coinValue = v;
                coin.coinButton = button;
                coin.glowImage = Kit.Image("glow", button.transform);
                button.onClick.AddListener(() => coins.SelectCoin(coin));
                return coin;
            }).ToArray();

            // Cards by id 1..52 (1-13 Hearts, 14-26 Diamond, 27-39 Spade, 40-52 Clubs); sides by the server's 0 Andar, 1 Bahar.
            var cards = Sprites("card", 53);
            game.HistorySprites = cards;
            // Index 0 is andar and 1 is bahar, matching the server's side numbers.
            game.HistorySideSprites = new[] { Kit.Sprite("andar"), Kit.Sprite("bahar") };
            // There are five history boxes, History0..History4, each filled when made.
            game.HistoryBox = Enumerable.Range(0, 5).Select(i =>
            {
                var box = Kit.Add<ABHistoryBox>("History" + i, canvas);
                Kit.Fill(box);
                return box.gameObject;
            }).ToArray();

            var popup = game.Popupmsg = Kit.Add<ABPopupMessage>("Popupmsg", canvas);
            popup.message = Kit.Image("message", popup.transform).gameObject;
            popup.images = new[] { "lastcall", "letsplayAB", "nomorebet", "wait", "topup" }.Select(Kit.Sprite).ToArray();
            var dialogue = game.Dialogue = Kit.Add<ABDialogues>("Dialogue", canvas);
            dialogue.message = Kit.Image("message", dialogue.transform).gameObject;
            dialogue.images = new[] { "houseCard", "baharAndar", "nomorebet", "placebet", "betok", "topup" }.Select(Kit.Sprite).ToArray();
            var win = game.WinPopupClass = Kit.Add<ABWinPopup>("WinPopup", canvas);
            win.popup = Kit.Image("popup", win.transform).rectTransform;
            win.winTxt = Kit.Text("winTxt", win.popup);

            GameObject Card(string name)
            {
                var image = Kit.Image(name, canvas);
                var card = image.gameObject.AddComponent<ABCard>();
                card.Card = image;
                card.cards = cards;
                return image.gameObject;
            }
            var show = game.cardShowManager = Kit.Add<ABWinShow>("cardShowManager", canvas);
            show.HouseCard = Card("HouseCard");
            show.AndarCard = Card("AndarCard");
            show.BaharCard = Card("BaharCard");
            show.DistrCard = Card("DistrCard");
            // The dealt card gets a CanvasGroup, so show reports its alpha while it is below 1.
            show.DistrCard.AddComponent<CanvasGroup>();
            show.DistributionCardTransform = (RectTransform)show.DistrCard.transform;
            Kit.Fill(show);

            var info = game.infopage = Kit.Add<ABInfopage>("infopage", canvas);
            info.Infpage = Kit.Image("Infpage", info.transform).gameObject;
            var page = info.Infpage.transform;
            info.RulesButton = Kit.Button("RulesButton", page, info.showRules);
            info.HistoryButton = Kit.Button("HistoryButton", page, info.showHistory);
            Kit.Button("InfoCloseButton", page, info.closeInfoPage);
            info.RulesPage = Kit.UI("RulesPage", page);
            info.RulesScrollRect = Kit.Add<ScrollRect>("RulesScrollRect", info.RulesPage.transform);
            Kit.Image("rules", info.RulesScrollRect.transform);
            info.HistoryPage = Kit.UI("HistoryPage", page);
            info.HistoryContent = Kit.UI("HistoryContent", info.HistoryPage.transform).transform;
            info.historyPrefab = Prefab<ABHistoryItem>("historyItem");

            game.DoubleButton = Kit.Button("DoubleButton", canvas, game.DoubleButtonClick);
            game.RepeatButton = Kit.Button("RepeatButton", canvas, game.PrevButtonClick);
            game.ClearButton = Kit.Button("ClearButton", canvas, game.clearAllBetPos_Clicked);
            game.CloseButton = Kit.Button("CloseButton", canvas, game.exitButton_clicked);
            game.InfoButton = Kit.Button("InfoButton", canvas, info.showInfoPage);
            game.networkErrorMsg = Kit.Image("networkErrorMsg", canvas).gameObject;
            // The network error button leaves the game through the same handler as CloseButton.
            Kit.Button("networkErrorBtn", game.networkErrorMsg.transform, game.exitButton_clicked);
            Kit.Add<escapetolobby>("escapetolobby", canvas);
            // Runs last, after every field above has been set.
            Kit.Fill(game, canvas);
        }
    }
}
