/*
 * Downloads a configuration XML at startup, copies one product entry's settings into the static
 * gameData fields, and then hands off to the fake loading sequence. Start shows a connecting
 * animation and launches LoadXml. LoadXml retries the request and calls ProcessXml on success, or
 * shows the error panel after the last failure. ProcessXml hides the loading indicators and starts
 * playfakeLoader. Values read elsewhere, such as gameData.longPressBet in YellowFunBetPos, are set
 * here.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class xmlLoader : MonoBehaviour
{
    [SerializeField] private string xmlUrl = "";

    public GameObject errorPanel;
    public GameObject loadingAnim;
    public TMP_Text   loadingTxt;

    private float        loadingAnTimer;
    public  playfakeLoader fakeLoading;

    private void Start()
    {
        errorPanel.SetActive(false);
        loadingAnim.SetActive(true);

        loadingTxt.enabled = true;
        loadingTxt.text    = "Connecting....";

        // Appends "?" and a random number from 0 up to 1000, so each launch requests a different
        // URL.
        xmlUrl += "?" + (Random.Range(0, 1f) * 1000).ToString();

        Debug.Log(xmlUrl);
        StartCoroutine(LoadXml());
    }

    private void Update()
    {
        loadingAnTimer += Time.deltaTime;
        // The dots advance two steps per second over four states. At 1.7 s, (int)3.4 % 4 gives
        // three dots, and at 2.0 s the count wraps to none. This runs every frame, even after the
        // text is disabled.
        var  dotCount = (int)(loadingAnTimer * 2) % 4;
        loadingTxt.text = "Connecting" + new string('.', dotCount);
    }

    private IEnumerator LoadXml()
    {
        // Allows up to five attempts with one second between them. Each failure decrements
        // retries, and the fifth failure leaves 0, shows the error panel and ends the loop; a
        // success breaks out after ProcessXml.
        var retries = 5;
        while (retries > 0)
        {
            // The using block disposes each request before the next attempt or before leaving the
            // loop.
            using (var request = UnityWebRequest.Get(xmlUrl))
            {
                // UnityWebRequest.timeout is measured in seconds.
                request.timeout = gameData.requestTimeOut;

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    ProcessXml(request.downloadHandler.text);
                    break;
                }

                Debug.Log($"XML download failed. Retries left: {retries - 1}");
                Debug.Log(request.error);
                if (--retries > 0)
                    yield return new WaitForSeconds(1);
                else
                    OnDownloadError("Something went wrong! Please try again later.");
            }
        }
    }

    private void OnDownloadError(string error)
    {
        // Only hides the loading UI and shows errorPanel; no further attempt follows.
        loadingAnim.SetActive(false);
        loadingTxt.enabled = false;
        errorPanel.SetActive(true);
    }

    private void ProcessXml(string xmlData)
    {
        var doc = new System.Xml.XmlDocument();
        // With no resolver, external resources referenced by the document are not fetched during
        // parsing.
        doc.XmlResolver = null;
        doc.LoadXml(xmlData);

        var target = "production_pc_non_print";
        // //item matches item elements at any depth. Only the first item whose product child
        // equals target is used, and the loop stops after it.
        var items  = doc.SelectNodes("//item");

        foreach (System.Xml.XmlNode item in items)
        {
            var product = item["product"]?.InnerText;

            if (product == target)
            {
                // Numeric fields default to 0 when their element is missing. Text that is present
                // but not an integer makes int.Parse throw, which skips the rest of the copy and
                // the hand-off below.
                gameData.xmasLoginGirlCap =
                    int.Parse(item["xmasLoginGirlCap"]?.InnerText ?? "0");
                gameData.xmasLoginSnow =
                    int.Parse(item["xmasLoginSnow"]?.InnerText ?? "0");
                gameData.lobbyGoldFlow =
                    int.Parse(item["lobbyGoldFlow"]?.InnerText ?? "0");
                gameData.lobbyModelShow =
                    int.Parse(item["lobbyModelShow"]?.InnerText ?? "0");
                gameData.lobbyModelStatic =
                    int.Parse(item["lobbyModelStatic"]?.InnerText ?? "0");
                gameData.lobbyModelId =
                    int.Parse(item["lobbyModelId"]?.InnerText ?? "0");
                gameData.longPressBet =
                    int.Parse(item["longPressBet"]?.InnerText ?? "0");
                // String fields are left null when their element is absent.
                gameData.loginURL     = item["room_login"]?.InnerText;
                gameData.gameType     = int.Parse(item["game_type"]?.InnerText ?? "0");
                gameData.gameVersion  = item["version"]?.InnerText;
                gameData.buildPathURL = item["build_path"]?.InnerText;
                gameData.roomAuth     = item["room_auth"]?.InnerText;
                gameData.playerDetailsURL =
                    item["player_details"]?.InnerText;

                gameData.passwordChangeURL = item["room_lock"]?.InnerText;
                gameData.logoutURL         = item["player_out"]?.InnerText;
                gameData.timerAdjustURL    = item["time_adj"]?.InnerText;

                gameData.takegameStartURL     = item["take_start"]?.InnerText;
                gameData.takeGameBetSendURL   = item["take_buy_coupon"]?.InnerText;
                gameData.takeGameWinURL       = item["take_win"]?.InnerText;
                gameData.takeGameClaimURL     = item["take_prize_take"]?.InnerText;
                gameData.smartGameStartURL    = item["smart_init"]?.InnerText;
                gameData.smartGameBetSendURL  = item["smart_buy"]?.InnerText;

                gameData.sfs_player_alive = item["player_alive"]?.InnerText;

                gameData.sfs_game_start      = item["game_start"]?.InnerText;
                // time_adj feeds both timerAdjustURL and sfs_time_adj.
                gameData.sfs_time_adj        = item["time_adj"]?.InnerText;
                gameData.sfs_room_lot        = item["room_lot"]?.InnerText;
                gameData.sfs_room_win        = item["room_win"]?.InnerText;
                gameData.sfs_coupon_rem      = item["coupon_rem"]?.InnerText;
                gameData.sfs_player_detas    = item["player_datas"]?.InnerText;
                gameData.sfs_prize_pay       = item["prize_pay"]?.InnerText;
                gameData.sfs_allprize_pay    = item["allprize_pay"]?.InnerText;
                gameData.sfs_winning_pos     = item["winning_pos"]?.InnerText;
                gameData.sfs_accounts_datas  = item["accounts_datas"]?.InnerText;
                gameData.sfs_coupon_repeat   = item["coupon_rep"]?.InnerText;
                gameData.sfs_coupon_details  = item["coupon_details"]?.InnerText;

                // Only a matching item hides the loading UI; with no match, the connecting text
                // keeps animating and the fake loader never starts.
                loadingAnim.SetActive(false);
                loadingTxt.enabled = false;

                // The coroutine runs on this component, so it stops if this loader is disabled or
                // destroyed.
                StartCoroutine(fakeLoading.fakeLoading());

                break;
            }
        }
    }
}
