// What each Unity scene held: its objects, components, inspector values, array sizes and onClick wiring,
// built in code. Nothing here adds behaviour; the scripts in src/ do the work.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>The game server's address, as the inspector held it in xmlLoader and the socket controllers.</summary>
        public static string ServerUrl = "http://127.0.0.1:5080";

        /// <summary>The server setting's host, for the socket controllers' serverIP.</summary>
        static string ServerHost => new System.Uri(ServerUrl).Host;

        /// <summary>
        /// Register is this class's one public method. It adds the four front-end scenes directly,
        /// then each game file's own registration.
        /// </summary>
        public static void Register()
        {
            Runtime.AddScene("Intro", Intro);
            Runtime.AddScene("Loading", Loading);
            Runtime.AddScene("Login", Login);
            Runtime.AddScene("Lobby", Lobby);
            RegisterFunTarget();
            RegisterTripleFun();
            RegisterYellowFuntarget();
            RegisterS2WPro();
            RegisterS2WTimer();
            RegisterRashi();
            RegisterDoubleChance();
            RegisterRoulette();
            RegisterBrownRoulette();
            RegisterBlueRoulette();
            RegisterAndarBahar();
            RegisterTitli();
        }

        static void Intro()
        {
            var canvas = Kit.Canvas().transform;
            // Fade is added before Logo. As the earlier sibling, it draws beneath Logo in Unity
            // UI.
            var fade = Kit.Add<Image>("Fade", canvas);
            var logo = Kit.Add<Image>("Logo", canvas);
            logo.sprite = Kit.Sprite("logo");
            var intro = Kit.Add<IntroManager>("IntroManager", canvas);
            // logoGroup is a CanvasGroup added to the logo's own object.
            intro.logoGroup = logo.gameObject.AddComponent<CanvasGroup>();
            intro.logoTransform = logo.rectTransform;
            intro.fadeImage = fade;
            // The camera is a root object, not a child of the canvas.
            intro.mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
            // nextScene chains Intro into the Loading scene registered above.
            intro.nextScene = "Loading";
            Kit.Fill(intro);
        }

        static void Loading()
        {
            var canvas = Kit.Canvas().transform;
            var fake = Kit.Add<playfakeLoader>("playfakeLoader", canvas);
            // The progress bar starts inactive, and percentageText is its child, so both stay
            // hidden until the bar is activated.
            fake.progressBar = Kit.Add<Slider>("progressBar", canvas, active: false);
            fake.percentageText = Kit.Text("percentageText", fake.progressBar.transform);
            var loader = Kit.Add<xmlLoader>("xmlLoader", canvas);
            // xmlUrl is set by field name to the server address with "/settings.xml" appended,
            // using the same ServerUrl as the socket hosts.
            Kit.Set(loader, "xmlUrl", ServerUrl + "/settings.xml");
            loader.errorPanel = Kit.Image("errorPanel", canvas, active: false).gameObject;
            Kit.Fill(loader, canvas);

            // The AudioManager gets 37 clips, RoulettePos0 to RoulettePos36, so index n holds the
            // clip for position n.
            var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
            audio.RoulettePosSounds = Enumerable.Range(0, 37).Select(i => Kit.Clip("RoulettePos" + i)).ToArray();
            Kit.Fill(audio);
            // TimeManager, AppStateManager and KeepAwake are bare root objects; only their
            // components are added.
            new GameObject("TimeManager").AddComponent<TimeManager>();
            new GameObject("AppStateManager").AddComponent<AppStateManager>();
            new GameObject("KeepAwake").AddComponent<KeepAwake>();
        }

        static void Login()
        {
            var canvas = Kit.Canvas().transform;
            var l = Kit.Add<login>("login", canvas);
            l.loginBtn = Kit.Button("loginBtn", canvas, l.OnLoginClick);
            l.downloadWindow = Kit.UI("downloadWindow", canvas, active: false);
            l.downloadBtn = Kit.Button("downloadBtn", l.downloadWindow.transform, l.DownloadNewBuild);
            var snow = Kit.Add<SnowFall>("snowEffect", canvas);
            // The snowflake prefab has a null parent and starts inactive.
            snow.snowflakePrefab = Kit.Add<Image>("snowflake", null, active: false).gameObject;
            l.snowEffect = snow.gameObject;
            // playerNameInput and passwordInput are not assigned in this method, so their
            // listeners are added only after Kit.Fill(l, canvas).
            Kit.Fill(l, canvas);
            // Selecting either input clears the message; the selected text argument is ignored.
            l.playerNameInput.onSelect.AddListener(_ => l.clearMsgTxt());
            l.passwordInput.onSelect.AddListener(_ => l.clearMsgTxt());
            Kit.Add<escapePress>("escapePress", canvas);
        }

        /// <summary>Lobby buttons by name (lobby.cs's switch), with the code each lobbyGameButton held.</summary>
        static readonly (string name, string code)[] GameButtons =
        {
            ("Btn_spin2winPro", "S2WPRO"), ("Btn_tripleFun", "TPLFN"), ("Btn_funtargetYellow", "FUNY"),
            ("Btn_funtargetGreen", "FUNG"), ("Btn_funroulette1", "FUNR1"), ("Btn_funroulette2", "FUNR2"),
            ("Btn_blueRoulette", "RLTB"), ("Btn_greenRoulette", "RLTG"), ("Btn_rouletteSpin", "RLTSPIN"),
            ("Btn_doubleChance", "DCT"), ("Btn_andarBahar", "ABT"),
            // Codes outside lobby.cs's offered list: these buttons stay hidden.
            ("Btn_spin2winTimer", "S2WTMR"), ("Btn_kheloRashiTimer", "KRT"), ("Btn_jeetoRashiTimer", "JRT"),
            ("Btn_luckyCard1", "LC1"), ("Btn_titlisorat", "TTS"), ("Btn_duskadam", "DSK"),
        };

        /// <summary>
        /// The lobby is a horizontal scroll of game buttons, plus a loading window, bulletin board,
        /// models, arrows, the side menu and two game loaders.
        /// </summary>
        static void Lobby()
        {
            var canvas = Kit.Canvas().transform;
            var lb = Kit.Add<lobby>("lobby", canvas);

            // The scroll, viewport and content all start at 1600 by 400.
            var scroll = Kit.Add<ScrollRect>("lobbyContent", canvas);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(1600, 400);
            scroll.viewport = (RectTransform)Kit.UI("Viewport", scroll.transform, 1600, 400).transform;
            scroll.content = (RectTransform)Kit.UI("Content", scroll.viewport, 1600, 400).transform;
            // The content is anchored and pivoted at its left middle and placed at zero, so the
            // row of buttons starts from the viewport's left edge.
            scroll.content.anchorMin = scroll.content.anchorMax = scroll.content.pivot = new Vector2(0, 0.5f);
            scroll.content.anchoredPosition = Vector2.zero;
            scroll.content.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 20;
            // One 300 by 300 button per GameButtons entry is laid out in table order with 20 of
            // spacing and added to totalGameButtonsArray in that order.
            foreach (var (name, code) in GameButtons)
            {
                var button = Kit.Button(name, scroll.content);
                ((RectTransform)button.transform).sizeDelta = new Vector2(300, 300);
                button.gameObject.AddComponent<lobbyGameButton>().gameCode = code;
                lb.totalGameButtonsArray.Add(button);
            }
            lb.lobbyContent = scroll.gameObject;

            lb.loadingWindow = Kit.UI("loadingWindow", canvas, active: false);
            lb.loaderMsgTxt = Kit.Text("loaderMsgTxt", lb.loadingWindow.transform);
            lb.loadingAnim = Kit.UI("loadingAnim", lb.loadingWindow.transform);
            // The bulletin board is 1200 by 60 and starts hidden. bulletinText is set on its
            // bulletinBoard by field name.
            lb.bulletinboardPanel = Kit.UI("bulletinboardPanel", canvas, 1200, 60, active: false);
            lb.adminMessageBoard = lb.bulletinboardPanel.AddComponent<bulletinBoard>();
            Kit.Set(lb.adminMessageBoard, "bulletinText", Kit.Text("bulletinText", lb.bulletinboardPanel.transform));
            lb.ModelContainer = Kit.UI("ModelContainer", canvas, active: false);
            // Seven model images, Girl0 to Girl6, start hidden. modelsChange later receives this
            // same array.
            lb.Girls = Enumerable.Range(0, 7).Select(i => Kit.Image("Girl" + i, lb.ModelContainer.transform, active: false).gameObject).ToArray();
            lb.goldFlow = Kit.UI("goldFlow", canvas, active: false);
            lb.responseMsgTxt = Kit.Text("responseMsgTxt", canvas);
            var lobbyScroll = scroll.gameObject.AddComponent<LobbyScroll>();
            lobbyScroll.scrollRect = scroll;
            var left = Kit.Button("leftArrow", scroll.transform, lobbyScroll.ScrollLeft);
            left.gameObject.AddComponent<LobbyArrowAnimation>().isRightArrow = false;
            var right = Kit.Button("rightArrow", scroll.transform, lobbyScroll.ScrollRight);
            // The two arrows use different animation component types: LobbyArrowAnimation on the
            // left and LobbyArrowAnimation1 on the right.
            right.gameObject.AddComponent<LobbyArrowAnimation1>().isRightArrow = true;
            lobbyScroll.leftArrow = left.gameObject;
            lobbyScroll.rightArrow = right.gameObject;
            var layout = scroll.gameObject.AddComponent<LobbyLayout>();
            layout.scrollLobbyManager = lobbyScroll;
            // LobbyLayout gets the HorizontalLayoutGroup added to the content earlier.
            layout.layoutGroup = scroll.content.GetComponent<HorizontalLayoutGroup>();
            layout.content = scroll.content;

            var models = Kit.Add<modelsChange>("modelsChange", canvas);
            models.Models = lb.Girls;
            Kit.Button("changeModelBtn", canvas, models.changeModels);
            Kit.Add<escapePress>("escapePress", canvas);
            LobbyMenu(canvas);

            lb.takegameloader = Kit.Add<TakeGameLoaderClass>("takegameloader", canvas);
            lb.smartgameloader = Kit.Add<SmartGameLoaderClass>("smartgameloader", canvas);
            // The chained assignments give both loaders the same response text and the same lobby.
            lb.takegameloader.responseTxt = lb.smartgameloader.responseTxt = lb.responseMsgTxt;
            lb.takegameloader.lobbyClass = lb.smartgameloader.lobbyClass = lb;
            // The lobby is filled last, after the menu and loaders exist.
            Kit.Fill(lb, canvas);
        }
    
        /// <summary>The lobby's side menu: password change, logout, exit, sound and vibration.</summary>
        static void LobbyMenu(Transform canvas)
        {
            var menu = Kit.Add<lobbySubmenu>("lobbySubmenu", canvas);
            var passwords = Kit.Add<passwordChanger>("passwordChanger", canvas);
            var exit = Kit.Add<logout>("logout", canvas);
            var quit = Kit.Add<quitApp>("quitApp", canvas);
            Kit.Button("menuBtn", canvas, menu.showLobbySubMenu);
            // The blocker starts inactive, and clicking it hides the submenu.
            menu.subMenuBlocker = Kit.Button("subMenuBlocker", canvas, menu.hideLobbySubMenu, active: false).gameObject;
            menu.subMenu = Kit.UI("subMenu", canvas, 400, 800);
            menu.subMenuTransform = (RectTransform)menu.subMenu.transform;
            // The 400 by 800 submenu is offset 760 to the right of its anchor.
            menu.subMenuTransform.anchoredPosition = new Vector2(760, 0);
            Kit.Button("passwordBtn", menu.subMenu.transform, passwords.showPasswordWindow);
            Kit.Button("logoutBtn", menu.subMenu.transform, exit.PlayerLogout);
            // exitBtn calls quitApp's PlayerLogout, while logoutBtn calls logout's method of the
            // same name.
            Kit.Button("exitBtn", menu.subMenu.transform, quit.PlayerLogout);
            var sound = Kit.Add<SoundToggler>("soundToggle", menu.subMenu.transform);
            sound.soundToggle = sound.gameObject.AddComponent<Toggle>();
            sound.soundToggle.onValueChanged.AddListener(_ => sound.ToggleAudio());
            var vibration = Kit.Add<VibrationToggler>("vibrationToggle", menu.subMenu.transform);
            vibration.vibrationToggle = vibration.gameObject.AddComponent<Toggle>();
            vibration.vibrationToggle.onValueChanged.AddListener(_ => vibration.ToggleVibration());

            // The password window is one object shared by the password changer and the submenu.
            passwords.passwordWindow = menu.passwordWindow = Kit.UI("passwordWindow", canvas, active: false);
            menu.passwordChangerClass = passwords;
            var window = passwords.passwordWindow.transform;
            passwords.changeBtn = Kit.Button("changeBtn", window, passwords.passwordChangeFunction);
            Kit.Button("cancelBtn", window, passwords.ClosePasswordWindow);
            passwords.loadingAnim = Kit.UI("loadingAnim", window, active: false);
            // The blocker and submenu are single objects shared by all four scripts; logout and
            // quitApp name the submenu field submenu.
            passwords.subMenuBlocker = exit.subMenuBlocker = quit.subMenuBlocker = menu.subMenuBlocker;
            passwords.subMenu = exit.submenu = quit.submenu = menu.subMenu;
            // The password changer is filled with the window's transform before its three text
            // fields are used below.
            Kit.Fill(passwords, window);
            // Selecting any of the three fields clears the password message.
            foreach (var field in new[] { passwords.oldPasswordTxt, passwords.newPasswordTxt, passwords.confirmPasswordTxt })
                field.onSelect.AddListener(_ => passwords.clearMessageText());

            // logout and quitApp share one message panel, its text and its loading animation.
            exit.logoutMsgPanel = quit.logoutMsgPanel = Kit.UI("logoutMsgPanel", canvas, active: false);
            exit.msgTxt = quit.msgTxt = Kit.Text("msgTxt", exit.logoutMsgPanel.transform);
            exit.loadingAnim = quit.loadingAnim = Kit.UI("loadingAnim", exit.logoutMsgPanel.transform);
        }
    }
}
