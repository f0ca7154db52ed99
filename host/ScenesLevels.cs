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
    const float LaneLength = 75f;

    static void LevelScenes()
    {
        foreach (CampaignConfig campaign in CampaignSetup.Campaigns.Values)
            foreach (LevelConfig level in campaign.Levels)
            {
                MonsterConfig enemy = MonstersSetup.GetMonsterConfig(level.EnemyHero);
                Race race = campaign.InitialHumanPlayer.Race;
                Race enemyRace = enemy != null && enemy.UnitConfig.Race != race ? enemy.UnitConfig.Race : race == Race.Nature ? Race.Human : Race.Nature;
                Type scenario = Script(level.Scene + "scenario") ?? typeof(NativeScenario);
                string scene = level.Scene;
                Engine.RegisterScene(scene, () => Level(race, enemyRace, scenario, false, 16));
            }
        foreach (KeyValuePair<MultiplayerKind, string[]> set in MultiplayerSetup.ScenesSets)
            foreach (string scene in set.Value)
            {
                bool network = set.Key != MultiplayerKind.Skirmish;
                Engine.RegisterScene(scene, () =>
                {
                    Level(Race.Human, Race.Nature, Script("NetworkScenario"), network, 16);
                    Obj("RedirectToMultiplayer", (GameObject)null, C<RedirectToMultiplayer>());
                });
            }
        Test("Benchmark2", Script("BenchmarkScenario"));
        Test("AllUnits", Script("NewUnit_TestScenario"));
        Test("BotWars2", Script("BotWars2Scenario"));
        // The stability test lines its units up at the lane's left end: that end lies well behind
        // the human main, out of their reach.
        Engine.RegisterScene("StabilityTest", () =>
        {
            Level(Race.Human, Race.Nature, Script("StabilityTestScenario"), false, 2);
            GameObject.Find("Node00").transform.position = new Vector3(-30f, 0f, 0f);
        });
        Test("RamTest", Script("RamTestScenario"));
        // The developers' scenes, started by name (the host's --scene).
        foreach (string dev in new[] { "Empty", "BotWars", "Lanvavan", "Ralrizo" })
            Test(dev, Script(dev + "Scenario"));
        Engine.RegisterScene("Empty2", () => Obj("Empty2", (GameObject)null, C<FPS>(), C<Empty2Scenario>(e => e.DefaultSkin = Skin())));
        Engine.RegisterScene("ShaderPrecompiler", () => Obj("ShaderPrecompiler", (GameObject)null, C<ShaderPrecompiler>(p =>
            p.materials = new List<Material> { Resources.Load<Material>("Materials/Units"), Resources.Load<Material>("Materials/Buildings") })));
    }

    // A scenario class by name (several are internal to the game).
    static Type Script(string name)
    {
        return typeof(IngamePopup).Assembly.GetType(name, false, true);
    }

    static void Test(string scene, Type scenario)
    {
        Engine.RegisterScene(scene, () => Level(Race.Human, Race.Nature, scenario, false, 16));
    }

    static void Level(Race race, Race enemyRace, Type scenario, bool network, int nodeCount)
    {
        Interface();
        Obj("Main Camera", (GameObject)null, C<Camera>(), C<AudioListener>(), Tagged("MainCamera"), At(LaneLength / 2f, 5f, -20f));

        // The lane: a chain of nodes along x, each linked to the next.
        GameObject graph = Obj("Graph", (GameObject)null, C<Graph>());
        List<Node> nodes = new List<Node>();
        for (int i = 0; i < nodeCount; i++)
            nodes.Add(Add<Node>(Obj("Node" + i.ToString("00"), graph, At(i * LaneLength / (nodeCount - 1), 0f))));
        for (int i = 0; i + 1 < nodeCount; i++)
            nodes[i].links = new List<Node> { nodes[i + 1] };

        // Building places: the mains near the ends, three free ones on each half.
        List<BuildingSpawn> human = new List<BuildingSpawn>();
        Spawn("HumanMain", Player.Human, BuildingsSetup.GetBuildingKind(race, BuildingRole.Main), 2.5f);
        for (int i = 0; i < 3; i++)
            human.Add(Spawn("HumanSlot" + i, Player.Human, BuildingKind.None, 12.5f + 10f * i));
        for (int i = 0; i < 3; i++)
            Spawn("ComputerSlot" + i, Player.Computer, BuildingKind.None, 42.5f + 10f * i);
        BuildingSpawn enemyMain = Spawn("ComputerMain", Player.Computer, BuildingsSetup.GetBuildingKind(enemyRace, BuildingRole.Main), LaneLength - 2.5f);

        GameObject logic = Obj("GameLogic", (GameObject)null, C<GameLogic>(l =>
        {
            l.DefaultSkin = Skin();
            l.style = new GUIStyle();
            l.prefabConfig = new List<PrefabConfig> { Add<PrefabConfig>(Obj("PrefabConfig", (GameObject)null), p => Prefabs(p, race, enemyRace)) };
        }));
        Wire(Add<GameGUI>(logic));
        Wire(Add<UI>(Obj("UI", (GameObject)null)));
        if (network)
            Obj("NetworkLogic", (GameObject)null, C<NetworkView>(), C<NetworkLogic>());
        for (int i = 1; i <= 6; i++)
            Obj("AntSpawn" + i, (GameObject)null, At(LaneLength * (0.9f - 0.05f * i), 0f));

        Place(Obj("Scenario", (GameObject)null).AddComponent(scenario), nodes, human, enemyMain);
    }

    static BuildingSpawn Spawn(string name, Player side, BuildingKind kind, float x)
    {
        return Add<BuildingSpawn>(Obj(name, (GameObject)null, At(x, 0f)), s =>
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
    // side and the creeps a script places (Creep..., Eagle...) on the right half, the rest spread
    // along the lane in the order they are declared; building places take the human side's free
    // ones, a Slot the enemy main's; then the one a script uses otherwise than its name says.
    static void Place(Component script, List<Node> nodes, List<BuildingSpawn> human, BuildingSpawn enemyMain)
    {
        int last = nodes.Count - 1;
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
            else if (f.FieldType == typeof(Monster))
                f.SetValue(script, None<Monster>());
            else if (f.FieldType == typeof(List<Node>))
                f.SetValue(script, new List<Node> { nodes[last * 2 / 3], nodes[last * 3 / 4], nodes[last * 4 / 5] });
            else if (f.FieldType != typeof(Node))
                continue;
            else if (n.StartsWith("Hero") || n.StartsWith("Human") || n.Contains("Extraction"))
                f.SetValue(script, nodes[Math.Min(1, last)]);
            else if (n == "Main" || n == "lastSpot" || n.Contains("Computer") || n.Contains("Monster") || n.StartsWith("Creep") || n.StartsWith("Eagle") || n.Contains("Spawn") && !n.Contains("Soldier") && !n.Contains("Girl") && !n.Contains("Charlie") && !n.Contains("ShootTraning"))
                right.Add(f);
            else
                spread.Add(f);
        }
        for (int i = 0; i < spread.Count; i++)
            spread[i].SetValue(script, nodes[Math.Min(last, 2 + i * Math.Max(1, last - 3) / spread.Count)]);
        for (int i = 0; i < right.Count; i++)
            right[i].SetValue(script, nodes[Math.Max(0, last - 1 - i % Math.Max(1, last / 2))]);
        // Level 12's intro walks the hero up to the soldier, then waits for it near MonsterSpawn: the two are placed the same.
        if (script.GetType().Name == "Level12scenario")
            script.GetType().GetField("MonsterSpawn").SetValue(script, script.GetType().GetField("SoldierSpawn").GetValue(script));
    }
}
