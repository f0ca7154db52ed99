// Spells and scenario end conditions in a plain campaign level built from code: a lane of nodes,
// both main buildings, a few free slots, GameLogic and a scenario. Units and spells are the game's
// own (GameLogic.SpawnMonster, their SpellContainer); the tests drive them and run the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CombatTests : IDisposable
{
    public CombatTests()
    {
        GameStatics.Reset();
        // The match statics of an earlier test's match (players, cells) go first.
        The.OnGameEnd();
        Engine.PrefsFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "combat-tests-" + Guid.NewGuid().ToString("N"));
        EndConditionsScenario.Outcome = null;
        foreach (MonsterKind k in Enum.GetValues(typeof(MonsterKind)))
        {
            MonsterKind kind = k;
            Engine.RegisterPrefab("Monsters/" + kind, () =>
            {
                var go = new GameObject(kind.ToString());
                go.AddComponent<Monster>();
                go.AddComponent<Attackable>();
                go.AddComponent<GraphTraveler>();
                go.AddComponent<HealthBar>();
                go.AddComponent<MobAnimator>();
                go.AddComponent<UnitPrefabConfig>().MonsterKind = kind;
                return go;
            });
        }
        foreach (BuildingKind k in Enum.GetValues(typeof(BuildingKind)))
        {
            BuildingKind kind = k;
            Engine.RegisterPrefab("Buildings/" + kind, () =>
            {
                var go = new GameObject(kind.ToString());
                go.AddComponent<Building>();
                go.AddComponent<Attackable>();
                go.AddComponent<GraphTraveler>();
                go.AddComponent<HealthBar>();
                go.AddComponent<BuildingPrefabConfig>().BuildingKind = kind;
                return go;
            });
        }
        Engine.RegisterScene("CombatLevel", BuildLevel);

        CampaignConfig campaign = null;
        foreach (CampaignConfig config in CampaignSetup.GetUnlockedByDefaultCampaigns())
        {
            campaign = config;
            break;
        }
        GlobalSetup.SetProjectConfig(new GameObject("ProjectConfig").AddComponent<ProjectConfig>());
        Session.sessionPlayer = SessionPlayer.CreateDefaultSave(campaign.Campaign);
        Session.GameType = GameType.Campaign;
        foreach (LevelConfig level in campaign.Levels)
        {
            Session.CurrentLevel = level;
            break;
        }
        Engine.LoadFirstScene("CombatLevel");
        Engine.RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 5);
        // The computer's economy would train units into the tests' fights.
        The.gameLogic.RemoveSkimishAI(The.Players.Computer);
    }

    public void Dispose()
    {
        Session.sessionPlayer = null;
        Session.CurrentLevel = null;
        Engine.Reset();
        The.OnGameEnd();
    }

    private static readonly List<Node> nodes = new List<Node>();

    private static void BuildLevel()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(40, 5, -20);
        new GameObject("Graph").AddComponent<Graph>();
        nodes.Clear();
        for (int i = 0; i <= 10; i++)
        {
            Node node = new GameObject("Node" + i).AddComponent<Node>();
            node.transform.position = new Vector3(i * 8, 0, 0);
            if (nodes.Count > 0)
            {
                nodes[nodes.Count - 1].links.Add(node);
            }
            nodes.Add(node);
        }
        AddSpawn(2, Player.Human, BuildingKind.HumanMain);
        AddSpawn(78, Player.Computer, BuildingKind.NatureMain);
        AddSpawn(20, Player.Human, BuildingKind.None);
        AddSpawn(60, Player.Computer, BuildingKind.None);
        new GameObject("GameLogic").AddComponent<GameLogic>();
        new GameObject("Scenario").AddComponent<EndConditionsScenario>();
    }

    private static void AddSpawn(float x, Player side, BuildingKind kind)
    {
        BuildingSpawn spawn = new GameObject("Spawn" + x).AddComponent<BuildingSpawn>();
        spawn.transform.position = new Vector3(x, 0, 0);
        spawn.InitialPlayer = side;
        spawn.InitialBuilding = kind;
    }

    /// <summary>A unit that stands where it is put and does nothing by itself.</summary>
    private static Monster StillUnit(MonsterKind kind, Player side, int node)
    {
        Monster unit = The.gameLogic.SpawnMonster(kind, The.Players.GetPlayer(side), nodes[node], true, null, true);
        unit.ai.Disable();
        return unit;
    }

    [Fact]
    public void AnAttackHitsOnceThenWaitsOutItsCooldown()
    {
        Monster archer = StillUnit(MonsterKind.ElfArcher, Player.Computer, 5);
        Monster girl = StillUnit(MonsterKind.RevoGirl, Player.Human, 5);
        Spell shot = archer.SpellContainer.DefaultSpell;
        float hp = girl.attackable.HP;
        float damage = shot.GetDamage(girl.attackable);
        Assert.True(shot.config.CooldownDelay > 0.5f);

        Assert.True(shot.Cast(girl.attackable, true));
        Assert.False(shot.CanCast());
        Assert.False(shot.Cast(girl.attackable, true));

        Engine.Run(shot.CastTime + 0.5f);
        Assert.Equal(SpellState.Cooldown, shot.spellState);
        Assert.Equal(hp - damage, girl.attackable.HP, 1);
        Assert.False(shot.CanCast());

        Engine.Run(shot.config.CooldownDelay);
        Assert.Equal(SpellState.Idle, shot.spellState);
        Assert.True(shot.CanCast());
    }

    [Fact]
    public void AnAttackReachesOnlyEnemiesInRangeThatMayBeHit()
    {
        Monster archer = StillUnit(MonsterKind.ElfArcher, Player.Computer, 5);
        Monster friend = StillUnit(MonsterKind.Scorpion, Player.Computer, 5);
        Monster far = StillUnit(MonsterKind.RevoGirl, Player.Human, 0);
        Monster near = StillUnit(MonsterKind.RevoGirl, Player.Human, 5);
        Spell shot = archer.SpellContainer.DefaultSpell;

        Assert.False(shot.CanBeTargeted(friend.attackable));
        Assert.False(shot.Cast(friend.attackable, true));
        Assert.True(shot.CanBeTargeted(far.attackable));
        Assert.False(shot.IsInRange(far.attackable));
        Assert.False(shot.Cast(far.attackable, true));

        near.attackable.SetInvul();
        Assert.False(shot.CanBeTargeted(near.attackable));
        near.attackable.ClearInvul();
        Assert.True(shot.IsInRange(near.attackable));
        Assert.Same(near.attackable, archer.ai.SearchTarget(shot, false));
    }

    [Fact]
    public void TrainingAUnitIsPaidFromThePlayersResourcesAndGivenBackWhenCalledOff()
    {
        PlayerClass human = The.Players.Human;
        MonsterKind kind = MonsterKind.RevoGirl;
        human.Resources = new ProtectedResources(100000, 100000);
        Assert.True(human.IsResearched(kind) || human.ResearchMonster(kind));
        Spell train = null;
        foreach (Spell spell in human.UnitBuildContainer.allSpells)
        {
            if (((UnitBuildSpell)spell).monsterKind == kind)
            {
                train = spell;
            }
        }
        int price = MonstersSetup.GetMonsterConfig(kind).BuyCost[ResourceType.Wood];
        Assert.True(price > 0);

        human.Resources = new ProtectedResources(price - 1, 100000);
        Assert.False(train.Cast());
        Assert.Equal(price - 1, human.Resources[ResourceType.Wood]);

        human.Resources = new ProtectedResources(price, 100000);
        Assert.True(train.Cast());
        Assert.Equal(0, human.Resources[ResourceType.Wood]);
        train.ToggleCast();
        Assert.Equal(price, human.Resources[ResourceType.Wood]);

        int before = CountUnits(human, kind);
        Assert.True(train.Cast());
        Assert.Equal(0, human.Resources[ResourceType.Wood]);
        Engine.Run(train.CastTime + 0.5f);
        Assert.Equal(before + 1, CountUnits(human, kind));
    }

    private static int CountUnits(PlayerClass side, MonsterKind kind)
    {
        int count = 0;
        foreach (Attackable unit in The.Cells.GetAllUnitsForPlayer(side))
        {
            if (unit.monster != null && unit.monster.MonsterKind == kind)
            {
                count++;
            }
        }
        return count;
    }

    [Fact]
    public void TheLevelIsWonWhenTheEnemyMainBuildingFalls()
    {
        Engine.Run(3);
        Assert.Null(EndConditionsScenario.Outcome);
        Building main = The.Players.Computer.Main;
        main.attackable.Hit(main.attackable.MaxHP * 2, DamageEffect.None, null, The.Players.Human);
        Engine.RunUntil(() => EndConditionsScenario.Outcome != null, 5);
        Assert.Equal("win", EndConditionsScenario.Outcome);
    }

    [Fact]
    public void TheLevelIsLostWhenTheLocalMainBuildingFalls()
    {
        Engine.Run(3);
        Assert.Null(EndConditionsScenario.Outcome);
        Building main = The.Players.Human.Main;
        main.attackable.Hit(main.attackable.MaxHP * 2, DamageEffect.None, null, The.Players.Computer);
        Engine.RunUntil(() => EndConditionsScenario.Outcome != null, 5);
        Assert.Equal("lose", EndConditionsScenario.Outcome);
    }
}

/// <summary>A level script with only the default win and lose conditions (no interface in these tests).</summary>
public class EndConditionsScenario : NativeScenario
{
    internal static string Outcome;

    public override void OnStartLevel()
    {
    }

    protected override void StartScenario()
    {
        StartCoroutine(WinCondition());
        StartCoroutine(LoseCondition());
    }

    private IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        Outcome = Outcome ?? "win";
        Win();
    }

    private IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        Outcome = Outcome ?? "lose";
        Lose();
    }
}
