// The rashi timer scenes as Unity held them (notes/rashi.md, section D): Jeeto Rashi, Khelo Rashi and Lucky
// Card 1 are twins whose controllers and helpers share their field names, so one builder makes all three from
// each scene's own types.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>
        /// Each scene passes ten types and the field name of its loading background, always in the
        /// same slot order. Khelo Rashi reuses Jeeto Rashi's win popup and popup message types,
        /// while Lucky Card 1 has its own for every slot.
        /// </summary>
        static void RegisterRashi()
        {
            Runtime.AddScene("JeetoRashiTimer", () => Rashi(typeof(JeetoRashiTimer), "jeetoRashiLoadingBg", typeof(JeetoRashiBetPos),
                typeof(JeetoRashiCoin), typeof(JeetoRashiCoinSelectionManager), typeof(JeetoRashiTimerWheelSpinner), typeof(JeetoRashiWinPopup),
                typeof(JeetoRashiTimerPopupMessage), typeof(JeetoRashiInfopage), typeof(JeetoRashiInfoHistoryItem), typeof(JeetoRashiHistoryGlow)));
            Runtime.AddScene("KheloRashiTimer", () => Rashi(typeof(KheloRashiTimer), "kheloRashiLoadingBg", typeof(KhelorashiBetPos),
                typeof(KheloRashiCoin), typeof(KheloRashiCoinSelectionManager), typeof(KheloRashiTimerWheelSpinner), typeof(JeetoRashiWinPopup),
                typeof(JeetoRashiTimerPopupMessage), typeof(KheloRashiInfopage), typeof(KheloRashiInfoHistoryItem), typeof(KheloRashiHistoryGlow)));
            Runtime.AddScene("LuckyCard1", () => Rashi(typeof(LuckyCard1), "LuckyCardLoadingBg", typeof(LC1BetPos),
                typeof(LC1Coin), typeof(LC1CoinSelectionManager), typeof(LC1WheelSpinner), typeof(LC1WinPopup),
                typeof(LC1PopupMessage), typeof(LC1Infopage), typeof(LC1InfoHistoryItem), typeof(LC1HistoryGlow)));
        }

        /// <summary>An inspector onClick entry: the target's public method by name, with its argument.</summary>
        static UnityAction On(object target, string method, params object[] args) =>
            () => target.GetType().GetMethod(method).Invoke(target, args);

        /// <summary>A pulsing glow child, as CoinGlow's images were set in the inspector.</summary>
        static CoinGlow Glow(Transform parent)
        {
            var glow = Kit.Image("glow", parent);
            var component = glow.gameObject.AddComponent<CoinGlow>();
            // glowImage gets a one-element array that holds the glow image this CoinGlow is
            // attached to.
            Kit.Set(component, "glowImage", new[] { glow });
            return component;
        }

        /// <summary>
        /// The twins share field names but not types, so every field is set by name through Kit.Set
        /// and every component is added by its Type. This lets one body serve all three scenes.
        /// </summary>
        static void Rashi(Type gameType, string loadingBg, Type posType, Type coinType, Type chipsType, Type spinnerType,
            Type winType, Type messageType, Type infoType, Type rowType, Type historyGlowType)
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.UI(gameType.Name, canvas).AddComponent(gameType);
            Kit.Set(game, "serverIP", ServerHost);
            // Has reports whether a type declares a public instance field of that name. It guards
            // the fields that only some twins carry, so a scene whose type lacks such a field
            // simply skips it.
            bool Has(Type type, string field) => type.GetField(field, BindingFlags.Instance | BindingFlags.Public) != null;
            // Add puts each component on a new UI object of its own. Group makes an empty
            // container under the canvas, and the KheloRashiTimer branch later hands these
            // containers to its screen set.
            Component Add(Type type, string name, Transform parent) => Kit.UI(name, parent).AddComponent(type);
            Transform Group(string name) => Kit.UI(name, canvas).transform;

            // Twelve spots, index = outcome number = bet_values order.
            var betItems = Group("BetItems");
            var spots = new Button[12];
            for (int i = 0; i < spots.Length; i++)
            {
                var spot = spots[i] = Kit.Button("Bet" + i, betItems);
                var pos = spot.gameObject.AddComponent(posType);
                Kit.Set(pos, "BaseImage", spot.GetComponent<Image>());
                Kit.Set(pos, "glowEffect", Glow(spot.transform));
                // For example, when the position type has rashisprites, Bet3 gets rashi3 and then
                // rashi3Dim, in that order.
                if (Has(posType, "rashisprites")) Kit.Set(pos, "rashisprites", new[] { Kit.Sprite("rashi" + i), Kit.Sprite("rashi" + i + "Dim") });
                Kit.Fill(pos);
            }
            // BetPosButtons stores the Buttons; the position components are reached through them.
            Kit.Set(game, "BetPosButtons", spots);

            var coinItems = Group("CoinItems");
            var chips = Add(chipsType, "coinSelectionManager", canvas);
            // Seven coins, Chip5 to Chip0. Array.CreateInstance builds an array of the scene's own
            // coin type, so it can go into a field typed as that coin's array, which an object[]
            // could not.
            int[] values = { 5, 10, 50, 100, 500, 1000, 0 };
            var coins = Array.CreateInstance(coinType, values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                var button = Kit.Button("Chip" + values[i], coinItems);
                var coin = button.gameObject.AddComponent(coinType);
                Kit.Set(coin, "coinValue", values[i]);
                Kit.Set(coin, "coinButton", button);
                Kit.Set(coin, "glowEffect", Glow(button.transform));
                // On looks SelectCoin up by name only when the button is clicked and passes this
                // coin to it. A chips type without a public SelectCoin fails at click time with a
                // NullReferenceException, and one with overloads of that name fails with an
                // AmbiguousMatchException.
                button.onClick.AddListener(On(chips, "SelectCoin", coin));
                coins.SetValue(coin, i);
            }
            // game and the selection manager receive the same array object, so both see the same
            // coins.
            Kit.Set(game, "Coins", coins);
            Kit.Set(chips, "coins", coins);

            // The wheel turns; the bonus and the win symbol appear beside it when it stops.
            var wheelItems = Group("WheelItems");
            // The spinner sits on the wheel image. The bonus and the win symbol are its siblings
            // under WheelItems, and each is handed over both as itself and as its RectTransform.
            var spinner = Kit.Image("wheel", wheelItems).gameObject.AddComponent(spinnerType);
            var bonus = Kit.Image("FinalBonus", wheelItems);
            var symbol = Kit.Image("FinalWinSymbol", wheelItems);
            Kit.Set(spinner, "FinalBonus", bonus.gameObject);
            Kit.Set(spinner, "RectFinalBonus", bonus.rectTransform);
            Kit.Set(spinner, "FinalWinSymbol", symbol);
            Kit.Set(spinner, "RectFinalWinSymbol", symbol.rectTransform);
            // Six bonus sprites, bonus0 to bonus5, and twelve win symbols, winSymbol0 to
            // winSymbol11, which matches the twelve spots.
            Kit.Set(spinner, "bonusSprites", Sprites("bonus", 6));
            Kit.Set(spinner, "winSymbolSprites", Sprites("winSymbol", 12));
            Kit.Fill(spinner, wheelItems);

            // All three twins build their boxes as KheloRashiHistoryItem; only the glow type
            // differs between scenes. There are ten boxes, History0 to History9.
            var history = Enumerable.Range(0, 10).Select(i =>
            {
                var box = Kit.Add<KheloRashiHistoryItem>("History" + i, canvas);
                Kit.Fill(box);
                return box;
            }).ToArray();
            // Only the first box gets the scene's history glow, and that glow works on the box's
            // own historyImage.
            Kit.Set(history[0].gameObject.AddComponent(historyGlowType), "glowImage", new[] { history[0].historyImage });
            Kit.Set(game, "HistoryBox", history.Select(b => b.gameObject).ToArray());
            // Twelve history sprites, history0 to history11, as many as there are spots.
            Kit.Set(game, "HistorySprites", Sprites("history", 12));

            // The win popup and the message each own one image child, which is handed back to them
            // as popup and as message.
            var win = Add(winType, "WinPopup", canvas);
            var popup = Kit.Image("popup", win.transform);
            Kit.Set(win, "popup", popup.rectTransform);
            Kit.Fill(win, popup.transform);
            var messages = Add(messageType, "Popupmsg", canvas);
            var message = Kit.Image("message", messages.transform);
            Kit.Set(messages, "message", message.gameObject);
            Kit.Fill(messages, message.transform);

            // The info page lists its rows from a prefab.
            var info = Add(infoType, "infopage", canvas);
            // Infpage holds HistoryPage, which holds HistoryContent; the info page gets a
            // reference to all three.
            var page = Kit.Image("Infpage", info.transform);
            var historyPage = Kit.UI("HistoryPage", page.transform);
            Kit.Set(info, "Infpage", page.gameObject);
            Kit.Set(info, "HistoryPage", historyPage);
            Kit.Set(info, "HistoryContent", Kit.UI("HistoryContent", historyPage.transform).transform);
            // The row carries the scene's own row type and twelve icons, icon0 to icon11;
            // historyPrefab stores the row's GameObject.
            var row = Kit.Prefab("historyRow").AddComponent(rowType);
            Kit.Set(row, "Icons", Sprites("icon", 12));
            Kit.Fill(row);
            Kit.Set(info, "historyPrefab", row.gameObject);
            Kit.Fill(info, page.transform);
            // The close button is a child of the page and calls closeInfoPage by name when
            // clicked.
            Kit.Button("closeInfoBtn", page.transform, On(info, "closeInfoPage"));

            var buttons = Group("ButtonItems");
            // On resolves each method name only when the button is clicked, so each name must be a
            // public method of the scene's own type. Repeat calls PrevButtonClick and Close calls
            // exitButton_clicked.
            Kit.Set(game, "InfoButton", Kit.Button("InfoButton", buttons, On(info, "showInfoPage")));
            Kit.Set(game, "DoubleButton", Kit.Button("DoubleButton", buttons, On(game, "DoubleButtonClick")));
            Kit.Set(game, "RepeatButton", Kit.Button("RepeatButton", buttons, On(game, "PrevButtonClick")));
            Kit.Set(game, "ClearButton", Kit.Button("ClearButton", buttons, On(game, "clearAllBetPos_Clicked")));
            Kit.Set(game, "CloseButton", Kit.Button("CloseButton", buttons, On(game, "exitButton_clicked")));

            var playWinBox = Group("PlayWinBox");
            // Each Text object is named after the field it fills.
            foreach (var field in new[] { "balanceTxt", "totalBetTxt", "totalWinTxt", "handIdTxt" })
                Kit.Set(game, field, Kit.Text(field, playWinBox));
            var clock = Group("Clock");
            Kit.Set(game, "timerTxt", Kit.Text("timerTxt", clock));
            // clock and timerFillImage are set only when the game type declares them; timerTxt is
            // set on every twin.
            if (Has(gameType, "clock")) Kit.Set(game, "clock", Kit.Image("clock", clock).gameObject);
            if (Has(gameType, "timerFillImage")) Kit.Set(game, "timerFillImage", Kit.Image("timerFillImage", clock));
            // loadingBg is the per-scene field name passed in, and it is checked with Has like the
            // other optional fields.
            foreach (var field in new[] { loadingBg, "networkErrorMsg", "arrow", "arrowDiamond" })
                if (Has(gameType, field)) Kit.Set(game, field, Kit.Image(field, canvas).gameObject);
            Kit.Set(game, "CoinFlow", CoinFlow(canvas));

            // Only Khelo Rashi gets a screen set and a GridLayoutGroup on its bet items. The casts
            // throw InvalidCastException if a group's transform is not a RectTransform.
            if (gameType == typeof(KheloRashiTimer))
            {
                var screens = Kit.Add<KheloRashiScreenSet>("screenSetter", canvas);
                betItems.gameObject.AddComponent<GridLayoutGroup>();
                screens.WheelItems = (RectTransform)wheelItems;
                screens.BetItems = (RectTransform)betItems;
                screens.PlayWinBox = (RectTransform)playWinBox;
                screens.CoinItems = (RectTransform)coinItems;
                screens.ButtonItems = (RectTransform)buttons;
                screens.Clock = (RectTransform)clock;
            }
            // The game is filled after every explicit set, including the Khelo screen set.
            Kit.Fill(game, canvas);
            Kit.Add<escapetolobby>("escapetolobby", canvas);
        }
    }
}
