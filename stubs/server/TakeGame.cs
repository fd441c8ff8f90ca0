// Stand-in for the game's server: the take games (load, bet, result, claim, clock), one table row per game.
using System.Text.Json;
using static StandInServer.GameServer;

namespace StandInServer;

// Spots: bet spots, and the numbers drawn 0..Spots-1 unless Numbers is given. Payout: what one unit
// staked on the drawn spot pays (times the bonus); 0 where the client sends win_values, what each
// number pays. Bonuses: the bonus draw, each entry equally likely. Parts: for a game whose bet comes in
// several arrays (form field <Name>_bet, coupon_details.<Name>), each one's length and what one unit on its
// drawn entry (the number modulo the length) pays; the stakes are kept one array after another.
record TakeRule(string Code, int Spots, int Payout, int[] Bonuses, int Numbers = 0, (string Name, int Length, int Payout)[] Parts = null)
{
    public int Draws => Numbers > 0 ? Numbers : Spots;
}

record Result(int Number, int Bonus);

// One player's bet in one game: the round it is for, the stake per spot, what each number pays
// (win_values), and a win not yet claimed.
class Seat(TakeRule rule)
{
    public long Round;
    public int[] Stakes = new int[rule.Spots];
    public int[] WinValues = new int[rule.Draws];
    public int Win;
}

// Rounds of `length` seconds count from `start` (round 1 ends at start + length). A round's result
// is shown from 5 s before its end; it counts as the last result once the round has ended.
class TakeGame(TakeRule rule, long start, int length, Random rng)
{
    public static readonly TakeRule[] Rules =
    [
        // Scene GreenFuntarget. The client shows no payout; 9 is what the classic 10-number target pays.
        new("G-21", 10, 9, [1, 1, 1, 1, 1, 1, 1, 2, 2, 4]),
        // Scene YellowFuntarget: the same target; the client shows bonuses up to 15 (coin animation, history, popup).
        new("G-18", 10, 9, [1, 1, 1, 1, 1, 1, 2, 2, 4, 10]),
        // Scene TripleFun, numbers 000-999, stakes on the last digit, the last two and the whole number. The client
        // shows no payout; as the target's 9 for 10 numbers, they pay 9, 90 and 900.
        new("G-22", 1110, 9, [1, 1, 1, 1, 1, 1, 1, 2, 2, 4], 1000, [("single", 10, 9), ("double", 100, 90), ("triple", 1000, 900)]),
        // Scene FunRouletteEuropean: the 156 spots of a single-zero table, numbers 0..36; bonuses as the popup shows them.
        new("G-20", 156, 0, [1, 1, 1, 1, 1, 1, 1, 1, 2, 3], 37),
        // Scene AmericanFunRlt: the 160 spots of a double-zero table, numbers 0..37 (37 = "00").
        new("G-19", 160, 0, [1, 1, 1, 1, 1, 1, 1, 1, 2, 3], 38),
        // Scene TitliSorat: Green's board with pictures for numbers; its coin fall also plays for bonus 2 and 4.
        new("G-10", 10, 9, [1, 1, 1, 1, 1, 1, 1, 2, 2, 4]),
        // Scene Duskadam, Titli's 12-picture twin. The client shows no payout; 10 is a guess.
        new("G-9", 12, 10, [1, 1, 1, 1, 1, 1, 1, 2, 2, 4]),
    ];

    // Index = round; round 0 is a made-up result shown before the first round ends.
    readonly List<Result> results = [];

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    long RoundAt(long now) => (now - start) / length + 1;
    long EndOf(long round) => start + round * length;

    // Results are drawn in round order, so a seed gives the same rounds however they are asked for.
    Result ResultOf(long round)
    {
        while (results.Count <= round)
            results.Add(new Result(rng.Next(rule.Draws), rule.Bonuses[rng.Next(rule.Bonuses.Length)]));
        return results[(int)round];
    }

    // The last 10 results up to `round`, newest first, padded with -1.
    (int[] Numbers, int[] Bonuses) History(long round)
    {
        int[] numbers = [-1, -1, -1, -1, -1, -1, -1, -1, -1, -1], bonuses = [.. numbers];
        for (int i = 0; i < 10 && round - i >= 1; i++)
        {
            var r = ResultOf(round - i);
            numbers[i] = r.Number;
            bonuses[i] = r.Bonus;
        }
        return (numbers, bonuses);
    }

    int WinOf(Seat seat, long round)
    {
        var r = ResultOf(round);
        if (rule.Parts != null)
        {
            int win = 0, at = 0;
            foreach (var (_, length, payout) in rule.Parts)
            {
                win += seat.Stakes[at + r.Number % length] * payout;
                at += length;
            }
            return win * r.Bonus;
        }
        return (rule.Payout > 0 ? seat.Stakes[r.Number] * rule.Payout : seat.WinValues[r.Number]) * r.Bonus;
    }

