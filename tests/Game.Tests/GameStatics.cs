// The one reset every test class calls first: the engine's world and the game's own static state
// (the session, the match, the singletons, caches and lists that live on across scenes), so that a
// test sees the same start whatever ran before it. Engine.Reset destroys the objects without their
// OnDestroy, so the lists they would leave stay behind unless cleared here.
using System;
using System.Reflection;
using UnityEngine;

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

    public static void Reset()
    {
        Engine.Reset();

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
        NativeScenario.hero = null;
        Singletons.Clear();
        JsonHelper.ClearHacking();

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
