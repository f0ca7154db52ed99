// The match scenes: each campaign level (from CampaignSetup), the skirmish and multiplayer maps
// (from MultiplayerSetup) and the test scenes. Each is the plainest map that works: one lane of
// Nodes from the human side (left) to the computer side (right), building spawns along it with
// both main buildings at the ends, the game's objects, and the level's scenario component with
// its Node fields placed along the lane.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class HostTables
{
    const int LaneNodes = 16;
    const float NodeStep = 5f;

    static void LevelScenes()
    {
        foreach (CampaignConfig campaign in CampaignSetup.Campaigns.Values)
            foreach (LevelConfig level in campaign.Levels)
            {
                MonsterConfig enemy = MonstersSetup.GetMonsterConfig(level.EnemyHero);
                Race race = campaign.InitialHumanPlayer.Race;
                Race enemyRace = enemy != null && enemy.UnitConfig.Race != race ? enemy.UnitConfig.Race : race == Race.Nature ? Race.Human : Race.Nature;
                Type scenario = typeof(IngamePopup).Assembly.GetType(level.Scene + "scenario", false, true) ?? typeof(EmptyScenario);
                string scene = level.Scene;
                Engine.RegisterScene(scene, () => Level(race, enemyRace, scenario, false));
            }
        foreach (KeyValuePair<MultiplayerKind, string[]> set in MultiplayerSetup.ScenesSets)
            foreach (string scene in set.Value)
            {
                bool network = set.Key != MultiplayerKind.Skirmish;
                Engine.RegisterScene(scene, () => Level(Race.Human, Race.Nature, typeof(NetworkScenario), network));
            }
        Test("Benchmark2", typeof(BenchmarkScenario));
        Test("AllUnits", typeof(NewUnit_TestScenario));
        Test("BotWars2", typeof(BotWars2Scenario));
        Test("StabilityTest", typeof(StabilityTestScenario));
        Test("RamTest", typeof(RamTestScenario));
    }

    static void Test(string scene, Type scenario)
    {
        Engine.RegisterScene(scene, () => Level(Race.Human, Race.Nature, scenario, false));
    }

    static void Level(Race race, Race enemyRace, Type scenario, bool network)
    {
        GameObject center = Interface();
        Obj("Main Camera", (GameObject)null, C<Camera>(), C<AudioListener>(), Tagged("MainCamera"), At(LaneNodes * NodeStep / 2f, 5f, -20f));

        // The lane: a chain of nodes, each linked to the next.
        GameObject graph = Obj("Graph", (GameObject)null, C<Graph>());
        List<Node> nodes = new List<Node>();
        for (int i = 0; i < LaneNodes; i++)
            nodes.Add(Add<Node>(Obj("Node" + i.ToString("00"), graph, At(i * NodeStep, 0f))));
        for (int i = 0; i + 1 < LaneNodes; i++)
            nodes[i].links = new List<Node> { nodes[i + 1] };

        // Building places: the mains at the ends, three free ones on each half.
        List<BuildingSpawn> human = new List<BuildingSpawn>();
        Spawn("HumanMain", Player.Human, BuildingsSetup.GetBuildingKind(race, BuildingRole.Main), 0.5f);
        for (int i = 0; i < 3; i++)
            human.Add(Spawn("HumanSlot" + i, Player.Human, BuildingKind.None, 2.5f + 2f * i));
        for (int i = 0; i < 3; i++)
            Spawn("ComputerSlot" + i, Player.Computer, BuildingKind.None, 8.5f + 2f * i);
        BuildingSpawn enemyMain = Spawn("ComputerMain", Player.Computer, BuildingsSetup.GetBuildingKind(enemyRace, BuildingRole.Main), LaneNodes - 1.5f);

        GameObject logic = Obj("GameLogic", (GameObject)null, C<GameLogic>(l =>
        {
            l.DefaultSkin = new GUISkin();
            l.style = new GUIStyle();
            l.prefabConfig = new List<PrefabConfig> { Add<PrefabConfig>(Obj("PrefabConfig", (GameObject)null), p => Prefabs(p, race, enemyRace)) };
        }));
        Wire(Add<GameGUI>(logic));
        Wire(Add<UI>(Obj("UI", (GameObject)null)));
        if (network)
            Obj("NetworkLogic", (GameObject)null, C<NetworkView>(), C<NetworkLogic>());
        for (int i = 1; i <= 6; i++)
            Obj("AntSpawn" + i, (GameObject)null, At((LaneNodes - 2 - i) * NodeStep, 0f));

        Component script = Obj("Scenario", (GameObject)null).AddComponent(scenario);
        if (script is Empty2Scenario)
            ((Empty2Scenario)script).DefaultSkin = new GUISkin();
        Place(script, nodes, human, enemyMain);
    }

    static BuildingSpawn Spawn(string name, Player side, BuildingKind kind, float node)
    {
        return Add<BuildingSpawn>(Obj(name, (GameObject)null, At(node * NodeStep, 0f)), s =>
        {
            s.InitialPlayer = side;
            s.InitialBuilding = kind;
        });
    }

    // The unit and building prefabs of both sides' races (the bottom panel offers what is listed).
    static void Prefabs(PrefabConfig config, params Race[] races)
    {
        foreach (MonsterConfig m in MonstersSetup.Monsters.Values)
            if (Array.IndexOf(races, m.UnitConfig.Race) >= 0)
                config.Monsters.Add(Pf<UnitPrefabConfig>("Monsters/" + m.MonsterKind));
        foreach (BuildingConfig b in BuildingsSetup.Buildings.Values)
            if (Array.IndexOf(races, b.UnitConfig.Race) >= 0)
                config.Buildings.Add(Pf<BuildingPrefabConfig>("Buildings/" + b.BuildingKind));
    }

    // The scenario's places: the hero's and the human side's at the left, spawns of the other
    // side on the right half, the rest spread along the lane in the order they are declared;
    // building places take the human side's free ones, a Slot the enemy main's.
    static void Place(Component script, List<Node> nodes, List<BuildingSpawn> human, BuildingSpawn enemyMain)
    {
        List<FieldInfo> spread = new List<FieldInfo>();
        List<FieldInfo> right = new List<FieldInfo>();
        int free = 0;
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            string n = f.Name;
            if (f.FieldType == typeof(BuildingSpawn))
                f.SetValue(script, human[Math.Min(free++, human.Count - 1)]);
            else if (f.FieldType == typeof(Slot))
                f.SetValue(script, enemyMain.slot = Add<Slot>(enemyMain.gameObject));
            else if (f.FieldType == typeof(List<Node>))
                f.SetValue(script, new List<Node> { nodes[LaneNodes - 5], nodes[LaneNodes - 4], nodes[LaneNodes - 3] });
            else if (f.FieldType != typeof(Node))
                continue;
            else if (n.StartsWith("Hero") || n.StartsWith("Human") || n.Contains("Extraction"))
                f.SetValue(script, nodes[1]);
            else if (n == "Main" || n == "lastSpot" || n.Contains("Computer") || n.Contains("Monster") || n.Contains("Spawn") && !n.Contains("Soldier") && !n.Contains("Girl") && !n.Contains("Charlie") && !n.Contains("ShootTraning"))
                right.Add(f);
            else
                spread.Add(f);
        }
        for (int i = 0; i < spread.Count; i++)
            spread[i].SetValue(script, nodes[2 + i * (LaneNodes - 4) / Math.Max(1, spread.Count)]);
        for (int i = 0; i < right.Count; i++)
            right[i].SetValue(script, nodes[LaneNodes - 2 - i % (LaneNodes / 2 - 1)]);
    }
}