    // The player's seat, settled once its round has ended: a win waits for the claim with its
    // stakes, a loss clears them.
    Seat SeatOf(Player p, long round)
    {
        if (!p.Seats.TryGetValue(rule.Code, out var seat))
            p.Seats[rule.Code] = seat = new Seat(rule);
        if (seat.Round < round && seat.Win == 0 && seat.Stakes.Sum() > 0)
        {
            seat.Win = WinOf(seat, seat.Round);
            if (seat.Win == 0)
                Clear(seat);
        }
        return seat;
    }

    public IResult Load(Player p)
    {
        long now = Now, round = RoundAt(now);
        var seat = SeatOf(p, round);
        var last = ResultOf(round - 1);
        var (numbers, bonuses) = History(round - 1);
        return Results.Json(new
        {
            success = true, game_code = rule.Code, balance = p.Balance,
            total_play = seat.Stakes.Sum(), coupon_details = rule.Parts == null ? (object)seat.Stakes : ByPart(seat.Stakes), win_amount = seat.Win,
            last_win_number = last.Number, last_bonus = last.Bonus, history_number = numbers, history_bonus = bonuses,
            play_count = round, game_total_counter = length, game_counter = EndOf(round) - now, // seconds left; the client never reads it
            currentServerTimeStamp = now, nextDrawTimeStamp = EndOf(round),
        });
    }

    static void Clear(Seat seat)
    {
        Array.Clear(seat.Stakes);
        Array.Clear(seat.WinValues);
    }

    // The stakes of a game with Parts, one array per part by its name.
    Dictionary<string, int[]> ByPart(int[] stakes)
    {
        int at = 0;
        return rule.Parts.ToDictionary(x => x.Name, x => stakes[at..(at += x.Length)]);
    }

    // bet_values (or each part's <Name>_bet): the stake per spot as a JSON array; the stakes leave the balance at once.
    // win_values (games without a payout): what each number pays, as a JSON array.
    public IResult Bet(Player p, IFormCollection form)
    {
        long round = RoundAt(Now);
        var seat = SeatOf(p, round);
        string[] fields = rule.Parts?.Select(x => x.Name + "_bet").ToArray() ?? ["bet_values"];
        var bets = fields.SelectMany(f => JsonSerializer.Deserialize<int[]>(form[f].ToString()) ?? []).ToArray();
        var wins = rule.Payout > 0 ? new int[rule.Draws] : JsonSerializer.Deserialize<int[]>(form["win_values"].ToString());
        if (bets.Length != rule.Spots || wins == null || wins.Length != rule.Draws)
            return Fail("Invalid bet");
        if (seat.Win > 0)
            return Fail("Take the winning points first");
        if (bets.Sum() > p.Balance)
            return Fail("Insufficient balance");
        p.Balance -= bets.Sum();
        for (int i = 0; i < rule.Spots; i++)
            seat.Stakes[i] += bets[i];
        for (int i = 0; i < rule.Draws; i++)
            seat.WinValues[i] += wins[i];
        seat.Round = round;
        return Results.Json(new { success = true });
    }

    public IResult Win(Player p)
    {
        long now = Now, round = RoundAt(now);
        if (EndOf(round) - now > 5)
            return Results.Json(new { success = "OnHold" });
        var seat = SeatOf(p, round);
        var r = ResultOf(round);
        var (numbers, bonuses) = History(round);
        return Results.Json(new
        {
            success = true, total_coupon_amount = seat.Round == round ? WinOf(seat, round) : 0,
            win_number = r.Number, bonus = r.Bonus, history_number = numbers, history_bonus = bonuses,
        });
    }

    public IResult Claim(Player p)
    {
        long now = Now, round = RoundAt(now);
        var seat = SeatOf(p, round);
        if (seat.Win > 0)
        {
            p.Balance += seat.Win;
            seat.Win = 0;
            Clear(seat);
        }
        var last = ResultOf(round - 1);
        var (numbers, bonuses) = History(round - 1);
        return Results.Json(new
        {
            success = true, balance = p.Balance, play_count = round,
            last_win_number = last.Number, last_bonus = last.Bonus, history_number = numbers, history_bonus = bonuses,
            game_counter = EndOf(round) - now, currentServerTimeStamp = now, nextDrawTimeStamp = EndOf(round),
        });
    }

    public IResult Clock()
    {
        long now = Now;
        return Results.Json(new { success = true, currentServerTimeStamp = now, nextDrawTimeStamp = EndOf(RoundAt(now)) });
    }
}
