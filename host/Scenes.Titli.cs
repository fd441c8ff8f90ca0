// The Titli Sorat and Duskadam scenes as Unity held them (notes/funtarget.md, D3 and D4). The twins have their
// own classes with the same fields and handlers by name, so one builder makes both, through dynamic.
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        static void RegisterTitli()
        {
            Runtime.AddScene("TitliSorat", () => Twin<titliSoratBetPos, TitliCoinButton, TitliHistoryItem, titliSoratBonusAnim, escapeTitliSorat>(Kit.Add<titliSorat>("titliSorat", Kit.Canvas().transform), 10));
            Runtime.AddScene("Duskadam", Duskadam);
        }

        static void Duskadam()
        {
            var canvas = Kit.Canvas().transform;
            var game = Kit.Add<duskadam>("duskadam", canvas);
            game.clockBaseBlink = Kit.Image("clockBaseBlink", canvas).gameObject;
            game.popper = Kit.Add<popperEffect>("popper", canvas);
            game.popper.canvas = canvas.GetComponent<Canvas>();
            game.winAnimationController = Kit.Add<duskadamWinAnimationManager>("winAnimationController", canvas);
            game.winAnimationController.bonusVFX = Kit.Image("bonusVFX", game.winAnimationController.transform).gameObject;
            Twin<duskadamBetPos, duskadamCoinButton, duskadamHistoryItem, duskadamBonusAnim, escapeDuskadam>(game, 12);
        }

        /// <summary>
        /// A twin's scene around its controller (on the canvas): `spots` bet spots, one picture each, that the win
        /// animation sweeps in the same order; chips from 2 (the default) up and 0 (removes a spot's bet); 10 history items.
        /// </summary>
        static void Twin<TPos, TCoin, TItem, TBonus, TEscape>(dynamic game, int spots)
            where TPos : Component where TCoin : Component where TItem : Component where TBonus : Component where TEscape : Component
        {
            Transform canvas = game.transform.parent;
            var slots = Enumerable.Range(0, spots).Select(i =>
            {
                var spot = Kit.Button("Bet" + i, canvas);
                dynamic pos = spot.gameObject.AddComponent<TPos>();
                pos.manager = game;
                pos.glow = Kit.Image("glow", spot.transform);
                pos.target = (RectTransform)spot.transform;
                return (TPos)pos;
            }).ToArray();
            game.BetPosButtons = slots.Select(p => p.GetComponent<Button>()).ToArray();

            int[] chipValues = { 2, 5, 10, 50, 100, 500, 1000, 0 };
            var coins = chipValues.Select(v =>
            {
                var button = Kit.Button("Chip" + v, canvas);
                dynamic coin = button.gameObject.AddComponent<TCoin>();
                coin.coinValue = v;
                coin.coinButton = button;
                Image glow = coin.glowImage = Kit.Image("glow", button.transform);
                coin.glowAnimator = glow.gameObject.AddComponent<Animator>();
                return (TCoin)coin;
            }).ToArray();
            game.Coins = coins;
            game.HistoryBox = Enumerable.Range(0, 10).Select(i => Kit.Add<TItem>("History" + i, canvas)).ToArray();
            game.HistorySprites = Sprites("picture", spots);
            dynamic bonus = Kit.Add<TBonus>("bonusAnim", canvas);
            bonus.bonusSprites = Enumerable.Range(1, 10).Select(k => Kit.Sprite($"bonus{k}x")).ToArray();
            game.coinfallAnim = CoinFall(canvas).gameObject;

            game.BetButton = Kit.Button("BetButton", canvas, () => game.BetButtonClick());
            game.PrevButton = Kit.Button("PrevButton", canvas, () => game.PrevButtonClick());
            game.TakeButton = Kit.Button("TakeButton", canvas, () => game.takeButtonClicked());
            game.ClearButton = Kit.Button("ClearButton", canvas, () => game.clearAllBetPos_Clicked());
            game.DblButton = Kit.Button("DblButton", canvas, () => game.DoubleButtonClick());
            Kit.Button("exitBtn", canvas, () => game.exitButton_clicked());
            game.BetButtonAnim = Kit.UI("BetButtonAnim", game.BetButton.transform);
            game.PrevBtnAnim = Kit.UI("PrevBtnAnim", game.PrevButton.transform);
            game.TakeButtonAnim = Kit.UI("TakeButtonAnim", game.TakeButton.transform);
            Kit.Add<TEscape>("escape", canvas);

            // The texts, and one object for each helper not set yet: coin selection, win manager, win animation, clock.
            Kit.Fill(game, canvas);
            game.coinSelectionManagerClass.coins = coins;
            foreach (var coin in coins)
                coin.GetComponent<Button>().onClick.AddListener(() => game.coinSelectionManagerClass.SelectCoin(coin));
            game.winAnimationController.slots = slots;
            // Each script's other references: texts and art, and back-references to the scene's one instance.
            foreach (var part in canvas.gameObject.GetComponentsInChildren<MonoBehaviour>().Where(p => p.GetType().Assembly == typeof(Kit).Assembly))
                Kit.Fill(part);
        }
    }
}
