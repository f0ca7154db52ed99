// The game's state between scenes: the active profile and how it is loaded and saved, the level
// being played and the scene flow around it, the language, and the message and error log.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Session
{
    private const int LogLimit = 20;
    private const float ResultSeconds = 3f;

    private static SessionPlayer player;
    private static IntegrationService integrationService;
    private static SceneRunner runner;
    private static bool sceneLoading;
    private static readonly List<string> log = new List<string>();
    private static readonly List<string> errors = new List<string>();

    public static LevelConfig CurrentLevel;
    public static GameType GameType;
    public static MultiplayerKind MultiplayerKind;
    public static LobbyStatus QuickPlayLobbyStatus;
    public static DefeatMode RessurectMode;
    public static DifficultyLevel SelectedDifficultyLevel;
    public static bool UseLobby;
    public static Campaign lastPlayedCampaign;
    public static Language CurrentLanguage = Language.English;
    public static readonly List<string> MessageBoxes = new List<string>();

    // The one active profile: Save, sessionPlayer and GetPlayer() are the same.
    public static SessionPlayer Save
    {
        get { return player; }
        set { player = value; }
    }

    public static SessionPlayer sessionPlayer
    {
        get { return player; }
        set { player = value; }
    }

    public static SessionPlayer GetPlayer()
    {
        return player;
    }

    // The service registers itself on Awake; before that (or once it is gone) it is looked up.
    public static IntegrationService IntegrationService
    {
        get
        {
            if (integrationService == null)
            {
                integrationService = UnityEngine.Object.FindObjectOfType(typeof(IntegrationService)) as IntegrationService;
            }
            return integrationService;
        }
        set
        {
            integrationService = value;
        }
    }

    public static bool IntegrationServiceExists()
    {
        return IntegrationService != null;
    }

    public static bool PaymentServiceExists()
    {
        return IntegrationServiceExists() && IntegrationService.PaymentService != null;
    }

    public static CampaignConfig CurrentCampaignConfig
    {
        get { return player != null ? player.CurrentCampaignConfig : null; }
    }

    // The profile in PlayerPrefs, loaded once and kept; none before the first save. A broken save
    // throws when asked to, else it is logged and no profile is returned.
    public static SessionPlayer LoadSave(bool throwIfBroken = false)
    {
        if (player != null || !SessionPlayer.HasSave())
        {
            return player;
        }
        try
        {
            player = SessionPlayer.LoadProgress();
        }
        catch (InvalidSaveException e)
        {
            LogError("SAVE: " + e.Message);
            if (throwIfBroken)
            {
                throw;
            }
        }
        return player;
    }

    // Saves the profile locally; the server copy follows at the next SaveProgressToServerIfNeeded.
    public static void SoftSave()
    {
        if (player == null)
        {
            return;
        }
        player.SaveProgress(false);
        if (IntegrationServiceExists())
        {
            IntegrationService.EnqueOnlineSave = true;
        }
    }

    public static void SaveToServer(bool overwrite, bool saveLocal = true, bool allowBackups = true)
    {
        if (player != null)
        {
            player.SaveProgress(true, overwrite, saveLocal, false, allowBackups);
        }
    }

    public static void SaveProgressToServerIfNeeded()
    {
        if (IntegrationServiceExists() && IntegrationService.EnqueOnlineSave)
        {
            SaveToServer(false);
        }
    }

    public static void SetLanguage(Language language)
    {
        CurrentLanguage = language;
    }

    // Statistics start with the session (the loader reports the game's start). The intro comic
    // plays in "Loader" on a first run (no profile yet) unless the build hides it.
    public static void LoadNextSceneAfterPlatformLoader()
    {
        // A store's own loader signs in before the payment service that keeps the saves' uid is
        // made: the integration system starts here and the choice waits until the saves are read.
        if (!PaymentServiceExists())
        {
            IntegrationService.StartSystem(new SavesReady());
            return;
        }
        Runner.StartCoroutine(ChooseIntro());
    }

    // A store's payment service may learn the saves' uid from its sign-in later (CanReadPrefs): the
    // choice waits for it, or for the sign-in's end when it fails.
    private static IEnumerator ChooseIntro()
    {
        while (!IntegrationService.PaymentService.CanReadPrefs() && !IntegrationService.Ready)
        {
            yield return null;
        }
        StatisticCollector.Init();
        bool comix = GlobalSetup.ForceComix ||
                     (!SessionPlayer.HasSave() && !(GlobalSetup.ProjectConfig != null && GlobalSetup.ProjectConfig.HasFlag(BuildFlags.HideComix)));
        LoadScene(comix ? "Loader" : "LoaderNoComix", false);
    }

    // The store loader's wait for its saves; a failed sign-in goes on as the main menu shows it.
    private class SavesReady : IntegrationCallback
    {
        private bool loaded;

        public void OnAuthorizationSuccessSaveReady()
        {
            if (!loaded)
            {
                loaded = true;
                LoadNextSceneAfterPlatformLoader();
            }
        }

        public void OnLoginFailed(string message) { OnAuthorizationSuccessSaveReady(); }
        public void OnConnectionFailed(string errorMessage) { OnAuthorizationSuccessSaveReady(); }
        public void OnRubiesChanged() { }
        public void OnLoadFromBackup() { }
        public void OnFriendsReceived() { }
        public void OnPaymentSystemInit() { }
    }

    // Loads a scene (through the "Loading" scene when asked and there is one) and calls onLoaded
    // once it is in.
    public static void LoadScene(string scene, bool showLoading = true, Action onLoaded = null)
    {
        Log("Loading scene " + scene);
        SdUtils.ResetTimeScale();
        sceneLoading = true;
        Runner.StartCoroutine(LoadSceneCoroutine(scene, showLoading && Application.CanStreamedLevelBeLoaded("Loading"), onLoaded));
    }

    private static IEnumerator LoadSceneCoroutine(string scene, bool throughLoading, Action onLoaded)
    {
        if (throughLoading)
        {
            Application.LoadLevel("Loading");
            yield return null;
        }
        AsyncOperation loading = Application.LoadLevelAsync(scene);
        while (loading != null && !loading.isDone)
        {
            yield return null;
        }
        sceneLoading = false;
        if (GlobalSetup.ProjectConfig != null)
        {
            QualityDetection.OnChangeScene();
        }
        if (onLoaded != null)
        {
            onLoaded();
        }
    }

    public static bool IsSceneLoaded()
    {
        return !sceneLoading;
    }

    public static string GetCurrentScene()
    {
        return Application.loadedLevelName;
    }

    public static void LoadLevel(LevelConfig level)
    {
        CurrentLevel = level;
        lastPlayedCampaign = level.Campaign;
        LoadScene(level.Scene);
    }

    // A level's comic plays before it the first time it is played.
    public static void LoadCurrentGameLevelOrComix()
    {
        LevelConfig level = CurrentLevel;
        if (!string.IsNullOrEmpty(level.Comix) && player != null && !player.IsLevelCompleted(level.GetLevelName()) &&
            Application.CanStreamedLevelBeLoaded(level.Comix))
        {
            LoadScene(level.Comix, false, () => PlayComix(() => LoadLevel(level)));
            return;
        }
        LoadLevel(level);
    }

    // Plays the comic of the loaded scene, then goes on.
    private static void PlayComix(Action then)
    {
        Comix comix = UnityEngine.Object.FindObjectOfType(typeof(Comix)) as Comix;
        if (comix != null)
        {
            comix.StartComix(then);
        }
        else
        {
            then();
        }
    }

    public static LevelConfig DetectNextUnlockedOrEndlessLevel()
    {
        LevelConfig level = player.DetectNextUnlockedLevel();
        if (level == null && player.IsEndlessUnlocked() && CurrentCampaignConfig.IsEndlessEnabled())
        {
            level = CurrentCampaignConfig.GetEndlessLevel(player.GetNextEndlessLevel());
        }
        return level;
    }

    public static void LoadNextUnlockedLevel()
    {
        LevelConfig level = DetectNextUnlockedOrEndlessLevel();
        if (level == null)
        {
            LoadScene("MainMenu", false);
            return;
        }
        CurrentLevel = level;
        GuiBase.ShowDifficultySelectorOrLoadLevel(level);
    }

    // Ends the match once: statistics, the result kept in the profile, then the next scene (a
    // campaign win first shows the victory screen).
    public static void FinishLevel(FinishState state)
    {
        GameLogic logic = The.gameLogic;
        if (logic != null)
        {
            if (logic.GameEnded)
            {
                return;
            }
            logic.GameEnded = true;
        }
        // The match's own time: up to its end (SetEndGameTime), without the outro after it.
        float duration = Time.timeSinceLevelLoad;
        if (logic != null && logic.EndTime >= 0f)
        {
            duration -= Time.time - logic.EndTime;
        }
        StatisticCollector.FinishLevel(state, duration);
        bool win = state == FinishState.Win || state == FinishState.Victory;
        if (GameType == GameType.Campaign && player != null)
        {
            // The items have worn for the match's time; the broken ones come off.
            if (logic != null)
            {
                player.CheckBrokenArtifacts();
            }
            if (win && logic != null)
            {
                player.WinLevel();
                if (IntegrationServiceExists() && logic.LifeTaken)
                {
                    IntegrationService.ReturnLife();
                }
            }
            SaveToServer(false);
            if (win && logic != null && logic.gui != null && logic.gui.WinScreenNewPrefab != null)
            {
                GameGUI.ShowCampaignVictory(AfterCampaignWin, logic.gui.WinScreenNewPrefab);
                return;
            }
            if (win)
            {
                AfterCampaignWin();
                return;
            }
            string scene = player.CanShowUpgradeScreen() ? "UpgradeScreen" : "MainMenu";
            Utils.SetTimeout(() => LoadScene(scene, false), ResultSeconds);
            return;
        }
        string next = GameType == GameType.Network || GameType == GameType.AfterNetwork ? "Multiplayer" : "MainMenu";
        // The outcome stays on the screen until the next scene (a peer that left has its own message).
        if (state != FinishState.Disconnected && The.ui != null)
        {
            The.ui.messages.Add(Localization.Get(win ? "Victory" : "Defeat"), MessageKind.Centred, "Finish", ResultSeconds);
        }
        if (GameType == GameType.Network)
        {
            // The match's normal end: the lobby game is reported and the peers part.
            if (IntegrationServiceExists())
            {
                IntegrationService.FinishMultiplayerGame(win);
                if (win && UseLobby && logic != null && logic.LifeTaken)
                {
                    IntegrationService.ReturnLife();
                }
            }
            Network.Disconnect();
            Ping.StopSendRequests();
            GameType = GameType.AfterNetwork;
        }
        Utils.SetTimeout(() => LoadScene(next, false), ResultSeconds);
    }

    // After a won mission: the campaign's end (comic, final screen) once, else on to the upgrade
    // screen or the next mission.
    private static void AfterCampaignWin()
    {
        if (player.AllLevelsCompleted() && !player.WasFinalScreenShowed() && Application.CanStreamedLevelBeLoaded("FinalScreen"))
        {
            player.FinalScreenShowed[player.CurrentCampaign] = 1;
            SoftSave();
            string comix = CurrentCampaignConfig.FinishComix;
            if (!string.IsNullOrEmpty(comix) && Application.CanStreamedLevelBeLoaded(comix))
            {
                LoadScene(comix, false, () => PlayComix(() => LoadScene("FinalScreen", false)));
                return;
            }
            LoadScene("FinalScreen", false);
            return;
        }
        if (!player.LoadUpgradeScreenOrNextLevel())
        {
            LoadScene("MainMenu", false);
        }
    }

    // What the player chose after the hero fell; Restart plays the level again.
    public static void SetResurrectMode(DefeatMode mode)
    {
        RessurectMode = mode;
        if (mode == DefeatMode.Restart && CurrentLevel != null && !string.IsNullOrEmpty(CurrentLevel.Scene))
        {
            if (The.gameLogic != null)
            {
                The.gameLogic.GameEnded = true;
            }
            LoadScene(CurrentLevel.Scene);
        }
    }

    public static int ToStars(DifficultyLevel difficulty)
    {
        return (int)difficulty;
    }

    public static string GetCurrentLevelName()
    {
        return CurrentLevel.GetLevelName();
    }

    public static int GetCurrentLevelIndex()
    {
        return CurrentLevel.Index;
    }

    public static MonsterKind GetMyMonsterKind()
    {
        return player != null ? player.HeroMonster : MonsterKind.None;
    }

    public static MonsterKind GetEnemyMonster(LevelConfig level)
    {
        return level != null ? level.EnemyHero : MonsterKind.None;
    }

    // The enemy hero as the player knows it (an enemy copy of a hero is named as that hero).
    public static MonsterKind GetEnemyMonsterConverted()
    {
        MonsterKind kind = GetEnemyMonster(CurrentLevel);
        switch (kind)
        {
            case MonsterKind.SteamHeroEnemy:
                return MonsterKind.SteamHero;
            case MonsterKind.AlienHeroEnemy:
                return MonsterKind.AlienHero;
        }
        return kind;
    }

    // The callback of the gift rubies: their description is shown when one is collected.
    public static void CollectRubyCallback(Artifact artifact)
    {
        ShowMessageBox(artifact.GetDescription());
    }

    public static void ShowMessageBox(string message)
    {
        Log(message);
        MessageBoxes.Add(message);
    }

    public static void Log(string message)
    {
        Debug.Log(message);
        Keep(log, message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
        Keep(log, message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
        Keep(errors, message);
    }

    public static void LogFatal(string message)
    {
        LogError(message);
        ShowMessageBox(message);
    }

    // Draws the errors (and, with GlobalSetup.ShowLog, the log) in the IMGUI of the calling OnGUI.
    public static void PrintErrors()
    {
        if (GlobalSetup.ShowLog)
        {
            foreach (string message in log)
            {
                GUILayout.Label(message);
            }
        }
        foreach (string message in errors)
        {
            GUILayout.Label(message);
        }
    }

    private static void Keep(List<string> list, string message)
    {
        list.Add(message);
        if (list.Count > LogLimit)
        {
            list.RemoveAt(0);
        }
    }

    // Runs the session's coroutines (and Utils.SetTimeout's) across scenes.
    internal static MonoBehaviour Runner
    {
        get
        {
            if (runner == null)
            {
                var go = new GameObject("_Session");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<SceneRunner>();
            }
            return runner;
        }
    }

    private class SceneRunner : MonoBehaviour
    {
    }
}
