// What every test class shares. Reset, called first: the engine's world, a prefs folder of the test's
// own and the game's static state (the session, the match, the singletons, caches and lists that live
// on across scenes), so that a test sees the same start whatever ran before it (Engine.Reset destroys
// the objects without their OnDestroy, so the lists they would leave stay behind unless cleared here).
// Cleanup, called last, deletes the test's folders. StartServer starts the server stand-in,
// ToMainMenu runs the host's first scene to the main menu, StartLevel plays a campaign level of the
// host's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

public static class GameStatics
{
    // Reaches SingletonScript's registry (protected static).
    private class Singletons : SingletonScript
    {
        public static void Clear()
        {
            singletons.Clear();
        }
    }

    private static readonly List<string> folders = new List<string>();

    public static void Reset()
    {
        Engine.Reset();
        NewInstall();

        Session.Save = null;
        Session.IntegrationService = null;
        Session.CurrentLevel = null;
        Session.GameType = GameType.None;
        Session.MultiplayerKind = default(MultiplayerKind);
        Session.QuickPlayLobbyStatus = null;
        Session.RessurectMode = default(DefeatMode);
        Session.SelectedDifficultyLevel = default(DifficultyLevel);
        Session.UseLobby = false;
        Session.lastPlayedCampaign = default(Campaign);
        Session.CurrentLanguage = Language.English;
        Session.MessageBoxes.Clear();
        Set(typeof(Session), "sceneLoading", false);

        Clear(typeof(StatisticCollector), "requests");
        Set(typeof(StatisticCollector), "client", null);
        The.OnGameEnd();
        The.Multiplayer = null;
        // Multiplayer's connection test, listening port and callbacks.
        Set(typeof(Multiplayer), "doneTesting", false);
        Set(typeof(Multiplayer), "useNat", false);
        Multiplayer.ConnectionTestResult = ConnectionTesterStatus.Undetermined;
        Multiplayer.ServerPort = 7100;
        foreach (string field in new[] { "probingPublicIpTtimer", "lastServerName", "onPlayerConnectedCallback", "OnClientFailedToConnect", "OnFailedToConnectCallback", "OnPlayerDisconnectedCallback", "OnStopQuickPlay", "OnTimeout" })
        {
            Set(typeof(Multiplayer), field, null);
        }
        NativeScenario.hero = null;
        Singletons.Clear();
        JsonHelper.ClearHacking();
        GlobalSetup.EncryptSave = true;
        AudioListener.volume = 1f;
        NGUITools.soundVolume = 1f;

        // A fresh process has no project config yet (the device key comes with the first one).
        typeof(GlobalSetup).GetProperty("ProjectConfig").SetValue(null, null);
        GlobalSetup.DeviceID = null;
        GlobalSetup.DeviceIdHash = null;
        GlobalSetup.iv = null;

        IngamePopup.popups.Clear();
        GuiBase.ResourceListeners.Clear();
        Clear(typeof(GuiBase), "popupQueue");
        foreach (string table in new[] { "monsters", "buildings", "spells", "popups", "damageEffects", "faces", "missing" })
        {
            Clear(typeof(PrefabLibrary), table);
        }
        foreach (string table in new[] { "Pool", "LiveObjects", "Prefabs", "VisibleRenderers", "ParticleEmmiters", "ParticleSystems", "LastUsage" })
        {
            Clear(typeof(ObjectPool), table);
        }
        Set(typeof(ObjectPool), "AlreadyPrewarmed", false);
        Set(typeof(ObjectPool), "purged", false);
        Set(typeof(ObjectPool), "instatiateCount", 0);
    }

    // A prefs folder no one has used: the device as a new install finds it.
    public static void NewInstall()
    {
        Engine.PrefsFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        folders.Add(Engine.PrefsFolder);
    }

    // The server stand-in (lobby list, lobby, master server) on a loopback port of the system's
    // choice, with the game's host names mapped to it.
    public static WebApplication StartServer()
    {
        WebApplication server = GameServer.Program.Start(0);
        MapHosts("127.0.0.1:" + GameServer.Program.Port(server));
        return server;
    }

    public static void MapHosts(string address)
    {
        foreach (string host in new[] { "dir.game.example", "lobby.game.example", "game.example", "master.game.example" })
        {
            Engine.HostMap[host] = address;
        }
    }

    public static void Cleanup()
    {
        Engine.Reset();
        foreach (string folder in folders)
        {
            foreach (string path in new[] { folder, folder + "-data" })
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
        }
        folders.Clear();
    }

    public static void ToMainMenu()
    {
        HostTables.Register();
        Engine.LoadFirstScene(HostTables.FirstScene);
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Loader", 5f));
        Assert.True(Engine.RunUntil(() => HostScreen.Find("Skirmish") != null, 300f));
    }

    // The host's tables, its project config and a new profile in a campaign level of the host's,
    // loaded through Session until the match has started.
    public static SessionPlayer StartLevel(Campaign campaign, int index)
    {
        HostTables.Register();
        GlobalSetup.SetProjectConfig(Resources.Load("ProjectConfig", typeof(ProjectConfig)) as ProjectConfig);
        SessionPlayer player = SessionPlayer.CreateDefaultSave(campaign);
        Session.sessionPlayer = player;
        Session.GameType = GameType.Campaign;
        Session.LoadLevel(CampaignSetup.Campaigns[campaign].Levels[index]);
        Assert.True(Engine.RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 10f), "the level did not start");
        return player;
    }

    private static FieldInfo Field(Type type, string name)
    {
        FieldInfo field = type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        if (field == null)
        {
            throw new MissingFieldException(type.Name, name);
        }
        return field;
    }

    private static void Set(Type type, string name, object value)
    {
        Field(type, name).SetValue(null, value);
    }

    private static void Clear(Type type, string name)
    {
        object collection = Field(type, name).GetValue(null);
        collection.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(collection, null);
    }
}
