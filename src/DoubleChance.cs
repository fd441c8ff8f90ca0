using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using NativeWebSocket;

public class DoubleChance : MonoBehaviour
{
    [Header("SERVER")]
    public string serverIP = "wheel-server.example";
    public int serverPort = 25005;
    public TMP_Text balance1Txt, balance2Txt, balance3Txt;
    public TMP_Text player1Txt, player2Txt, player3Txt;
    public TMP_Text totalBet1Txt, totalBet2Txt, totalWin1Txt, totalWin2Txt;
    public Button[] AndarBetPosButtons;
    public Button[] BaharBetPosButtons;
    public Button[] DoubleBetPosButtons;
    public Button[] BetPosButtons;
    public Button[] RowColButtons;
    public Image ABBetBg;
    public DCCoin[] Coins;
    public DCCoinSelectionManager coinSelectionManagerClass;
    public BonusPopupAnimator bonusPopup;

    public Button OddButton, EvenButton, DoubleButton, RepeatButton, ClearButton, CloseButton, InfoButton;
    public GameObject RepeatButtonAnim;

    public DCWheelContainer WheelContainer;
    public TMP_Text[] AndarHistoryBox;
    public TMP_Text[] BaharHistoryBox;
    public TMP_Text[] DoubleHistoryBox;
    public GameObject DCloadingBg;

    public DCWinPopup WinPopupClass;
    public DCPopupMessage Popupmsg;
    public DCWheelPanelHistory WheelPanelHistoryController;
    public DCInfopage infopage;
    public GameObject networkErrorMsg;

    private WebSocket socket;
    private bool isClosingGame = false;
    private bool isDestroyed = false;

    [SerializeField] private TMP_Text timerTxt;
    public Image timerFillImage;
    public int totalTime = 60;
    private float remainingTime;

    private void Awake()
    {
        balance1Txt.text = gameData.playerCredit + "";
        balance2Txt.text = gameData.playerCredit + "";
        balance3Txt.text = gameData.playerCredit + "";

        player1Txt.text = gameData.playerName + "";
        player2Txt.text = gameData.playerName + "";
        player3Txt.text = gameData.playerName + "";

        timerTxt.text = "00";
        timerFillImage.fillAmount = 0;

        networkErrorMsg.SetActive(false);

        gameData.coinValue = 2;
        gameData.bonus = 1;
        gameData.betSend = false;
        gameData.betAccepted = false;
        gameData.winReceived = false;
        gameData.betArray = new int[120];
        gameData.historyWinNo = new int[7];
        gameData.historyBonus = new int[7];
    }

    private async void Start()
    {
        DCInitialScene();
        CloseButton.interactable = true;
        await SocketConnect();
    }

    private void OnTimerSecondChanged(int seconds)
    {
        timerTxt.text = seconds.ToString("00");
        remainingTime = seconds;
        timerFillImage.fillAmount = Mathf.Clamp01(remainingTime / totalTime);

        switch (remainingTime)
        {
            case 15:
                AudioManager.Instance.Play_RouletteLastChanceSound();
                Popupmsg.showMessage("lastcall");
                break;

            case 10:
                AudioManager.Instance.Play_RouletteNoMoreBetSound();
                Popupmsg.showMessage("nomorebet");
                if (gameData.totalBet > 0)
                    CloseButton.interactable = false;

                showInitialInteractables();

                if (gameData.totalBet > 0 && !gameData.betSend)
                {
                    SendValues();
                }
                break;

            case 0:
                if (gameData.winReceived == false)
                {
                    Invoke("waitAndThenCheckRotate", 2.0f);
                }
                else
                {
                    rotateWheel();
                }
                break;
        }

        // Timer colors
        if (remainingTime > 15)
        {
            timerTxt.color = new Color32(255, 255, 255, 255);
            timerFillImage.color = new Color32(49, 255, 0, 163);
        }
        if (remainingTime <= 15 && remainingTime > 10)
        {
            timerTxt.color = new Color32(244, 250, 0, 255);
            timerFillImage.color = new Color32(244, 250, 0, 163);
        }
        if (remainingTime <= 10 && remainingTime >= 0)
        {
            timerTxt.color = new Color32(255, 0, 0, 255);
            timerFillImage.color = new Color32(255, 0, 0, 163);
        }
    }

