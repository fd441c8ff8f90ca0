// Stand-in for the game's server: the smart games (smart_init load, smart_buy spin), one table row per game.
using System.Text.Json;
using static StandInServer.GameServer;

namespace StandInServer;

// Spots: bet spots (bet_values entries). Numbers: the draw 0..Numbers-1. Payout: what one unit staked on
// the drawn number pays (times the bonus) where the client sends no win_values. Bonuses: the bonus draw,
// each entry equally likely.
record SmartRule(string Code, int Spots, int Numbers, int Payout, int[] Bonuses);

// Each bet is one spin, settled at once: the stake leaves the balance and the win enters it in the same reply.
class SmartGame(SmartRule rule, Random rng)
{
    public static readonly SmartRule[] Rules =
    [
        // Scene Spin2WinPro: wheel 0-9. The client shows no payout; 9 as on the 10-number target. Bonuses up
        // to 10 show as an image on the wheel, higher ones in the bonus popup.
        new("G-13", 10, 10, 9, [1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 3, 5, 10, 20, 50]),
        // Scene BrownRoulette: a single-zero table of 156 spots; the client sends win_values.
        new("G-25", 156, 37, 0, [1, 1, 1, 1, 1, 1, 2, 3, 5]),
    ];

    // Each player's spins in this game, newest last.
    readonly Dictionary<string, List<Result>> spins = [];

    List<Result> SpinsOf(Player p) => spins.TryGetValue(p.Name, out var l) ? l : spins[p.Name] = [];

    // The last 12 spins (the most any history strip shows), newest first, padded with -1.
    static (int[] Numbers, int[] Bonuses) History(List<Result> l)
    {
        int[] numbers = Enumerable.Repeat(-1, 12).ToArray(), bonuses = [.. numbers];
        for (int i = 0; i < 12 && i < l.Count; i++)
        {
            numbers[i] = l[^(i + 1)].Number;
            bonuses[i] = l[^(i + 1)].Bonus;
        }
        return (numbers, bonuses);
    }

    public IResult Load(Player p)
    {
        var l = SpinsOf(p);
        var (numbers, bonuses) = History(l);
        return Results.Json(new { success = true, game_code = rule.Code, balance = p.Balance, play_count = l.Count + 1, history_number = numbers, history_bonus = bonuses });
    }

    // bet_values: the stake per spot; win_values (where sent): what each drawn number pays before the bonus.
    public IResult Bet(Player p, string betValues, string winValues)
    {
        var bets = JsonSerializer.Deserialize<int[]>(betValues);
        var wins = winValues == "" ? null : JsonSerializer.Deserialize<double[]>(winValues);
        if (bets == null || bets.Length != rule.Spots || wins != null && wins.Length != rule.Numbers)
            return Fail("Invalid bet");
        if (bets.Sum() > p.Balance)
            return Fail("Insufficient balance");
        var r = new Result(rng.Next(rule.Numbers), rule.Bonuses[rng.Next(rule.Bonuses.Length)]);
        double win = (wins != null ? wins[r.Number] : bets[r.Number] * rule.Payout) * r.Bonus;
        p.Balance += win - bets.Sum();
        var l = SpinsOf(p);
        l.Add(r);
        var (numbers, bonuses) = History(l);
        return Results.Json(new
        {
            success = true, balance = p.Balance, play_count = l.Count + 1, win_number = r.Number, bonus = r.Bonus,
            total_coupon_amount = win, history_number = numbers, history_bonus = bonuses,
        });
    }
}
