/*
 * A static store for session settings, endpoint addresses, the selected chip and per-round
 * results, readable from any script. Fields keep their values for the whole run and start at their
 * defaults or null. The win managers fill the win fields and history arrays, and the flags
 * winReceived and wheelRotationWait link the network reply to the wheel spin.
 */
using System.Collections.Generic;

public static class gameData
{
    public static string loginURL;
    public static int gameType;
    public static string adminMessage;
    public static string gameVersion;

    public static string playerName;
    public static float playerCredit;

    /// <summary>
    /// Holds the chip amount currently selected; funrouletteEuCoinButton.SetSelected writes it.
    /// </summary>
    public static int coinValue;

    public static string gameCode;
    public static string gameName;
    public static string playerId;
    public static string gameAgent;
    public static string gameStockey;
    public static string gameSuperStockey;
    public static string gameKey;
    public static string buildPathURL;
    /// <summary>
    /// Used as a request header name, with "Bearer " plus gameKey as its value.
    /// </summary>
    public static string roomAuth;
    public static string playerDetailsURL;
    public static string passwordChangeURL;
    public static string logoutURL;
    public static string timerAdjustURL;
    public static string takegameStartURL;
    public static string takeGameBetSendURL;
    public static string takeGameWinURL;
    public static string takeGameClaimURL;
    public static string smartGameStartURL;
    public static string smartGameBetSendURL;
    public static string sfs_player_alive;
    public static string sfs_game_start;
    public static string sfs_time_adj;
    public static string sfs_room_lot;
    public static string sfs_room_win;
    public static string sfs_coupon_rem;
    public static string sfs_player_detas;
    public static string sfs_prize_pay;
    public static string sfs_allprize_pay;
    public static string sfs_winning_pos;
    public static string sfs_accounts_datas;
    public static string sfs_coupon_repeat;
    public static string sfs_coupon_details;

    public static int totalGameTime;
    public static int gameCounter;

    public static int xmasLoginGirlCap = 0;
    public static int xmasLoginSnow = 0;
    public static int lobbyGoldFlow = 0;
    public static int lobbyModelShow = 0;
    public static int lobbyModelStatic = 0;
    public static int lobbyModelId = 0;
    /// <summary>
    /// Only the value 1 turns on repeat betting in funrouletteEuBetPos.
    /// </summary>
    public static int longPressBet = 0;

    public static bool SoundOn = true;
    public static bool VibrationOn = true;
    /// <summary>
    /// Seconds, assigned to UnityWebRequest.timeout in the win managers.
    /// </summary>
    public static int requestTimeOut = 5;
    public static bool gameCounterUpdated = false;

    public static int bonus = 1;

    /// <summary>
    /// Null until the first successful win reply, then replaced with a new array on each one.
    /// </summary>
    public static int[] historyWinNo;
    public static int[] historyBonus;
    public static int[] historySide;

    public static int[] betArray;
    public static int[] singleBetArray;
    public static int[] doubleBetArray;
    public static int[] tripleBetArray;

    public static int totalBet = 0;
    public static int previousBetAmount = 0;
    /// <summary>
    /// A float here, while funrouletteEuWinManager stores an integer-parsed amount into it.
    /// </summary>
    public static float winAmount = 0;
    public static int winNumber = 0;
    public static int gameCount = 0;

    public static bool betAccepted = false;
    public static bool winReceived = false;
    /// <summary>
    /// When true, the win managers clear it and start the wheel as soon as a successful reply
    /// arrives.
    /// </summary>
    public static bool wheelRotationWait = false;
    public static bool betSend = false;

    public static List<int> gameSummaryId = new List<int>();
    public static List<int> gameSummaryWinNo = new List<int>();
    public static List<int> gameSummaryBonus = new List<int>();
    public static List<int> gameSummaryBet = new List<int>();
    public static List<float> gameSummaryWon = new List<float>();
}