    private void waitAndThenCheckRotate()
    {
        CancelInvoke("waitAndThenCheckRotate");

        if (gameData.winReceived == false)
        {
            showNetworkError();
            return;
        }

        rotateWheel();
    }

    #region Socket

    private async Task SocketConnect()
    {
        string wsUrl = "ws://" + serverIP + ":" + serverPort;
        Debug.Log("Connecting to: " + wsUrl);

        socket = new WebSocket(wsUrl);

        socket.OnOpen += SocketOnConnect;
        socket.OnMessage += SocketData;
        socket.OnError += SocketIoError;
        socket.OnClose += SocketOnClose;

        await socket.Connect();
    }

    private void SocketOnConnect()
    {
        Debug.Log("WebSocket Connected");
        DCloadingBg.SetActive(false);
        SendInitialStart();
    }

    private async void SendInitialStart()
    {
        JSONObject send = new JSONObject();
        send["purpose"] = "initial_start";
        send["game_key"] = gameData.gameKey;
        send["player_id"] = gameData.playerId;
        send["agent_id"] = gameData.gameAgent;
        send["stock_id"] = gameData.gameStockey;

        string jsonText = send.ToString();
        Debug.Log("SEND: initial_start");

        await socket.SendText(jsonText);
    }

    private void SocketData(byte[] data)
    {
        if (isDestroyed)
            return;

        string jsonData = Encoding.UTF8.GetString(data);
        Debug.Log("RECEIVED: " + jsonData);

        try
        {
            JSONNode response = JSON.Parse(jsonData);

            if (response == null)
            {
                Debug.Log("Invalid JSON received");
                return;
            }

            string messageType = response["messsage"];

            switch (messageType)
            {
                case "initial_start":
                    HandleInitialStart(response);
                    break;

                case "start_timer":
                    HandleStartTimer(response);
                    break;

                case "win_generated":
                    HandleRollNumber(response);
                    break;

                case "bet_placed":
                    Invoke("ShowBetAcceptedMessage", 1.5f);
                    storeRebetDatas();
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Socket JSON Error: " + e);
        }
    }

    private void ShowBetAcceptedMessage()
    {
        CancelInvoke("ShowBetAcceptedMessage");
        Popupmsg.showMessage("betok");
    }
    #endregion


    #region HANDLERS

    // ----------------------------------------------------------
    // INITIAL START
    // ----------------------------------------------------------
    private void HandleInitialStart(JSONNode response)
    {
        TimeManager.Instance.SyncClock(
            response["currentServerTimeStamp"].AsLong,
            response["nextDrawTimeStamp"].AsLong
        );

        gameData.winNumber = response["win_no"].AsInt;

        if (gameData.winNumber != -1)
            WheelContainer.setWheelPosition(gameData.winNumber);
        else
            WheelContainer.setWheelPosition(0);

        ReadHistory(response);
        showHistory();

        remainingTime = TimeManager.Instance.RemainingTime;

        if (remainingTime < 5)
        {
            Popupmsg.showMessage("wait");
            InfoButton.interactable = true;
            return;
        }

        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

        if (remainingTime >= 12)
        {
            if (remainingTime != 15)
            {
                if (remainingTime > 16)
                {
                    AudioManager.Instance.Play_RoulettePlaceYourBetSound();
                    Popupmsg.showMessage("placebet");
                }
                if (remainingTime < 15)
                {
                    AudioManager.Instance.Play_RouletteLastChanceSound();
                    Popupmsg.showMessage("lastcall");
                }
            }
            enableBettingConditions();
        }
        else if (remainingTime < 10 && remainingTime >= 5)
        {
            AudioManager.Instance.Play_RouletteNoMoreBetSound();
            Popupmsg.showMessage("nomorebet");
        }
    }

    // ----------------------------------------------------------
    // START TIMER
    // ----------------------------------------------------------
    private void HandleStartTimer(JSONNode response)
    {
        Debug.Log("START TIMER RECEIVED");

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        gameData.winNumber = response["last_win_no"].AsInt;

        if (gameData.winNumber != -1)
            WheelContainer.setWheelPosition(gameData.winNumber);
        else
            WheelContainer.setWheelPosition(0);

        TimeManager.Instance.SyncClock(
            response["currentServerTimeStamp"].AsLong,
            response["nextDrawTimeStamp"].AsLong
        );

        TimeManager.Instance.OnSecondChanged += OnTimerSecondChanged;

        ReadHistory(response);
        showHistory();

        newRoundStart();
    }

    // Shared history reader
    private void ReadHistory(JSONNode response)
    {
        JSONNode arr = response["history"];
        if (arr == null)
            return;

        int count = Mathf.Min(arr.Count, gameData.historyWinNo.Length);

        for (int i = 0; i < count; i++)
            gameData.historyWinNo[i] = arr[i].AsInt;
    }

    // ----------------------------------------------------------
    // WIN GENERATED
    // ----------------------------------------------------------
    private void HandleRollNumber(JSONNode response)
    {
        gameData.winReceived = true;

        int num = response["numb"].AsInt;
        gameData.winNumber = num;

        gameData.winAmount = response["win_amount"].AsInt;
        gameData.totalBet = response["total_bet"].AsInt;
        gameData.bonus = response["bonus"].AsInt;

        Debug.Log("ROLL NUMBER = " + num +
                  " | WIN = " + gameData.winAmount +
                  " | BET = " + gameData.totalBet +
                  " | BON = " + gameData.bonus);

        ReadHistory(response);

        if (gameData.totalBet > 0)
        {
            gameData.gameSummaryId.Add(gameData.gameCount);
            gameData.gameSummaryBet.Add(gameData.totalBet);
            gameData.gameSummaryWon.Add(gameData.winAmount);
            gameData.gameSummaryWinNo.Add(gameData.winNumber);
            gameData.gameSummaryBonus.Add(gameData.bonus);
        }
    }

    #endregion

    #region BET SEND

    public async void SendValues()
    {

        try
        {


            gameData.betSend = true;
            gameData.winReceived = false;

            // 🔥 Reset bet result
            gameData.winNumber = -1;

            JSONObject json = new JSONObject();
            json["purpose"] = "values";
            json["uniqid"] = gameData.gameCount;
            json["dev"] = gameData.gameType;
            json["total_bet"] = gameData.totalBet;
            json["current_balance"] = gameData.playerCredit;

            JSONArray betValuesArray = new JSONArray();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                DCBetPos betData = BetPosButtons[i].GetComponent<DCBetPos>();
                betValuesArray.Add(betData.BetVal);
            }
            json["bet_values"] = betValuesArray;


            double totalWin = 0;
            JSONArray winValuesArray = new JSONArray();
            for (int k = 0; k < 10; k++)
            {
                for (int l = 0; l < 10; l++)
                {
                    totalWin = 0;
                    DCBetPos betDataBahar = BaharBetPosButtons[k].GetComponent<DCBetPos>();
                    DCBetPos betDataAndhar = AndarBetPosButtons[l].GetComponent<DCBetPos>();
                    DCBetPos betDataDouble = DoubleBetPosButtons[(k * 10) + l].GetComponent<DCBetPos>();
                    totalWin += (betDataBahar.BetVal * 9.5) + (betDataAndhar.BetVal * 9.5) + (betDataDouble.BetVal * 95.0);
                    winValuesArray.Add(totalWin);
                }
            }

            json["win_values"] = winValuesArray;

            json["player_id"] = gameData.playerId;
            json["agent_id"] = gameData.gameAgent;
            json["stock_id"] = gameData.gameStockey;

            if (socket != null && socket.State == WebSocketState.Open)
            {
                string jsonText = json.ToString();

                Debug.Log("Sending values:");
                Debug.Log(jsonText);

                await socket.SendText(jsonText);
            }
            else
            {
                Debug.LogWarning("WebSocket is not connected.");
            }
        }
        catch(Exception e)
        {
            Debug.Log("SendValues error: " + e);
        }
    }

