/*
 * Runs the main menu as a state machine. SetState records a MainMenuState, animates the current
 * NGUI panel buttons away and builds the set for the new state. OnGUI draws immediate-mode windows
 * for the states that need text fields or lists: quality, login, register, progress, admin and the
 * backup list. Start sets up config, screen handling, the button panel, language selector and
 * logo, starts the integration service with this object as its callback, and opens Main or
 * Initialization depending on whether the service is Ready. Login and registration requests report
 * through two flags that Process polls on each GUI pass, while the IntegrationCallback methods
 * move the menu as network events arrive.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.Localization;
using Assets.Scripts.Common.Managers;
using Assets.Scripts.Common.Network;
using ProjectCommon;
using UnityEngine;

/// <summary>
/// MainMenu is scriptcontroller between visual and economic parts of main-menu
/// </summary>
public class MainMenu : Script, IntegrationCallback
{
    /// <summary>
    /// The click sound
    /// </summary>
    public AudioClip clickSound;

    /// <summary>
    /// The project config
    /// </summary>
    public ProjectConfig ProjectConfig;

    /// <summary>
    /// Mainmanu button panel prefab
    /// </summary>
    public MainMenuButtonPanel ButtonPanelPrefab;

    /// <summary>
    /// The start logo
    /// </summary>
    public GameObject StartLogo;

    /// <summary>
    /// The default skin
    /// </summary>
    public GUISkin DefaultSkin;

    /// <summary>
    /// The language selector prefab
    /// </summary>
    public LanguageSelectorSmall LanguageSelectorPrefab;

    /// <summary>
    /// The campaign selection screen prefab
    /// </summary>
    public GameObject campaignSelectionScreenPrefab;

    /// <summary>
    /// The additive loader
    /// </summary>
    public AdditiveLoader AdditiveLoader;

    /// <summary>
    /// The prefab config
    /// </summary>
    public List<PrefabConfig> prefabConfig;

    /// <summary>
    /// The friend list prefab
    /// </summary>
    public FriendList friendListPrefab;

    /// <summary>
    /// The allowed races
    /// </summary>
    public List<Race> AllowedRaces;

    /// <summary>
    /// The allowed races string
    /// </summary>
    public string[] AllowedRacesString;

    /// <summary>
    /// The start logo object
    /// </summary>
    internal GameObject startLogoObject;

    /// <summary>
    /// The button panel
    /// </summary>
    internal MainMenuButtonPanel buttonPanel;

    /// <summary>
    /// The selected difficulty
    /// </summary>
    internal PrefsInt selectedDifficulty;

    /// <summary>
    /// The selected computer race
    /// </summary>
    internal PrefsInt selectedComputerRace;

    /// <summary>
    /// The localized scenes
    /// </summary>
    internal Dictionary<MultiplayerKind, string[]> LocalizedScenes;

    /// <summary>
    /// The campaign selection screen
    /// </summary>
    private CampaignSelectionScreen campaignSelectionScreen;

    /// <summary>
    /// The language selector
    /// </summary>
    private LanguageSelectorSmall LanguageSelector;

    /// <summary>
    /// The state
    /// </summary>
    private MainMenu.MainMenuState state;

    /// <summary>
    /// The escape
    /// </summary>
    private bool escape;

    /// <summary>
    /// The autodetect quality
    /// </summary>
    private bool autodetectQuality;

    /// <summary>
    /// The selected quality button
    /// </summary>
    private int selectedQualityButton;

    /// <summary>
    /// The computer race
    /// </summary>
    private Race computerRace;

    /// <summary>
    /// The registration failed
    /// </summary>
    private bool registrationFailed;

    /// <summary>
    /// The registration succeeded
    /// </summary>
    private bool registrationSucceeded;

    /// <summary>
    /// The registration error
    /// </summary>
    private string registrationError;

    /// <summary>
    /// The difficulty strings
    /// </summary>
    private string[] DifficultyStrings;

    /// <summary>
    /// The difficulty levels
    /// </summary>
    private List<DifficultyLevel> difficultyLevels;

    /// <summary>
    /// The login message
    /// </summary>
    private string loginMessage;

    /// <summary>
    /// The localized quality names
    /// </summary>
    private string[] LocalizedQualityNames;

    /// <summary>
    /// The additive loaded
    /// </summary>
    private bool AdditiveLoaded;

    /// <summary>
    /// The main menu showed
    /// </summary>
    private bool mainMenuShowed;

    /// <summary>
    /// The quality levels
    /// </summary>
    private List<Quality> qualityLevels;

    /// <summary>
    /// The quality levels inversed
    /// </summary>
    private Dictionary<int, int> qualityLevelsInversed;

    /// <summary>
    /// The buttons
    /// </summary>
    private List<Transform> buttons = new List<Transform>();

    /// <summary>
    /// The instance
    /// </summary>
    private static MainMenu instance;

    /// <summary>
    /// The options enter count
    /// </summary>
    private int optionsEnterCount = 0;

    /// <summary>
    /// The scroll
    /// </summary>
    private Vector2 scroll = new Vector2();

    /// <summary>
    /// The password
    /// </summary>
    private string password = string.Empty;

    /// <summary>
    /// The repeat password
    /// </summary>
    private string repeatPassword = string.Empty;

    /// <summary>
    /// The player name
    /// </summary>
    private string playerName = string.Empty;

    /// <summary>
    /// Sets the instance.
    /// </summary>
    /// <param name="newInstance">The new instance.</param>
    public static void SetInstance(MainMenu newInstance)
    {
        // Awake stores each new menu here. OnDestroy clears the reference only while it still
        // points to the dying object, so a newer menu stays registered when an older one is
        // destroyed after it.
        instance = newInstance;
    }

    /// <summary>
    /// Gets the instance.
    /// </summary>
    public static MainMenu GetInstance()
    {
        // Returns null before any Awake has run or after the registered menu was destroyed;
        // GetButtonPanel checks for that.
        return instance;
    }

    /// <summary>
    /// Sets the state.
    /// </summary>
    /// <param name="newState">The new state.</param>
    public void SetState(MainMenu.MainMenuState newState)
    {
        // Every transition logs a statistic event named after the state, e.g. "main_menu_Options".
        // This includes re-entering the current state, as Logout and the F2 key in Update do.
        StatisticCollector.GenericEvent("main_menu_" + newState, true);
        this.state = newState;
        // DeleteButtons animates the current buttons out and empties the list, so the AddButton
        // calls below start from an empty stack. States that add nothing, such as Quality, Login
        // or Loading, show no panel buttons and rely on OnGUI for their content.
        this.DeleteButtons();
        switch (newState)
        {
            case MainMenu.MainMenuState.Main:
                // ShowFriendsPanel returns early when a friend list already exists, so returning
                // to Main repeatedly does not create a second one.
                ShowFriendsPanel();
                if (Session.IntegrationServiceExists())
                {
                    Session.IntegrationService.paymentService.OnEnteredMenu();
                }

                // The panel is created in Start before the first SetState; this guard covers a
                // menu whose panel is missing.
                if (this.buttonPanel != null)
                {
                    this.buttonPanel.SyncLoginButtons();
                }

                // Returning to Main drops the cached session player; Singleplayer loads it again
                // through Session.LoadSave before entering the campaign flow.
                Session.sessionPlayer = null;
                // Once set, this flag makes OnConnectionFailed and OnAuthorizationSuccessSaveReady
                // skip their first-time setup.
                this.mainMenuShowed = true;
                // Only Singleplayer is a big button. The entries after it depend on the partner
                // config, the cheats setting and the ChinaServer build flag, so the number of
                // visible buttons changes from build to build.
                this.AddButton("Singleplayer", new System.Action(this.Singleplayer), 1, true);
                this.AddButton("Skirmish", new System.Action(GuiBase.ShowSkirmishPopup), 1);
                if (!PartnerSetup.CurrentPartnerConfig.MultiplayerDisabled) 
                {
                    this.AddButton("Multiplayer", new System.Action(GuiBase.ShowMultiplayerMenuPopup), 1);
                }

                if (PartnerSetup.CurrentPartnerConfig.ProfilesEnabled)
                {
                    this.AddButton("Profile", () => this.SetState(MainMenu.MainMenuState.Profile), 1);
                }

                if (GlobalSetup.Cheats)
                {
                    this.AddButton("AdminPage", () => this.SetState(MainMenu.MainMenuState.Admin), 1);
                }

                // These two entries appear only in builds with the ChinaServer flag, and both pass
                // null to their GuiBase popups.
                if (GlobalSetup.ProjectConfig.HasFlag(BuildFlags.ChinaServer))
                {
                    this.AddButton("QuickChargeButton", () => { GuiBase.OpenPaymentWindow(null); }, 1);
                    this.AddButton("GiftCardButton", () => { GuiBase.GiftCardPopup(null); }, 1);
                }

                this.AddButton("Options", () => this.SetState(MainMenu.MainMenuState.Options), 1);
                // Quit is added last. AddButton places earlier entries higher, so Quit sits at the
                // bottom of the stack.
                this.AddButton("Quit", new System.Action(this.Quit));
                break;

            case MainMenu.MainMenuState.Skirmish:
                // Skirmish only resets the current level and raises the network bundle priority;
                // it adds no buttons, so the panel stays empty in this state.
                Session.CurrentLevel = new LevelConfig();
                AssetBundleLoader.SetHighPriority(Pack.Network);
                break;

            case MainMenu.MainMenuState.Tests:

                // Each test scene is entered through LoadScene, which switches to Loading first so
                // these buttons are torn down before the scene starts loading.
                AssetBundleLoader.SetHighPriority(Pack.Network);
                this.AddButton("Benchmark", () => this.LoadScene("Benchmark2"), 1);
                this.AddButton("AllUnits", () => this.LoadScene("AllUnits"), 1);
                this.AddButton("BotWars", () => this.LoadScene("BotWars2"), 1);
                this.AddButton("Stability", () => this.LoadScene("StabilityTest"), 1);
                this.AddButton("RAM", () => this.LoadScene("RamTest"), 1);
                this.AddButton(
                    "Saves",
                    () =>
                    {
                        // Loads the save once, then changes one field and uploads ten times in a
                        // row. With cheats on it bumps the current campaign's gold, otherwise the
                        // artifact serial counter, so each upload differs from the one before.
                        var player = Session.LoadSave(false);
                        for (int i = 0; i < 10; i++)

                        {
                            Debug.Log("Save " + i);
                            if (GlobalSetup.Cheats)
                            {
                                player.Gold[player.CurrentCampaign] += 1;    
                            }
                            else
                            {
                                player.ArtifactSerialGenerator += 1;
                            }
                            
                            Session.SaveToServer(false, true, true);
                        }
                    },
                    1);
                this.AddButton(
                    "Logs",
                    () =>
                    {
                        // Writes the device ID to the log and asks the integration service to log
                        // its save transactions.
                        Debug.Log("GlobalSetup.DeviceID: " + GlobalSetup.DeviceID);
                        Session.IntegrationService.saveTransactions.LogTransactions();
                    },
                    1);

                // Back from Tests returns to Options, the state Tests is reached from; this also
                // counts as another entry into Options.
                this.AddButton("Back", () => this.SetState(MainMenu.MainMenuState.Options), 1);
                break;

            case MainMenu.MainMenuState.Options:
                {
                    // optionsEnterCount is only ever incremented in this class, so the tenth entry
                    // into Options during one menu's life turns on developer mode, and every later
                    // entry calls EnableDeveloper again. For example, opening Options once and
                    // then coming back from Quality nine times is enough.
                    this.optionsEnterCount++;
                    if (this.optionsEnterCount >= 10)
                    {
                        GlobalSetup.EnableDeveloper();
                    }

                    this.AddButton("Quality", () => this.SetState(MainMenu.MainMenuState.Quality), 1);
                    if (PartnerSetup.CurrentPartnerConfig.KeyOptionsEnabled)
                    {
                        this.AddButton("Key bindings",GuiBase.ShowKeyboardSettingsPopup,1);
                    }
                    // Developer is read after the EnableDeveloper call above, so the tenth entry
                    // already shows Tests.
                    if (GlobalSetup.Developer)
                    {
                        this.AddButton("Tests", () => this.SetState(MainMenu.MainMenuState.Tests), 1);
                    }

                    if (GlobalSetup.Cheats)
                    {
                        this.AddButton("Get Rubies", this.CheatsRubies, 1);
                    }

                    this.AddButton("Reset profile", this.ResetProfile, 1);

                    // Intro and Starring can be hidden per build with the HideComix and
                    // HideStarring project flags; both entries leave the menu through LoadScene.
                    bool hasIntro = !GlobalSetup.ProjectConfig.HasFlag(BuildFlags.HideComix);
                    bool hasStarring = !GlobalSetup.ProjectConfig.HasFlag(BuildFlags.HideStarring);

                    if (hasIntro)
                    {
                        this.AddButton("Intro", () => LoadScene("Loader"), 1);
                    }

                    if (hasStarring)
                    {
                        this.AddButton("Starring", () => LoadScene("StarringComixScene"), 1);
                    }

                    this.AddButton("Back", () => this.SetState(MainMenu.MainMenuState.Main), 1);
                }

                break;

            case MainMenu.MainMenuState.Quality:
                // Quality adds no panel buttons. LoadQuality fills autodetectQuality and
                // selectedQualityButton, which QualityMenu then draws and edits in OnGUI.
                this.LoadQuality();
                break;

            case MainMenu.MainMenuState.Singleplayer:
                // The campaign screen is created once and reused, and each of these three states
                // only chooses which flow to start on it.
                this.ShowCampaignSelectionScreen();
                this.campaignSelectionScreen.StartSingleplayer();
                break;

            case MainMenu.MainMenuState.CreateProfileAndSelectCampaign:
                this.ShowCampaignSelectionScreen();
                this.campaignSelectionScreen.CreateProfileAndSelectCampaign();
                break;

            case MainMenu.MainMenuState.ResetCampaign:
                this.ShowCampaignSelectionScreen();
                this.campaignSelectionScreen.ResetCampaign();
                break;

            case MainMenu.MainMenuState.Profile:
                     // Register and Login appear only when the service reports the player as
                     // authorized but not logged in; otherwise a single SwitchAccount entry leads
                     // to the same Login state. Both login paths clear loginMessage so an older
                     // failure text from OnLoginFailed is not shown again.
                     if (!Session.IntegrationService.IsLoggedIn() && Session.IntegrationService.IsAuthorized()) {
                        this.AddButton("Register", () => this.SetState(MainMenu.MainMenuState.Register));
                        this.AddButton("Login", () =>
                        {
                            this.loginMessage = string.Empty;
                            this.SetState(MainMenu.MainMenuState.Login);
                        });
                    }
                    else
                    {
                        this.AddButton(
                            "SwitchAccount",
                            () =>
                            {
                                this.loginMessage = string.Empty;
                                this.SetState(MainMenu.MainMenuState.Login);
                            });
                    }

                if (GlobalSetup.Developer)
                {
                    this.AddButton("Reset profile", this.ResetProfile);
                    this.AddButton("Restore old save", () => SetState(MainMenu.MainMenuState.SaveBackupList));
                }

                // Logout depends only on stored credentials, apart from the branch above, so a
                // profile can show SwitchAccount and Logout together.
                if (Session.IntegrationService.HasCredintials())
                {
                    this.AddButton("Logout", this.Logout);
                }

                this.AddButton("Back", () => this.SetState(MainMenu.MainMenuState.Main));
                break;

            // LeaveFeedback and SaveBackupList build no panel buttons; OnGuiMenu draws the backup
            // list.
            case MainMenu.MainMenuState.LeaveFeedback:
               
                break;

            case MainMenu.MainMenuState.SaveBackupList:
                break;
        }

        // Runs for every state; when no buttons were added, the loop in ShowButtons has nothing to
        // animate.
        this.ShowButtons();
    }

    /// <summary>
    /// Quits this instance.
    /// </summary>
    private void Quit()
    {
        // Ignored while an ingame popup is open, so a back press behind a popup does not open a
        // confirmation on top of it.
        if (IngamePopup.PopupsShown())
        {
            return;
        }

        // The app closes only from the confirm callback. With an integration service present, it
        // first turns off lives-full notifications and quits only if OnAppQuit returns true; a
        // false result leaves the game on the menu.
        GuiBase.ConfirmPopup(Localization.Get("AreYouSureExitMainMenuDescr"), Localization.Get("AreYouSureExitButton"), () =>
            {
                if (Session.IntegrationServiceExists())
                {
                    Session.IntegrationService.NotifyWhenLivesFull(false);
                    bool success = Session.IntegrationService.OnAppQuit();
                    if (success)
                    {
                        Application.Quit();    
                    }
                }
                else
                {
                    Application.Quit();
                }
            });
    }

    /// <summary>
    /// Cheats the rubies.
    /// </summary>
    private void CheatsRubies()
    {
    }

    /// <summary>
    /// Buttons the specified text.
    /// </summary>
    /// <param name="text">The text.</param>
    private bool Button(string text)
    {
        // Draws a localized IMGUI button and plays the click sound. It returns true only on the
        // GUI pass that registers the click, which is how every IMGUI window here detects a press.
        if (GUILayout.Button(Localization.Get(text)))
        {
            // PlayOneShot lets rapid clicks overlap instead of restarting the sound.
            this.audio.PlayOneShot(this.clickSound);
            return true;
        }

        return false;
    }

    /// <summary>
    /// This function is called when the behaviour becomes disabled.
    /// </summary>
    private void OnDisable()
    {
        // Unity calls OnDisable before OnDestroy, so the statistics queued by Start and SetState
        // are flushed both when the menu is turned off and when it is torn down.
        StatisticCollector.Flush();
    }

    /// <summary>
    /// Syncs the size of the screen.
    /// </summary>
    /// <param name="newScreenSize">New size of the screen.</param>
    public void ResizeScreen(Vector2 newScreenSize, bool isFullscreen)
    {
        // Start registers this as the ScreenManager's size-change callback. Both arguments are
        // ignored: it only recomputes GuiBase's resize factor and resyncs the language selector.
        GuiBase.UpdateResizeKoef();
        this.SyncFullScreen();
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        // Awake runs before Start, so GetInstance already returns this menu when Start calls into
        // other systems.
        SetInstance(this);
    }

    /// <summary>
    /// This function is called when the MonoBehaviour will be destroyed.
    /// </summary>
    private void OnDestroy()
    {
        // This identity check keeps a newer menu registered when an older one is destroyed after
        // it.
        if (GetInstance() == this)
        {
            SetInstance(null);
        }
    }

    /// <summary>
    /// Start is called just before any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // Order matters here: the project config must be set before SetState below, because the
        // Main branch reads GlobalSetup.ProjectConfig flags.
        QualityDetection.AutoChooseQualityLevel();
        GlobalSetup.SetProjectConfig(this.ProjectConfig);
        PrefabLibrary.Add(this.prefabConfig);
        Music.Play(MusicTrackKind.HumanSmallest);

        StatisticCollector.Init();
        StatisticCollector.GenericEvent("main_menu_start", true);

        // Resets time scale and session fields so the menu starts with normal time, no game type,
        // no level and no loaded player, even when it is entered from a match.
        SdUtils.ResetTimeScale();
        Session.GameType = GameType.None;
        Session.CurrentLevel = null;
        Session.sessionPlayer = null;

        var screenManager = base.GetComponent<ScreenManager>();
        // The callback is attached before the first ResizeScreen call. If that resize fires it,
        // LanguageSelector is still null, which SyncFullScreen checks for.
        screenManager.onScreenSizeChanged = new OnScreenSizeChange(this.ResizeScreen);
        GuiBase.CheckOrAddUIRoot();
        screenManager.ResizeScreen();

        // The button panel has to exist before the SetState call below, because AddButton uses it
        // without a check; it gets a back reference to this menu.
        this.buttonPanel = NGUITools.AddChild(GuiBase.PanelCenter, this.ButtonPanelPrefab.gameObject).GetComponent<MainMenuButtonPanel>();
        this.buttonPanel.mainMenu = this;

        // This object is passed as the IntegrationCallback, so the On... methods further down can
        // be called from this point on.
        Session.IntegrationService.StartSystem(this);

        // When the service is not yet Ready, the menu waits in Initialization with no buttons
        // until OnAuthorizationSuccessSaveReady or OnConnectionFailed switches it to Main.
        this.SetState(Session.IntegrationService.Ready ? MainMenu.MainMenuState.Main : MainMenu.MainMenuState.Initialization);

        // Prefs load now only if the service is ready or already has a client uid. Otherwise
        // selectedDifficulty and selectedComputerRace stay null until a callback calls LoadPrefs,
        // and ComputerMenu and DifficultyMenu both need them.
        if (Session.IntegrationService.Ready || !string.IsNullOrEmpty(Session.IntegrationService.GetClientUid()))
        {
            this.LoadPrefs();
        }

        Session.lastPlayedCampaign = Campaign.None;

        // TranslateStrings is handed to the selector as its language action, so a language change
        // rebuilds every localized label array.
        this.LanguageSelector = NGUITools.AddChild(GuiBase.PanelCenter, this.LanguageSelectorPrefab.gameObject).GetComponent<LanguageSelectorSmall>();
        this.LanguageSelector.SetLanguageAction(this.TranslateStrings);
        this.LanguageSelector.SetMainMenu();

        this.startLogoObject = NGUITools.AddChild(GuiBase.PanelCenter, this.StartLogo).gameObject;

        // AdditiveLoaded guards the additive load of MainMenuAdditive so it happens once per menu
        // object.
        if (!this.AdditiveLoaded)
        {
            this.AdditiveLoaded = true;

            this.AdditiveLoader.LoadScene("MainMenuAdditive");
        }

        // Runs last so the difficulty, race, scene and quality arrays exist before OnGUI or
        // LoadQuality reads them.
        this.TranslateStrings();
    }

    /// <summary>
    /// Syncs the full screen.
    /// </summary>
    private void SyncFullScreen()
    {
        // Null until Start creates the selector, so a resize that arrives earlier does nothing
        // here.
        if (this.LanguageSelector != null)
        {
            this.LanguageSelector.SyncFullScreen();    
        }
    }

    /// <summary>
    /// Shows the campaign selection screen.
    /// </summary>
    private void ShowCampaignSelectionScreen()
    {
        // Created under the popup panel on first use and kept afterwards. Its intro animation runs
        // only when it is created, not on later states that reuse it.
        if (this.campaignSelectionScreen == null)
        {
            this.campaignSelectionScreen = NGUITools.AddChild(GuiBase.PopupPanel, this.campaignSelectionScreenPrefab).GetComponent<CampaignSelectionScreen>();
            this.campaignSelectionScreen.StartAnimation();
        }
    }

    /// <summary>
    /// Called from method OnGui by state
    /// </summary>
    private void OnGuiMenu()
    {
        // Runs on every GUI event inside OnGUI's vertical group. Only states that need IMGUI
        // content have a case here; the others draw nothing.
        switch (this.state)
        {
            case MainMenu.MainMenuState.Quality:
                this.QualityMenu();
                break;

            case MainMenu.MainMenuState.Register:
                this.RegisterMenu();
                break;
            case MainMenu.MainMenuState.Login:
            case MainMenu.MainMenuState.LoginIncorrect:
                LoginMenu();
                break;
            case MainMenu.MainMenuState.Options:
                if (GlobalSetup.Developer)
                {
                    // Developers see the full build string: the GameVersion format receives the
                    // game version, a fixed 23, the protocol version, the partner, a cheats marker
                    // (empty when cheats are off), and the build date, machine, user and config.
                    // Everyone else gets the short format with version, date and config.
                    GUILayout.Label(
                        string.Format(
                            Localization.Get("GameVersion"),
                            GlobalSetup.GameVersion,
                            23,
                            GlobalSetup.NetworkProtocolVersion,
                            PartnerSetup.Partner,
                            GlobalSetup.Cheats ? Localization.Get("CheatsOn") : string.Empty,
                            GlobalSetup.ProjectConfig.BuildDate,
                            GlobalSetup.ProjectConfig.LastBuildMachine,
                            GlobalSetup.ProjectConfig.LastBuildUser,
                            GlobalSetup.ProjectConfig.BuildConfig));

                    GUILayout.Label(GlobalSetup.LobbyServerAddress);
                }
                else
                {
                    GUILayout.Label(string.Format(Localization.Get("GameVersionShort"), GlobalSetup.GameVersion, GlobalSetup.ProjectConfig.BuildDate, GlobalSetup.ProjectConfig.BuildConfig));
                }

                break;
            case MainMenu.MainMenuState.Profile:
                // The premium label depends only on the PlayerPrefs int stored under the
                // premium_account item name; any non-zero value shows it.
                if (PlayerPrefs.GetInt(ItemType.premium_account.ToString(), 0) != 0)
                {
                    GUILayout.Label("Premium Account");
                }

                break;
            case MainMenu.MainMenuState.RegisterProcess:
                // Registration and login progress share Process. Both go to Profile on success; a
                // failed registration returns to the Register form, while a failed login goes to
                // Main.
                this.Process("registering", MainMenu.MainMenuState.Profile, MainMenu.MainMenuState.Register);
                break;
            case MainMenu.MainMenuState.LoginProcess:
                this.Process("LoggingIn", MainMenu.MainMenuState.Profile, MainMenu.MainMenuState.Main);
                break;
            case MainMenu.MainMenuState.Admin:
                AdminMenu();
                break;
            case MainMenu.MainMenuState.SaveBackupList:

                // The backup list is rebuilt on every GUI event. Each button shows the PlayerPrefs
                // string stored under that backup's read key, and a click restores the backup and
                // returns to Main.
                scroll = GUILayout.BeginScrollView(scroll);
                GUILayout.BeginVertical();

                var backups = SessionPlayer.GetSaveBackups();

                foreach (var backup in backups)
                {
                    var saveKey = SessionPlayer.SaveFileName(backup, SessionPlayer.RWMode.Read);
                    var info = PlayerPrefs.GetString(saveKey);
                    var name = backup;
                    if (GUILayout.Button(info))
                    {
                        SessionPlayer.RestoreBackup(name);
                        SetState(MainMenu.MainMenuState.Main);
                    }
                }

                // Back is drawn after the loop, so it appears below all backups inside the scroll
                // view.
                if (GUILayout.Button(Localization.Get("Back")))
                {
                    SetState(MainMenu.MainMenuState.Main);
                }

                GUILayout.EndVertical();
                GUILayout.EndScrollView();
                break;
        }
    }

    private void AdminMenu()
    {
        // Closing the window and pressing Cancel both go back to Profile; the page draws only a
        // label besides them.
        Menu.Begin("AdminPage", 5, 400, 0, () => this.SetState(MainMenu.MainMenuState.Profile));
        
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("VKUser"));
        GUILayout.EndHorizontal();
        GUILayout.Space(30);
        GUILayout.BeginHorizontal();

        if (Button("Cancel"))
        {
            this.SetState(MainMenu.MainMenuState.Profile);
        }
        
        GUILayout.EndHorizontal();

        Menu.End();
    }

    /// <summary>
    /// Logouts this instance.
    /// </summary>
    internal void Logout()
    {
        // After logging out, it rebuilds whatever state is current; from Profile this recomputes
        // the buttons that depend on login and credentials.
        JsonHelper.ClearHacking();
        Session.IntegrationService.Logout();
        SetState(state);
    }

    /// <summary>
    /// Resets the profile.
    /// </summary>
    private void ResetProfile()
    {
        // Nothing changes until the player confirms. Then the first default-unlocked campaign
        // seeds a fresh default save written with SaveProgress, the cached player and save are
        // dropped, and the campaign screen opens in profile-creation mode. At least one
        // default-unlocked campaign must exist, because its Campaign field is read.
        GuiBase.ConfirmPopup(
            Localization.Get("AreYouSureToResetProfile"),
            Localization.Get("SureToResetProfile"),
            () =>
            {
                JsonHelper.ClearHacking();
                CampaignConfig defaultCampaign = null;
                foreach (var campaign in CampaignSetup.GetUnlockedByDefaultCampaigns())
                {
                    defaultCampaign = campaign;
                    break;
                }
                
                var player = SessionPlayer.CreateDefaultSave(defaultCampaign.Campaign);
                player.SaveProgress();
                Session.sessionPlayer = null;
                Session.Save = null;
                this.CreateProfile();
            });
    }

    /// <summary>
    /// Multiplayers the menu.
    /// </summary>
    internal void MultiplayerMenu()
    {
        // Only makes sure the friends panel exists; it adds no buttons.
        ShowFriendsPanel();
    }

    /// <summary>
    /// Creates the profile.
    /// </summary>
    private void CreateProfile()
    {
        // Goes through CreateProfileAndSelectCampaign, which opens the campaign screen in
        // profile-creation mode.
        this.SetState(MainMenu.MainMenuState.CreateProfileAndSelectCampaign);
    }

    /// <summary>
    /// Shows the buttons.
    /// </summary>
    private void ShowButtons()
    {
        // The buttons enter one after another: button k starts 0.08 s × k late, so the fourth
        // waits 0.24 s. Each slides from y = 0 to its place over 0.2 s while fading from 0 to 1.
        int offset = 0;
        foreach (var item in this.buttons)
        {
            // The tween's target is the button's current local position, so the slide ends exactly
            // where AddButton placed it.
            var tween1 = TweenPosition.Begin(item.gameObject, 0.2f, item.localPosition);
            tween1.delay = 0.08f * offset;
            tween1.method = UITweener.Method.EaseOut;
            tween1.@from = new Vector3(item.localPosition.x, 0f, item.localPosition.z);

            // Alpha is zeroed on whichever sprite, panel or XmlPanel the button has, so it does
            // not appear fully visible before its delayed fade begins.
            var sprite = item.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.alpha = 0.0f;
            }

            var panel = item.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.alpha = 0.0f;
            }

            var text = item.GetComponent<XmlPanel>();
            if (text != null)
            {
                text.alpha = 0.0f;
            }

            var tween2 = TweenAlpha.Begin(item.gameObject, 0.2f, 1.0f);
            tween2.delay = 0.08f * offset;
            tween2.@from = 0.0f;
            offset++;
        }
    }

    /// <summary>
    /// Adds the button.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="callback">The callback.</param>
    private void AddButton(string name, System.Action callback, float scale = 1f, bool bigButton = false)
    {
        // Every state that adds a button also hides the panel's loading indicator.
        this.buttonPanel.HideLoading();
        Transform button = null;

        if (bigButton)
        {
            button = this.buttonPanel.AddBigButton();
        }
        else
        {
            button = this.buttonPanel.AddButton();
        }

        // The width is multiplied by scale cast to int, so fractions are dropped: 1.5 keeps the
        // width, 2.5 doubles it. All calls here pass 1 or the default.
        var sprite = button.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();
        sprite.width = sprite.width * (int)scale;

        this.buttons.Add(button);
        // Assigning onClick replaces any earlier handler; the clicked object is ignored and only
        // callback runs.
        UIEventListener.Get(button.gameObject).onClick = x => callback();
        // The button name is also the localization key for its label.
        UIUtils.Localize(button.transform, name);

        // Every add repositions all buttons from the top down. With n buttons, index i gets y = (h
        // + 4) × (n − i) + 20, where h is the new button's collider height. For h = 40 and n = 3
        // the buttons sit at y = 152, 108 and 64, so earlier entries end up higher.
        int i = 0;
        foreach (var item in this.buttons)
        {
            item.localPosition = new Vector3(0, (button.GetComponent<BoxCollider>().size.y + 4) * (this.buttons.Count - i) + 160 - 140, -2);
            i++;
        }
    }

    /// <summary>
    /// Deletes the buttons.
    /// </summary>
    private void DeleteButtons()
    {
        foreach (var item in this.buttons)
        {
            // Old buttons move 100 units along z, shrink to half scale and fade out over 0.3 s.
            var tween1 = TweenPosition.Begin(item.gameObject, 0.3f, item.localPosition + new Vector3(0, 0, 100));
            tween1.delay = 0f;

            TweenScale.Begin(item.gameObject, 0.3f, new Vector2(0.5f, 0.5f));

            var tween2 = TweenAlpha.Begin(item.gameObject, 0.3f, 0f);
            tween2.delay = 0f;
            // The one-shot handler captures tween2, whose object is the button, so each button is
            // destroyed only after its fade ends. The list is cleared at once, so new buttons can
            // be added while old ones are still animating.
            EventDelegate.Set(tween2.onFinished, () => { Destroy(tween2.gameObject); }, true);
        }

        this.buttons.Clear();
    }

    /// <summary>
    /// Loads the scene.
    /// </summary>
    /// <param name="scene">The scene.</param>
    private void LoadScene(string scene)
    {
        // Switching to Loading first clears the buttons and leaves no interactive state while the
        // scene loads.
        this.SetState(MainMenu.MainMenuState.Loading);
        Session.LoadScene(scene, false);
    }

    /// <summary>
    /// Singleplayers this instance.
    /// </summary>
    public void Singleplayer()
    {
        // An exception from LoadSave goes to a message box instead of propagating. save stays null
        // in that case, so a load error leads to profile creation just like a null result.
        SessionPlayer save = null;
        try
        {
            save = Session.LoadSave(true);
            Session.sessionPlayer = save;
        }
        catch (System.Exception e)
        {
            Session.ShowMessageBox(e.ToString());
        }

        if (save == null)
        {
            this.CreateProfile();
        }
        else
        {
            this.SetState(MainMenu.MainMenuState.Singleplayer);
        }
    }

    /// <summary>
    /// Called when it is time to setup the GUI
    /// </summary>
    private void OnGUI()
    {
        // Nothing is drawn while an ingame popup is open, so the IMGUI windows cannot receive
        // clicks behind it.
        if (IngamePopup.PopupsShown())
        {
            return;
        }

        // The skin and scaling matrix are applied before any layout call, so every window below
        // uses them.
        GUI.skin = this.DefaultSkin;

        GuiBase.SetGuiMatrix();
        GUILayout.BeginVertical();

        if (Session.IntegrationServiceExists() && Session.PaymentServiceExists())
        {
            // When both services exist and the payment service returns an auth request, its email
            // is shown above the menu.
            var authRequest = Session.IntegrationService.PaymentService.GetAuthRequest();
            if (authRequest != null)
            {
                GUILayout.Label(authRequest.email);
            }
        }

        // Session errors are printed before the current state's window, inside the same vertical
        // group.
        Session.PrintErrors();
        OnGuiMenu();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Logins the menu.
    /// </summary>
    private void LoginMenu()
    {
        // Closing the window always runs CancelLoginMenu; the Cancel button below behaves
        // differently only in LoginIncorrect.
        Menu.Begin("LoginMenu", 5, 400, 0, CancelLoginMenu);
        GUILayout.BeginHorizontal();
        GUILayout.Label(loginMessage);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("EnterEmail"));
        // playerName and password are fields, so typed text survives between frames and is shared
        // with RegisterMenu.
        playerName = GUILayout.TextField(playerName);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("Password"));
        password = GUILayout.PasswordField(password, '*');
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (Button("Login"))
        {
            // Validation failures go through RegisterError, which sets the failure flag and
            // message and switches to LoginProcess; Process then shows the text with a Back button
            // to Main. For example, "player" has no @ and fails with "Login is empty".
            if (!IsValidLogin(this.playerName))
            {
                this.RegisterError("Login is empty", MainMenu.MainMenuState.LoginProcess);
            }
            else if (string.IsNullOrEmpty(this.password))
            {
                this.RegisterError("Password is empty", MainMenu.MainMenuState.LoginProcess);
            }
            else
            {
                // The state changes and both flags are reset before the request is sent, so
                // Process first shows the waiting text. The callbacks only set flags, which
                // Process reads on a later GUI pass.
                this.SetState(MainMenu.MainMenuState.LoginProcess);
                this.registrationFailed = false;
                this.registrationSucceeded = false;
                
                Session.IntegrationService.Login(
                    this.playerName,
                    this.password,
                    () => { this.registrationSucceeded = true; },
                    s =>
                    {
                        this.registrationFailed = true;
                        this.registrationError = s;
                    });
            }
        }

        if (Button("Cancel"))
        {
            // In LoginIncorrect, Cancel sends a login with empty credentials and returns to
            // Initialization to wait for the integration callbacks; in other states it acts like
            // closing the window.
            if (state == MainMenuState.LoginIncorrect)
            {
                Session.IntegrationService.Login(
                    string.Empty, 
                    string.Empty,
                    () => { this.registrationSucceeded = true; },
                    s =>
                    {
                        this.registrationFailed = true;
                        this.registrationError = s;
                    });
                SetState(MainMenuState.Initialization);
            }
            else
            {
                CancelLoginMenu();
            }
        }
        GUILayout.EndHorizontal();
        
        GUILayout.Space(30);

        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("RegisterIfHasNoLogin"));
        // Switching to Register keeps the typed email and password, since RegisterMenu edits the
        // same fields.
        if (GUILayout.Button(Localization.Get("Register")))
        {
            this.SetState(MainMenu.MainMenuState.Register);
        }

        GUILayout.EndHorizontal();

        Menu.End();
    }

    /// <summary>
    /// Cancels the login menu.
    /// </summary>
    private void CancelLoginMenu()
    {
        // Without a current auth, the service logs out and the menu waits in Initialization for
        // callbacks; with one, the player goes back to Profile.
        if (Session.IntegrationService.CurrentAuth == null)
        {
            Session.IntegrationService.Logout();
            this.SetState(MainMenu.MainMenuState.Initialization);
        }
        else
        {
            this.SetState(MainMenu.MainMenuState.Profile);
        }
    }

    /// <summary>
    /// Processes the specified caption.
    /// </summary>
    /// <param name="caption">The caption.</param>
    /// <param name="success">The success.</param>
    /// <param name="fail">The fail.</param>
    private void Process(string caption, MainMenu.MainMenuState success, MainMenu.MainMenuState fail)
    {
        // Drawn on every GUI event in the two process states. Success is checked first, so it wins
        // if both flags are set. After a failure, registrationError is shown with Back; while
        // waiting, the text is shown with Cancel. Back, Cancel and closing the window all go to
        // the fail state.
        Menu.Begin(caption, 6, 400, 0, () => this.SetState(fail));
        if (this.registrationSucceeded)
        {
            this.SetState(success);
        }
        else if (this.registrationFailed)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(this.registrationError);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (this.Button("Back"))
            {
                this.SetState(fail);
            }

            GUILayout.EndHorizontal();
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(Localization.Get("WaitForRegister"));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (this.Button("Cancel"))
            {
                this.SetState(fail);
            }

            GUILayout.EndHorizontal();
        }

        Menu.End();
    }

    /// <summary>
    /// Registers the menu.
    /// </summary>
    private void RegisterMenu()
    {
        // Closing this window returns to Profile, the same as Cancel.
        Menu.Begin("RegisterMenu", 5, 400, 0, () => this.SetState(MainMenu.MainMenuState.Profile));
       
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("EnterEmail"));
        // The email field is a TextArea here and a TextField in LoginMenu; both edit the same
        // playerName.
        this.playerName = GUILayout.TextArea(this.playerName);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("Password"));
        this.password = GUILayout.PasswordField(this.password, '*');
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("RetypePassword"));
        this.repeatPassword = GUILayout.PasswordField(this.repeatPassword, '*');
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        if (Button("Register"))
        {
            // Checks run in order: matching passwords, non-empty password, then email shape. With
            // "ab@" and mismatched passwords, only the mismatch is reported. Each failure goes to
            // RegisterProcess, whose fail state returns to this form.
            if (this.password != this.repeatPassword)
            {
                this.RegisterError("Password do not match", MainMenu.MainMenuState.RegisterProcess);
            }
            else if (this.password.Length < 1)
            {
                this.RegisterError("Password is too small (min 1)", MainMenu.MainMenuState.RegisterProcess);
            }
            else if (!this.IsValidLogin(this.playerName))
            {
                this.RegisterError("Illegal email", MainMenu.MainMenuState.RegisterProcess);
            }
            else
            {
                // Same order as login: state first, flags reset, then the request whose callbacks
                // only set the flags that Process polls.
                this.SetState(MainMenu.MainMenuState.RegisterProcess);
                this.registrationFailed = false;
                this.registrationSucceeded = false;
                Session.IntegrationService.Register(
                    this.playerName,
                    this.password,
                    () => { this.registrationSucceeded = true; },
                    s =>
                    {
                        this.registrationFailed = true;
                        this.registrationError = s;
                    });
            }
        }

        if (this.Button("Cancel"))
        {
            this.SetState(MainMenu.MainMenuState.Profile);
        }

        GUILayout.EndHorizontal();
        
        GUILayout.Space(30);

        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("LoginIfHasLogin"));
        if (GUILayout.Button(Localization.Get("Login")))
        {
            this.SetState(MainMenu.MainMenuState.Login);
        }

        GUILayout.EndHorizontal();

        Menu.End();
    }

    /// <summary>
    /// Determines whether [is valid login] [the specified player name].
    /// </summary>
    /// <param name="playerName">Name of the player.</param>
    /// <returns></returns>
    private bool IsValidLogin(string playerName)
    {
        // Accepts any string of at least three characters that contains "@": "a@b" passes, "ab"
        // and "abc" fail. Both callers pass fields that start as empty strings.
        return playerName.Length >= 3 && playerName.Contains("@");
    }

    /// <summary>
    /// Registers the error.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="newState">The new state.</param>
    private void RegisterError(string message, MainMenu.MainMenuState newState)
    {
        // Sets the same flags the network callbacks set, so Process shows a local validation
        // message the same way as a server error.
        this.registrationFailed = true;
        this.registrationError = message;
        Session.LogWarning(message);
        this.SetState(newState);
    }

    /// <summary>
    /// Computers the menu.
    /// </summary>
    /// <returns></returns>
    public Race ComputerMenu()
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(Localization.Get("ComputerRace"));
        // The grid shows two races per row, and its result is clamped to 0..AllowedRaces.Count − 1
        // and saved. Index 0 is Race.None, which TranslateStrings puts first and StartSkirmish
        // replaces with a random race. LoadPrefs must have run first, since selectedComputerRace
        // is read here.
        this.selectedComputerRace.SetValue(Mathf.Clamp(GUILayout.SelectionGrid(this.selectedComputerRace, this.AllowedRacesString, 2), 0, this.AllowedRaces.Count - 1));
        this.computerRace = this.AllowedRaces[this.selectedComputerRace];
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        return this.computerRace;
    }

    /// <summary>
    /// Difficulties the menu.
    /// </summary>
    /// <returns></returns>
    private DifficultyLevel DifficultyMenu()
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(Localization.Get("Difficulty"));
        // Four options per row; the index is clamped to the difficultyLevels range and saved.
        // Drawing also writes the matching level to Session.SelectedDifficultyLevel.
        this.selectedDifficulty.SetValue(Mathf.Clamp(GUILayout.SelectionGrid(this.selectedDifficulty, this.DifficultyStrings, 4), 0, this.difficultyLevels.Count - 1));

        Session.SelectedDifficultyLevel = this.difficultyLevels[this.selectedDifficulty];

        GUILayout.EndHorizontal();

        return Session.SelectedDifficultyLevel;
    }

    /// <summary>
    /// Starts the skirmish.
    /// </summary>
    /// <param name="playerRace">The player race.</param>
    /// <param name="computerRace">The computer race.</param>
    /// <param name="difficultyLevel">The difficulty level.</param>
    /// <param name="scene">The scene.</param>
    /// <param name="localName">Name of the local.</param>
    internal static void StartSkirmish(Race playerRace, Race computerRace, DifficultyLevel difficultyLevel, string scene, string localName)
    {
        // Race.None on either side becomes a random race before players are created, so the None
        // entry in the race grid acts as random.
        if (playerRace == Race.None)
        {
            playerRace = MultiplayerSetup.GetRandomRace();
        }

        if (computerRace == Race.None)
        {
            computerRace = MultiplayerSetup.GetRandomRace();
        }

        // The game type and the level config holding the scene are both set before
        // Session.LoadScene runs.
        Session.GameType = GameType.Skirmish;
        The.CreateCustomPlayers();
        The.Players.CreateSkirmishPlayers(playerRace, computerRace, localName, difficultyLevel);
        Session.CurrentLevel = new LevelConfig
        {
            Scene = scene
        };
        Session.LoadScene(Session.CurrentLevel.Scene, false);
    }

    /// <summary>
    /// Qualities the menu.
    /// </summary>
    private void QualityMenu()
    {
        // Closing the window returns to Options without saving; the toggle and grid only edit
        // fields until AcceptQuality is pressed.
        Menu.Begin("Quality", 10, 300, 0, () => this.SetState(MainMenu.MainMenuState.Options));
        this.autodetectQuality = GUILayout.Toggle(this.autodetectQuality, Localization.Get("AutodetectQuality"));
        this.selectedQualityButton = GUILayout.SelectionGrid(this.selectedQualityButton, this.LocalizedQualityNames, 1);
        GUILayout.Label(string.Empty);

        // Accept saves the autotune flag and the chosen level, then returns to Options.
        if (this.Button("AcceptQuality"))
        {
            this.SaveQuality();
            this.SetState(MainMenu.MainMenuState.Options);
        }

        if (this.Button("Cancel") || this.Escape())
        {
            this.SetState(MainMenu.MainMenuState.Options);
        }

        Menu.End();
    }

    /// <summary>
    /// Saves the quality.
    /// </summary>
    private void SaveQuality()
    {
        // selectedQualityButton indexes qualityLevels, which TranslateStrings built in the same
        // order as LocalizedQualityNames shown in the grid.
        QualityDetection.SetAutotuneQuality(this.autodetectQuality);
        // The grid index is mapped back to its quality level, with the autotune flag saved first.
        QualityDetection.SetQuality((int) this.qualityLevels[this.selectedQualityButton]);
    }

    /// <summary>
    /// Loads the quality.
    /// </summary>
    private void LoadQuality()
    {
        // Finds the grid row for the stored level through qualityLevelsInversed; for allowed
        // levels [Low, High], Low's int maps to row 0 and High's to row 1. If the stored level is
        // not among the allowed ones, the detected quality's int is used directly as the row.
        this.autodetectQuality = QualityDetection.IsAutotuneQuality();
        var cached = QualityDetection.LoadQualityLevel();
        if (qualityLevelsInversed.TryGetValue(cached, out selectedQualityButton) == false)
        {
            selectedQualityButton = (int) QualityDetection.DetectQuality();
        }
    }

    /// <summary>
    /// Escapes this instance.
    /// </summary>
    /// <returns></returns>
    private bool Escape()
    {
        // Read-and-clear: a recorded back press makes this return true once.
        bool result = this.escape;
        this.escape = false;
        return result;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        // A back press is kept in escape until it is handled, which happens below in the same
        // frame.
        this.escape = this.escape || Utils.BackButtonWasPressed();

        // F2 turns on developer mode and rebuilds the current state, so developer-only buttons
        // such as Tests in Options appear at once.
        if (Utils.GetKeyDown(KeyCode.F2))
        {
            GlobalSetup.EnableDeveloper();
            this.SetState(this.state);
        }

        if (this.escape)
        {
            this.escape = false;
            // Back from any state other than Main or Initialization returns to Main; from those
            // two it asks to quit, which Quit ignores while a popup is open.
            if (this.state != MainMenu.MainMenuState.Main && this.state != MainMenu.MainMenuState.Initialization)
            {
                this.SetState(MainMenu.MainMenuState.Main);
            }
            else
            {
                this.Quit();
            }
        }

        // GuiBase's prefab updates are driven from this menu's Update.
        GuiBase.GuiPrefabs.ManualUpdate();
    }

    /// <summary>
    /// Enables this instance.
    /// </summary>
    public void Enable()
    {
        // Turns the component back on and rebuilds Main; the current level is cleared after
        // SetState.
        Debug.Log("MainMenu.Enable " + this);
        this.enabled = true;
        this.SetState(MainMenu.MainMenuState.Main);
        Session.CurrentLevel = null;
    }

    /// <summary>
    /// Translates the strings.
    /// </summary>
    private void TranslateStrings()
    {
        // Rebuilds each localized array alongside its value list, so a grid index picks matching
        // entries in both. difficultyLevels and DifficultyStrings leave out None; AllowedRaces and
        // AllowedRacesString start with None, then GlobalSetup.AllowedRaces; qualityLevels, its
        // inverse map and LocalizedQualityNames share one order.
        var levels = new List<string>();
        this.difficultyLevels = new List<DifficultyLevel>();
        foreach (DifficultyLevel difficultyLevel in System.Enum.GetValues(typeof(DifficultyLevel)))
        {
            if (difficultyLevel != DifficultyLevel.None)
            {
                levels.Add(Localization.Get(difficultyLevel.ToString()));
                this.difficultyLevels.Add(difficultyLevel);
            }
        }

        this.DifficultyStrings = levels.ToArray();
        this.AllowedRaces = new List<Race>()
        {
            Race.None
        };
        this.AllowedRaces.AddRange(GlobalSetup.AllowedRaces);
        var racesString = new List<string>();
        foreach (Race race in this.AllowedRaces)
        {
            racesString.Add(Types.RaceString(race));
        }

        this.AllowedRacesString = racesString.ToArray();

        // A new dictionary on every call, so a language change replaces the old scene names
        // instead of failing on duplicate keys in Add.
        this.LocalizedScenes = new Dictionary<MultiplayerKind, string[]>();
        foreach (var scenes in MultiplayerSetup.ScenesSets)
        {
            var localizedScenes = new List<string>();
            
            foreach (var scene in scenes.Value)
            {
                localizedScenes.Add(Localization.Get(scene));
            }

            var localized = localizedScenes.ToArray();
            this.LocalizedScenes.Add(scenes.Key, localized);
        }

        var qualityNames = new List<string>();
        this.qualityLevels = new List<Quality>();
        this.qualityLevelsInversed = new Dictionary<int, int>();

        foreach (var quality in QualityDetection.GetAllowedQualityLevels())
        {
            // The map is written before the add, so Count is the index the quality is about to
            // get: the first allowed level maps to 0, the second to 1. A repeated level would keep
            // its later index.
            qualityLevelsInversed[(int) quality] = qualityLevels.Count;
            this.qualityLevels.Add(quality);

            qualityNames.Add(QualityDetection.Localize(quality));
        }

        this.LocalizedQualityNames = qualityNames.ToArray();
    }

    /// <summary>
    /// Called when [login failed].
    /// </summary>
    /// <param name="message">The message.</param>
    public void OnLoginFailed(string message)
    {
        // Shows the localized message in a message box and above the login form, then reopens
        // Login. loginMessage stays set until a Login or SwitchAccount button clears it.
        Session.ShowMessageBox(Localization.Get(message));
        this.loginMessage = Localization.Get(message);
        this.SetState(MainMenu.MainMenuState.Login);
    }

    /// <summary>
    /// Called when [connection failed].
    /// </summary>
    /// <param name="errorMesssage">The error messsage.</param>
    public void OnConnectionFailed(string errorMesssage)
    {
        // After the menu has been shown once, failures are only logged. Before that, prefs are
        // loaded and the menu leaves Initialization for Main.
        Debug.LogWarning(errorMesssage);

        if (!this.mainMenuShowed)
        {
            this.LoadPrefs();
            this.SetState(MainMenu.MainMenuState.Main);
        }
    }

    /// <summary>
    /// Called when [authorization success save ready].
    /// </summary>
    public void OnAuthorizationSuccessSaveReady()
    {
        // Runs the post-login setup only once, before the main menu was first shown. Each report
        // shows the bonuses and gifts, so a sign-in that ends after the menu shows them when ready.
        if (!this.mainMenuShowed)
        {
            this.LoadPrefs();
            this.SetState(MainMenu.MainMenuState.Main);
            ShowFriendsPanel();

            // The save is loaded after entering Main; the return value is not kept here.
            Session.LoadSave(false);

            if (!string.IsNullOrEmpty(Session.IntegrationService.LoginData.message))
            {
                GuiBase.MessagePopup(Session.IntegrationService.LoginData.message);
            }

            // In the editor, friends are synced from a localized test string.
            if (Application.isEditor)
            {
                Session.IntegrationService.PaymentService.SyncFriends(Localization.Get("TestVKFriends"));
            }
        }
        Session.IntegrationService.ShowGiftsAndBonusesPopup();
    }

    /// <summary>
    /// Shows the friends panel.
    /// </summary>
    private void ShowFriendsPanel()
    {
        
        // The FriendList instance check limits this to one panel; SetPreChat runs only on a newly
        // created one.
        if (FriendList.GetInstance() != null) { return;}
        var friendList = NGUITools.AddChild(GuiBase.PanelCenter, this.friendListPrefab.gameObject).GetComponent<FriendList>();
        friendList.SetPreChat();
    }

    /// <summary>
    /// Called when [rubies changed].
    /// </summary>
    public void OnRubiesChanged()
    {
        // Forwards the change to GuiBase so its resource listeners refresh.
        GuiBase.UpdateResourceListeners();
    }

    /// <summary>
    /// Called when [load from backup].
    /// </summary>
    public void OnLoadFromBackup()
    {
        // Lets the integration service open the backup list, which OnGuiMenu draws.
        SetState(MainMenu.MainMenuState.SaveBackupList);
    }
    
    /// <summary>
    /// Called when [friends received].
    /// </summary>
    public void OnFriendsReceived()
    {
        // Creates the panel first if needed, so the two GetInstance calls below refer to a panel.
        ShowFriendsPanel();
        FriendList.GetInstance().EnableFriends();
        FriendList.GetInstance().Maximize(true);
    }

    /// <summary>
    /// Called when [payment system init].
    /// </summary>
    public void OnPaymentSystemInit()
    {
        // Can arrive before any friend list exists, hence the null check.
        if (FriendList.GetInstance() != null)
        {
            FriendList.GetInstance().UpdateFriendSupported();
        }
    }

    /// <summary>
    /// Loads the prefs.
    /// </summary>
    private void LoadPrefs()
    {
        // Both values are recreated as PrefsInt on each call. The difficulty default is an index
        // into difficultyLevels, which leaves out None, so Normal − 1 selects Normal only when
        // None is the enum value just before the others. The race default (int)Race.None is used
        // as an index too, matching row 0 of AllowedRaces when None's value is 0.
        this.selectedDifficulty = new PrefsInt("SelectedDifficulty", (int)DifficultyLevel.Normal - 1);
        this.selectedComputerRace = new PrefsInt("SelectedComputerRace", (int)Race.None);
    }

    /// <summary>
    /// Mainmanu state options.
    /// </summary>
    public enum MainMenuState
    {
        /// <summary>
        /// The main
        /// </summary>
        Main,
        /// <summary>
        /// The tests
        /// </summary>
        Tests,
        /// <summary>
        /// The initialization
        /// </summary>
        Initialization,
        /// <summary>
        /// The loading
        /// </summary>
        Loading,
        /// <summary>
        /// The options
        /// </summary>
        Options,
        /// <summary>
        /// The admin
        /// </summary>
        Admin,
        /// <summary>
        /// The quality
        /// </summary>
        Quality,
        /// <summary>
        /// The create profile and select campaign
        /// </summary>
        CreateProfileAndSelectCampaign,
        /// <summary>
        /// The profile
        /// </summary>
        Profile,
        /// <summary>
        /// The skirmish
        /// </summary>
        Skirmish,
        /// <summary>
        /// The register
        /// </summary>
        Register,
        /// <summary>
        /// The login
        /// </summary>
        Login,
        /// <summary>
        /// The login incorrect
        /// </summary>
        LoginIncorrect,
        /// <summary>
        /// The register process
        /// </summary>
        RegisterProcess,
        /// <summary>
        /// The login process
        /// </summary>
        LoginProcess,
        /// <summary>
        /// The singleplayer
        /// </summary>
        Singleplayer,
        /// <summary>
        /// The leave feedback
        /// </summary>
        LeaveFeedback,
        /// <summary>
        /// The save backup list
        /// </summary>
        SaveBackupList,
        /// <summary>
        /// The reset campaign
        /// </summary>
        ResetCampaign
    }

    /// <summary>
    /// Gets the button panel.
    /// </summary>
    /// <returns></returns>
    public static MainMenuButtonPanel GetButtonPanel()
    {
        // Returns null when no menu is registered or its panel does not exist yet, as before
        // Start.
        var main = GetInstance();
        if (main != null && main.buttonPanel != null)
        {
            return main.buttonPanel;
        }

        return null;
    }
}