    #endregion

    private void SocketIoError(string error)
    {
        Debug.Log("WebSocket IO Error: " + error);
        showNetworkError();
    }

    private void SocketOnClose(WebSocketCloseCode closeCode)
    {
        Debug.Log("WebSocket Closed: " + closeCode);

        if (isClosingGame)
        {
            Debug.Log("Socket closed normally while leaving game.");
            return;
        }

        showNetworkError();
    }

    private void showNetworkError()
    {
        if (isClosingGame)
            return;

        AudioManager.Instance.StopSFX();

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        showInitialInteractables();

        if (networkErrorMsg != null)
            networkErrorMsg.SetActive(true);

        CloseSocket();
    }

    private void Update()
    {
#if !UNITY_WEBGL || UNITY_EDITOR
        if (socket != null)
            socket.DispatchMessageQueue();
#endif
    }

    public async void CloseSocket()
    {
        if (socket == null)
            return;

        try
        {
            socket.OnOpen -= SocketOnConnect;
            socket.OnMessage -= SocketData;
            socket.OnError -= SocketIoError;
            socket.OnClose -= SocketOnClose;

            if (socket.State == WebSocketState.Open)
            {
                await socket.Close(); // normal closure
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("CloseSocket error: " + ex.Message);
        }
    }

    private async void OnDestroy()
    {
        isDestroyed = true;

        Debug.Log("managerDoubleChance OnDestroy");

        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        CancelInvoke();
        StopAllCoroutines();

        if (socket != null)
        {
            socket.OnOpen -= SocketOnConnect;
            socket.OnMessage -= SocketData;
            socket.OnError -= SocketIoError;
            socket.OnClose -= SocketOnClose;

            if (socket.State == WebSocketState.Open)
                await socket.Close(); // normal close
        }
    }


    #region Game Logic

    private void DCInitialScene()
    {
        DCloadingBg.SetActive(true);
        WheelContainer.setWheelPosition(0);
        InitializeSinglePositions();
        InitializeDoublePositions();
        AddAllBetPositionTogether();
        DefaultCoinSelected(gameData.coinValue);
        ResetBetPosValues();
        UpdateScoreBoard();
        showInitialInteractables();
    }

    private void enableBettingConditions()
    {
        if (gameData.playerCredit <= 0)
        {
            Popupmsg.showMessage("topup");
        }
        else
        {
            EnableBetPosClicks();
        }

        InfoButton.interactable = true;
        CloseButton.interactable = true;
    }

    private void InitializeSinglePositions()
    {
        for (int i = 0; i < AndarBetPosButtons.Length; i++)
        {
            AndarBetPosButtons[i].GetComponent<DCBetPos>().setPosName(i);
            BaharBetPosButtons[i].GetComponent<DCBetPos>().setPosName(i);
        }
    }

    private void InitializeDoublePositions()
    {
        for (int i = 0; i < DoubleBetPosButtons.Length; i++)
        {
            DoubleBetPosButtons[i].GetComponent<DCBetPos>().setPosName(i);
        }
    }

    private void AddAllBetPositionTogether()
    {
        List<Button> BetPosBtn = new List<Button>();
        for (int i = 0; i < 10; i++)
        {
            BetPosBtn.Add(AndarBetPosButtons[i]);
        }
        for (int i = 0; i < 10; i++)
        {
            BetPosBtn.Add(BaharBetPosButtons[i]);
        }
        for (int i = 0; i < 100; i++)
        {
            BetPosBtn.Add(DoubleBetPosButtons[i]);
        }
        BetPosButtons = BetPosBtn.ToArray();
    }

    private void showInitialInteractables()
    {
        OddButton.interactable = false;
        EvenButton.interactable = false;
        DoubleButton.interactable = false;
        RepeatButton.interactable = false;
        RepeatButtonAnim.SetActive(false);
        ClearButton.interactable = false;
        DisableBetPosClicks();
    }

    private void changeButtonInteractables()
    {
        if (gameData.totalBet > 0)
        {
            OddButton.interactable = true;
            EvenButton.interactable = true;
            DoubleButton.interactable = true;
            RepeatButton.interactable = false;
            RepeatButtonAnim.SetActive(false);
            ClearButton.interactable = true;
        }
        else
        {
            OddButton.interactable = true;
            EvenButton.interactable = true;
            DoubleButton.interactable = false;
            RepeatButton.interactable = false;
            RepeatButtonAnim.SetActive(false);
            ClearButton.interactable = false;
            if (gameData.previousBetAmount > 0 &&
                gameData.previousBetAmount <= gameData.playerCredit)
            {
                RepeatButton.interactable = true;
                RepeatButtonAnim.SetActive(true);
            }
        }
    }

    private void UpdateScoreBoard()
    {
        if (gameData.totalBet > 0)
        {
            totalBet1Txt.text = gameData.totalBet.ToString("0.00") + "";
            totalBet2Txt.text = gameData.totalBet.ToString("0.00") + "";
        }
        else
        {
            totalBet1Txt.text = "0.00";
            totalBet2Txt.text = "0.00";
        }
        if (gameData.winAmount > 0)
        {
            totalWin1Txt.text = gameData.winAmount.ToString("0.00") + "";
            totalWin2Txt.text = gameData.winAmount.ToString("0.00") + "";
        }
        else
        {
            totalWin1Txt.text = "0.00";
            totalWin2Txt.text = "0.00";
        }
        balance1Txt.text = gameData.playerCredit.ToString("0.00") + "";
        balance2Txt.text = gameData.playerCredit.ToString("0.00") + "";
        balance3Txt.text = gameData.playerCredit.ToString("0.00") + "";
    }

    private void ResetBetPosValues()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].GetComponent<DCBetPos>().resetValues();
        }
    }

    private void showHistory()
    {
        for (int k = 0; k < gameData.historyWinNo.Length; k++)
        {
            BaharHistoryBox[k].text = "";
            AndarHistoryBox[k].text = "";
            DoubleHistoryBox[k].text = "";

            if (gameData.historyWinNo[k] != -1)
            {
                int num = gameData.historyWinNo[k];
                int bahar = (num / 10) % 10;
                int andar = num % 10;

                BaharHistoryBox[k].text = bahar + "";
                AndarHistoryBox[k].text = andar + "";
                DoubleHistoryBox[k].text = num.ToString("00");
            }
        }
    }

    private void DisableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = false;
        }
        for (int i = 0; i < RowColButtons.Length; i++)
        {
            RowColButtons[i].interactable = false;
        }

        ABBetBg.color = new Color32(198, 193, 193, 255);

        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setDeActive();
        }

        InfoButton.interactable = false;
        infopage.closeInfoPage();
    }

    private void EnableBetPosClicks()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            BetPosButtons[i].interactable = true;
        }
        for (int i = 0; i < RowColButtons.Length; i++)
        {
            RowColButtons[i].interactable = true;
        }

        ABBetBg.color = new Color(255f, 255f, 255f, 255f);
        for (int i = 0; i < Coins.Length; i++)
        {
            Coins[i].setActive();
        }

        changeButtonInteractables();

        infopage.closeInfoPage();
    }

    public void DefaultCoinSelected(int chipVal)
    {
        gameData.coinValue = chipVal;
        coinSelectionManagerClass.setDefaultCoin();
    }

    public void ODDButton_Clicked()
    {
        AudioManager.Instance.S2WPro_PlayChipPlacingSound();
        for (int i = 1; i < BetPosButtons.Length; i += 2)
        {
            var posScript = BetPosButtons[i].GetComponent<DCBetPos>();
            if (gameData.playerCredit >= gameData.coinValue && posScript.BetVal + gameData.coinValue <= posScript.MaxBetVal)
            {
                gameData.playerCredit -= gameData.coinValue;
                gameData.totalBet += gameData.coinValue;
                posScript.addValue(gameData.coinValue);
            }
            else if (gameData.playerCredit < gameData.coinValue)
            {
                Popupmsg.showMessage("topup");
                break;
            }
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    public void EVENButton_Clicked()
    {
        AudioManager.Instance.S2WPro_PlayChipPlacingSound();
        for (int i = 0; i < BetPosButtons.Length; i += 2)
        {
            var posScript = BetPosButtons[i].GetComponent<DCBetPos>();
            if (gameData.playerCredit >= gameData.coinValue && posScript.BetVal + gameData.coinValue <= posScript.MaxBetVal)
            {
                gameData.playerCredit -= gameData.coinValue;
                gameData.totalBet += gameData.coinValue;
                posScript.addValue(gameData.coinValue);
            }
            else if (gameData.playerCredit < gameData.coinValue)
            {
                Popupmsg.showMessage("topup");
                break;
            }
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    public void PlaceBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            var posScript = betposbutton.GetComponent<DCBetPos>();
            if (gameData.coinValue > 0)
            {
                if (gameData.playerCredit >= gameData.coinValue && posScript.BetVal + gameData.coinValue <= posScript.MaxBetVal)
                {
                    AudioManager.Instance.S2WPro_PlayChipPlacingSound();
                    gameData.playerCredit -= gameData.coinValue;
                    gameData.totalBet += gameData.coinValue;
                    addValuesInBetPos(posScript);
                }
                else if (gameData.playerCredit < gameData.coinValue)
                {
                    Popupmsg.showMessage("topup");
                }
            }
            else
            {
                if (posScript.BetVal > 0)
                {
                    AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                    clearValuesInBetPos(betposbutton);
                }
            }
        }
    }

    private void addValuesInBetPos(DCBetPos betpos)
    {
        betpos.addValue(gameData.coinValue);
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    public void clearValuesInBetPos(Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            var posScript = betposbutton.GetComponent<DCBetPos>();
            if (posScript.BetVal > 0)
            {
                gameData.playerCredit += posScript.BetVal;
                gameData.totalBet -= posScript.BetVal;
                posScript.resetValues();
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    public void clearAllBetPos_Clicked()
    {
        if (gameData.totalBet > 0)
        {
            AudioManager.Instance.S2WPro_PlayChipRemovalSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                var posScript = BetPosButtons[i].GetComponent<DCBetPos>();
                gameData.playerCredit += posScript.BetVal;
                gameData.totalBet -= posScript.BetVal;
                posScript.resetValues();
            }
            UpdateScoreBoard();
            changeButtonInteractables();
        }
    }

    public void RemoveBet(int index, Button betposbutton)
    {
        if (betposbutton.interactable)
        {
            var posScript = betposbutton.GetComponent<DCBetPos>();
            if (posScript.BetVal > 0)
            {
                AudioManager.Instance.S2WPro_PlayChipRemovalSound();
                reduceValuesInBetPos(posScript);
            }
        }
    }

    private void reduceValuesInBetPos(DCBetPos betpos)
    {
        if (gameData.coinValue > betpos.BetVal)
        {
            gameData.playerCredit += betpos.BetVal;
            gameData.totalBet -= betpos.BetVal;
            betpos.reduceValue(betpos.BetVal);
        }
        else
        {
            gameData.playerCredit += gameData.coinValue;
            gameData.totalBet -= gameData.coinValue;
            betpos.reduceValue(gameData.coinValue);
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    public void DoubleButtonClick()
    {
        if (gameData.totalBet > 0 && gameData.playerCredit >= gameData.totalBet)
        {
            AudioManager.Instance.S2WPro_PlayChipPlacingSound();
            for (int i = 0; i < BetPosButtons.Length; i++)
            {
                var posScript = BetPosButtons[i].GetComponent<DCBetPos>();
                if (posScript.BetVal <= 2500 && posScript.BetVal != 0)
                {
                    gameData.playerCredit -= posScript.BetVal;
                    gameData.totalBet += posScript.BetVal;
                    posScript.addValue(posScript.BetVal);
                }
            }
        }
        else if (gameData.playerCredit < gameData.totalBet)
        {
            Popupmsg.showMessage("topup");
        }
        UpdateScoreBoard();
        changeButtonInteractables();
    }

    private void storeRebetDatas()
    {
        for (int i = 0; i < BetPosButtons.Length; i++)
        {
            var posScript = BetPosButtons[i].GetComponent<DCBetPos>();
            gameData.betArray[i] = posScript.BetVal;
        }
        gameData.previousBetAmount = gameData.totalBet;
    }

    public void PrevButtonClick()
    {
        if (gameData.previousBetAmount > 0 && gameData.totalBet <= 0)
        {
            if (gameData.previousBetAmount <= gameData.playerCredit)
            {
                AudioManager.Instance.S2WPro_PlayChipPlacingSound();
                for (int i = 0; i < BetPosButtons.Length; i++)
                {
                    var posScript = BetPosButtons[i].GetComponent<DCBetPos>();
                    posScript.setValuesTo(gameData.betArray[i]);
                }
                gameData.playerCredit -= gameData.previousBetAmount;
                gameData.totalBet = gameData.previousBetAmount;
                UpdateScoreBoard();
                changeButtonInteractables();
            }
        }
    }

    public void rotateWheel()
    {
        WheelPanelHistoryController.showHistory(AndarBetPosButtons, BaharBetPosButtons, DoubleBetPosButtons);
        WheelContainer.AnimatedRotationCondition();
    }

    private void HighLightWinningPos()
    {
        int num = gameData.winNumber;
        int bahar = (num / 10) % 10;
        int andar = num % 10;

        var betposScriptA = AndarBetPosButtons[andar].GetComponent<DCBetPos>();
        var betposScriptB = BaharBetPosButtons[bahar].GetComponent<DCBetPos>();
        var betposScriptD = DoubleBetPosButtons[gameData.winNumber].GetComponent<DCBetPos>();

        betposScriptA.showHighLight();
        betposScriptB.showHighLight();
        betposScriptD.showHighLight();
    }

    private void HideHighLightWinningPos()
    {
        int num = gameData.winNumber;
        if (num < 0)
            return;
        int bahar = (num / 10) % 10;
        int andar = num % 10;

        var betposScriptA = AndarBetPosButtons[andar].GetComponent<DCBetPos>();
        var betposScriptB = BaharBetPosButtons[bahar].GetComponent<DCBetPos>();
        var betposScriptD = DoubleBetPosButtons[gameData.winNumber].GetComponent<DCBetPos>();

        betposScriptA.hideHighLight();
        betposScriptB.hideHighLight();
        betposScriptD.hideHighLight();
    }

    public void WheelRotationCompleted()
    {
        gameData.playerCredit += gameData.winAmount;

        HighLightWinningPos();
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;
        if (gameData.bonus > 1)
        {
            bonusPopup.ShowBonus(gameData.bonus);
        }
        if (gameData.winAmount > 0)
        {
            Invoke("delayedCallWithWin", 1f);
        }
        else
        {
            Invoke("delayedCallWithoutWin", 1f);
        }

        Invoke("serverDataUpdate", 1.5f);
    }

    private void delayedCallWithWin()
    {
        CancelInvoke("delayedCallWithWin");
        if (gameData.winAmount > 0)
        {
            AudioManager.Instance.VibratePhone();
            AudioManager.Instance.Play_DCWinSound();
            WinPopupClass.ShowPopup(gameData.winAmount);
            UpdateScoreBoard();
            showHistory();
        }

        InfoButton.interactable = true;
        CloseButton.interactable = true;
        Invoke("moveUpWheelPanel", 4f);
    }

    private void delayedCallWithoutWin()
    {
        CancelInvoke("delayedCallWithoutWin");

        UpdateScoreBoard();
        showHistory();

        InfoButton.interactable = true;
        CloseButton.interactable = true;

        Invoke("moveUpWheelPanel", 4f);
    }

    private void serverDataUpdate()
    {
        CancelInvoke("serverDataUpdate");
        StartCoroutine(getServerdata());
    }

    public IEnumerator getServerdata()
    {
        int retries = 3;

        while (retries > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("game_code", gameData.gameCode);
            form.AddField("action", "gameload");

            using (UnityWebRequest request = UnityWebRequest.Post(gameData.smartGameStartURL, form))
            {
                request.timeout = gameData.requestTimeOut;
                request.SetRequestHeader(gameData.roomAuth, "Bearer " + gameData.gameKey);

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    OnGetServerdataComplete(request.downloadHandler.text);
                    yield break;
                }
                else
                {
                    retries--;

                    Debug.LogWarning($"Request failed. Retries left: {retries}");
                    Debug.LogWarning("Error: " + request.error);
                    Debug.LogWarning("Response: " + request.downloadHandler.text);

                    if (retries > 0)
                        yield return new WaitForSeconds(1f);
                    else
                        OnGetServerdataError(request.error);
                }
            }
        }
    }

    void OnGetServerdataComplete(string json)
    {
        Debug.Log("server data response.." + json);
        try
        {
            JSONNode item = JSONObject.Parse(json);
            if (item["success"].AsBool == true)
            {
                gameData.playerCredit = item["balance"].AsFloat;
                gameData.gameCount = item["play_count"];
            }
            else
            {
                if ((string)item["message"] == "expired")
                {
                    sessionExpired();
                }
                else
                {
                    closeThisGame();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
            closeThisGame();
        }
    }

    void OnGetServerdataError(string error)
    {
        Debug.Log("big error....." + error);
        closeThisGame();
    }

    private void moveUpWheelPanel()
    {
        CancelInvoke("moveUpWheelPanel");
        WinPopupClass.HidePopup();
        bonusPopup.HideBonus();
        WheelContainer.AnimatedBetCondition();
    }

    private void newRoundStart()
    {
        HideHighLightWinningPos();
        WheelPanelHistoryController.RemoveAllHistoryItems();
        gameData.winReceived = false;
        gameData.betAccepted = false;
        gameData.betSend = false;
        gameData.winAmount = 0;
        gameData.totalBet = 0;
        gameData.bonus = 1;
        UpdateScoreBoard();
        ResetBetPosValues();
        AudioManager.Instance.Play_RoulettePlaceYourBetSound();
        Popupmsg.showMessage("placebet");
        enableBettingConditions();
    }
    public async void sessionExpired()
    {
        if (isClosingGame)
            return;

        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");

        // Time manager unsubscribe
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        CancelInvoke();
        StopAllCoroutines();

        if (AudioManager.Instance != null)
            AudioManager.Instance.StopSFX();

        if (socket != null)
        {
            try
            {
                socket.OnOpen -= SocketOnConnect;
                socket.OnMessage -= SocketData;
                socket.OnError -= SocketIoError;
                socket.OnClose -= SocketOnClose;

                if (socket.State == WebSocketState.Open)
                    await socket.Close();
            }
            catch (Exception e)
            {
                Debug.LogWarning("Socket close error: " + e.Message);
            }

            socket = null;
        }

        SceneManager.LoadScene("Login");
    }

    public void exitButton_clicked()
    {
        AudioManager.Instance.S2WPro_PlayButtonClickSound();
        closeThisGame();
    }

    public async void closeThisGame()
    {
        if (isClosingGame)
            return;

        isClosingGame = true;

        Debug.Log("Closing Roulette Game...");

        // Time manager unsubscribe
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnSecondChanged -= OnTimerSecondChanged;

        CancelInvoke();
        StopAllCoroutines();

        if (AudioManager.Instance != null)
            AudioManager.Instance.StopSFX();

        if (socket != null)
        {
            try
            {
                socket.OnOpen -= SocketOnConnect;
                socket.OnMessage -= SocketData;
                socket.OnError -= SocketIoError;
                socket.OnClose -= SocketOnClose;

                if (socket.State == WebSocketState.Open)
                    await socket.Close();
            }
            catch (Exception e)
            {
                Debug.LogWarning("Socket close error: " + e.Message);
            }

            socket = null;
        }

        SceneManager.LoadScene("Lobby");
    }

    #endregion Game Logic
}
