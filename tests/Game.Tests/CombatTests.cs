// Spells, training and the hero's level-up in a plain campaign level from the host's tables (Level03,
// a level with no script of its own). Units and spells are the game's own (GameLogic.SpawnMonster,
// their SpellContainer); the tests drive them and run the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a new instance, so the constructor rebuilds the shared static world and starts
/// the campaign level for every test. Dispose returns the world to empty and deletes that test's
/// prefs folders.
/// </summary>
public class CombatTests : IDisposable
{
    /// <summary>
    /// This is the profile that StartLevel made and put in Session. The drop and level-up tests
    /// read its artifacts, experience, hero level and skill points.
    /// </summary>
    private readonly SessionPlayer player;

    public CombatTests()
    {
        GameStatics.Reset();
        // Index 2 is the third entry of the campaign's level list. StartLevel asserts that the
        // match started, so a level that fails to load fails here, before any test runs.
        player = GameStatics.StartLevel(Campaign.HumanCampaign, 2);
        // The computer's economy would train units into the tests' fights.
        The.gameLogic.RemoveSkimishAI(The.Players.Computer);
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
    }

    // A unit that stands where it is put (a node of the lane, 5 apart) and does nothing by itself.
    private static Monster StillUnit(MonsterKind kind, Player side, int node)
    {
        Monster unit = The.gameLogic.SpawnMonster(kind, The.Players.GetPlayer(side), The.Graph.nodes[node], true, null, true);
        // Without this, the unit would pick targets and cast during Engine.Run, which would change
        // the HP and spell states that the tests compare.
        unit.ai.Disable();
        return unit;
    }

    [Fact]
    public void AnAttackHitsOnceThenWaitsOutItsCooldown()
    {
        Monster archer = StillUnit(MonsterKind.ElfArcher, Player.Computer, 8);
        Monster girl = StillUnit(MonsterKind.RevoGirl, Player.Human, 8);
        Spell shot = archer.SpellContainer.DefaultSpell;
        float hp = girl.attackable.HP;
        float damage = shot.GetDamage(girl.attackable);
        // The next check runs CastTime + 0.5 s and expects Cooldown. A cooldown of 0.5 s or less
        // could already have returned the spell to Idle by then.
        Assert.True(shot.config.CooldownDelay > 0.5f);

        // The first cast is accepted. While it is under way, CanCast is false and a second Cast is
        // refused.
        Assert.True(shot.Cast(girl.attackable, true));
        Assert.False(shot.CanCast());
        Assert.False(shot.Cast(girl.attackable, true));

        Engine.Run(shot.CastTime + 0.5f);
        Assert.Equal(SpellState.Cooldown, shot.spellState);
        // Damage was computed before the cast, and HP is compared to one decimal. For example, 100
        // HP and 12 damage must leave 88.
        Assert.Equal(hp - damage, girl.attackable.HP, 1);
        Assert.False(shot.CanCast());

        // After a further CooldownDelay, the total time is past CastTime + 0.5 + CooldownDelay, so
        // the spell is Idle and castable again.
        Engine.Run(shot.config.CooldownDelay);
        Assert.Equal(SpellState.Idle, shot.spellState);
        Assert.True(shot.CanCast());
    }

    [Fact]
    public void AnAttackReachesOnlyEnemiesInRangeThatMayBeHit()
    {
        Monster archer = StillUnit(MonsterKind.ElfArcher, Player.Computer, 8);
        Monster friend = StillUnit(MonsterKind.Scorpion, Player.Computer, 8);
        // Node 0 is eight nodes, about 40 units, from node 8, which is beyond the archer's reach.
        // The near enemy shares the archer's node.
        Monster far = StillUnit(MonsterKind.RevoGirl, Player.Human, 0);
        Monster near = StillUnit(MonsterKind.RevoGirl, Player.Human, 8);
        Spell shot = archer.SpellContainer.DefaultSpell;

        // A unit of the archer's own side is not a valid target, so Cast refuses it.
        Assert.False(shot.CanBeTargeted(friend.attackable));
        Assert.False(shot.Cast(friend.attackable, true));
        // Targeting and range are separate checks: the far enemy passes CanBeTargeted, fails
        // IsInRange, and Cast still refuses it.
        Assert.True(shot.CanBeTargeted(far.attackable));
        Assert.False(shot.IsInRange(far.attackable));
        Assert.False(shot.Cast(far.attackable, true));

        near.attackable.SetInvul();
        Assert.False(shot.CanBeTargeted(near.attackable));
        // Invulnerability is cleared again before the search, so SearchTarget must return the near
        // enemy, not the friend or the far one.
        near.attackable.ClearInvul();
        Assert.True(shot.IsInRange(near.attackable));
        Assert.Same(near.attackable, archer.ai.SearchTarget(shot, false));
    }

    // The hero's HP and energy bars on the screen follow the hero.
    [Fact]
    public void TheHerosBarsFollowItsHpAndEnergy()
    {
        Attackable hero = The.Players.Local.Hero.attackable;
        // Half of MaxHP comes off through Hit, and energy is set directly to a quarter. One Step
        // lets the GUI listeners copy both values into the sprites' fillAmount, which is compared
        // to two decimals.
        hero.Hit(hero.MaxHP / 2f, DamageEffect.None, null, The.Players.Computer);
        hero.Energy = hero.config.MaxEnergy / 4f;
        Engine.Step();

        Assert.Equal(hero.HpPercent, The.gameLogic.gui.hpListener.GetComponent<UISprite>().fillAmount, 2);
        Assert.Equal(hero.EnergyPercent, The.gameLogic.gui.energyListener.GetComponent<UISprite>().fillAmount, 2);
        // This confirms that both values really moved below full, so the bar comparisons are not
        // just checking untouched bars.
        Assert.True(hero.EnergyPercent < 0.5f && hero.HpPercent < 0.75f);
    }

    // The fallen hero's resurrect screen: its close button takes the defeat and gives the match back.
    [Fact]
    public void TheResurrectScreensCloseButtonClosesIt()
    {
        Attackable hero = The.Players.Local.Hero.attackable;
        // Twice MaxHP in one hit is enough to bring the hero down. The screen may take up to 10 s
        // of game time to appear, and one more second passes before it is clicked.
        hero.Hit(hero.MaxHP * 2f, DamageEffect.None, null, The.Players.Computer);
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(PreloseScreen)) != null, 10f));
        Engine.Run(1f);
        PreloseScreen screen = (PreloseScreen)UnityEngine.Object.FindObjectOfType(typeof(PreloseScreen));

        // The close cross only hides the panel menu. The screen itself goes away with the host
        // screen's "buttonClose".
        Assert.True(UICamera.HostClick(screen.PanelMenu.CloseCross.gameObject));
        Engine.Run(1f);
        Assert.False(screen.PanelMenu.gameObject.activeSelf);
        Assert.True(HostScreen.Click("buttonClose"));
        Engine.Step();
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PreloseScreen)));
        // Closing the screen records the defeat as HeroDeath and leaves the match not manually
        // paused.
        Assert.Equal(DefeatMode.HeroDeath, Session.RessurectMode);
        Assert.False(The.gameLogic.IsPausedManual());
    }

    // The grenade's button, then a tap: out of its range nothing is thrown and the spell still waits;
    // on an enemy in range the blast hurts it.
    [Fact]
    public void ASpellCastByATapHurtsTheEnemyInRangeOnly()
    {
        PlayerClass me = The.Players.Local;
        // A large purse lets ResearchSpell succeed whatever the grenade costs. The following
        // second lets the spell reach the hero's SpellContainer.
        me.Resources = new ProtectedResources(100000, 100000);
        Assert.True(me.ResearchSpell(SpellKind.Grenade));
        Engine.Run(1f);
        Spell grenade = me.Hero.SpellContainer.Get(SpellKind.Grenade);
        Assert.True(HostScreen.Click("grenade-spell-icon90"));
        Engine.Run(0.5f);
        Assert.True(grenade.IsCasting());
        // Both units are spawned after aiming starts. The test relies on node 1 being in the
        // grenade's range from the hero and node 3 being outside it.
        Monster near = StillUnit(MonsterKind.ElfArcher, Player.Computer, 1);
        Monster far = StillUnit(MonsterKind.ElfArcher, Player.Computer, 3);
        Engine.Run(0.5f);

        float farHp = far.attackable.HP;
        // The tap goes through screen coordinates from the camera, so it passes through the game's
        // own input handling.
        Vector3 at = The.camera.WorldToScreenPoint(far.attackable.Position);
        Input.HostTap(at.x, at.y);
        Engine.Run(1f);
        Assert.Equal(farHp, far.attackable.HP, 1);
        Assert.True(grenade.IsCasting());

        float hp = near.attackable.HP;
        float damage = grenade.GetDamage(near.attackable);
        at = The.camera.WorldToScreenPoint(near.attackable.Position);
        Input.HostTap(at.x, at.y);
        Engine.Run(1f);
        // The expected HP is floored at 0 because the blast can exceed what is left. For example,
        // 30 HP and 50 damage expect 0.
        Assert.Equal(Mathf.Max(0f, hp - damage), near.attackable.HP, 1);
        Assert.Equal(SpellState.Cooldown, grenade.spellState);
    }

    [Fact]
    public void TrainingAUnitIsPaidFromThePlayersResourcesAndGivenBackWhenCalledOff()
    {
        PlayerClass human = The.Players.Human;
        MonsterKind kind = MonsterKind.RevoGirl;
        human.Resources = new ProtectedResources(100000, 100000);
        // Research is attempted only when the kind is not researched yet, because of the
        // short-circuit.
        Assert.True(human.IsResearched(kind) || human.ResearchMonster(kind));
        Spell train = null;
        foreach (Spell spell in human.UnitBuildContainer.allSpells)
        {
            // The build spell for this kind is found by scanning; if several match, the last one
            // is kept.
            if (((UnitBuildSpell)spell).monsterKind == kind)
            {
                train = spell;
            }
        }
        int price = MonstersSetup.GetMonsterConfig(kind).BuyCost[ResourceType.Wood];
        Assert.True(price > 0);

        // With one wood short of the price, Cast is refused and the purse keeps all of its price -
        // 1.
        human.Resources = new ProtectedResources(price - 1, 100000);
        Assert.False(train.Cast());
        Assert.Equal(price - 1, human.Resources[ResourceType.Wood]);

        human.Resources = new ProtectedResources(price, 100000);
        Assert.True(train.Cast());
        Assert.Equal(0, human.Resources[ResourceType.Wood]);
        // Calling the training off refunds the full price, taking wood from 0 back to price.
        train.ToggleCast();
        Assert.Equal(price, human.Resources[ResourceType.Wood]);

        int before = CountUnits(human, kind);
        Assert.True(train.Cast());
        Assert.Equal(0, human.Resources[ResourceType.Wood]);
        // The unit appears once the cast time has passed, so the count rises by exactly one.
        Engine.Run(train.CastTime + 0.5f);
        Assert.Equal(before + 1, CountUnits(human, kind));
    }

    private static int CountUnits(PlayerClass side, MonsterKind kind)
    {
        int count = 0;
        // Entries with no monster are skipped, so only units of the given kind are counted.
        foreach (Attackable unit in The.Cells.GetAllUnitsForPlayer(side))
        {
            if (unit.monster != null && unit.monster.MonsterKind == kind)
            {
                count++;
            }
        }
        return count;
    }

    // A fallen enemy leaves an item by its kind's drop chances (a dragon's: three items, a tenth each);
    // the match's end collects it for the new-items popup, and a kind that is owned drops no more.
    [Fact]
    public void AFallenEnemyDropsAnItemThatIsCollectedAndDropsNoMoreOfAnOwnedKind()
    {
        Predicate<AbstractDroppedResource> item = d => d is ArtifactObject && d != null;
        // Drops are random, so dragons are killed one by one until an artifact lies on the ground.
        // The cap of 200 deaths keeps the loop finite.
        for (int deaths = 0; deaths < 200 && AbstractDroppedResource.lying.Find(item) == null; deaths++)
            StillUnit(MonsterKind.Dragon, Player.Computer, 8).Die(0f, true);
        ArtifactObject drop = (ArtifactObject)AbstractDroppedResource.lying.Find(item);
        Assert.NotNull(drop);
        // Before collection, the kind can still drop. After CollectAllResources it is owned, and
        // CanDropArtifact turns false.
        Assert.True(player.CanDropArtifact(drop.Artifact.ArtifactKind));

        GameLogic.CollectAllResources();

        Assert.Contains(drop.Artifact, player.gameInfo.CollectedArtifacts);
        Assert.True(player.OwnsArtifact(drop.Artifact));
        Assert.False(player.CanDropArtifact(drop.Artifact.ArtifactKind));
    }

    // A building the player finishes is reported at the statistics level 3 (the default).
    [Fact]
    public void AFinishedBuildingIsReportedToTheStatistics()
    {
        StatisticCollector.Init();
        // The private static queue is read by reflection so the test can watch what
        // StatisticCollector has queued.
        List<GameStat> queued = (List<GameStat>)typeof(StatisticCollector).GetField("requests", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        PlayerClass me = The.Players.Local;
        me.Increase(ResourceType.Wood, 5000);
        me.Increase(ResourceType.Crystal, 5000);
        // The first empty spawn the player may build on is used, after 5000 of each resource makes
        // the mill affordable.
        BuildingSpawn spawn = The.gameLogic.buildingSpawns.Find(s => s.building == null && s.IsAllowedToBuid(me));
        Assert.True(spawn.Build(BuildingRole.WoodGenerator, me));
        // Starting construction reports nothing. Only after ConstructionTime + 1 s must exactly
        // one BuildingBuilt be queued.
        Assert.DoesNotContain(queued, s => s is BuildingBuilt);

        Engine.Run(BuildingsSetup.GetBuildingConfig(spawn.building.buildingKind).ConstructionTime + 1f);

        Assert.Single(queued, s => s is BuildingBuilt);
    }

    // A kill that takes the hero over the next level's threshold: the level and a skill point come,
    // the skill choice opens, and the skill clicked there takes the point.
    // A fallen building's slot keeps its one button, which serves the next building there.
    [Fact]
    public void AFallenBuildingsSlotKeepsOneButton()
    {
        PlayerClass me = The.Players.Local;
        BuildingSpawn spawn = The.gameLogic.buildingSpawns.Find(s => s.building == null && s.IsAllowedToBuid(me));
        BuildingKind mill = BuildingsSetup.GetBuildingKind(me.Race, BuildingRole.WoodGenerator);
        // The mill is built and destroyed at once, then rebuilt on the same spawn. Exactly one
        // small upgrade button may point at that spawn afterwards.
        spawn.ImmediateBuild(mill, me).DestroyOwnBuilding();
        Engine.Run(1f);
        spawn.ImmediateBuild(mill, me);
        Engine.Run(1f);

        Assert.Single(The.gameLogic.gui.smallUpgradeButtons.FindAll(b => b != null && b.buildingSpawn == spawn));
    }

    // A building at the level the player has unlocked can't be upgraded: its button shows its info.
    [Fact]
    public void ABuildingAtItsUnlockedLevelShowsItsInfo()
    {
        PlayerClass me = The.Players.Local;
        BuildingSpawn spawn = The.gameLogic.buildingSpawns.Find(s => s.building == null && s.IsAllowedToBuid(me));
        Building mill = spawn.ImmediateBuild(BuildingsSetup.GetBuildingKind(me.Race, BuildingRole.WoodGenerator), me);
        Engine.Run(1f);
        Assert.False(mill.IsAllowedToUpgrade());

        // The mill's button opens the info popup, because upgrading is not allowed. Its header is
        // the localized "UnitLevel" text filled with the kind's localized name and the level, and
        // its contents sit at x = -10.
        Assert.True(UICamera.HostClick(The.gameLogic.gui.smallUpgradeButtons.Find(b => b != null && b.building == mill).gameObject));
        Engine.Run(0.5f);
        SmallBuildingInfoPopup popup = (SmallBuildingInfoPopup)UnityEngine.Object.FindObjectOfType(typeof(SmallBuildingInfoPopup));
        Assert.Equal(string.Format(Localization.Get("UnitLevel"), Localization.Get(mill.buildingKind.ToString()), mill.level), popup.header.text);
        Assert.Equal(-10f, popup.panelContents.localPosition.x);
    }

    [Fact]
    public void AKillLevelsTheHeroUpAndTheSkillChosenTakesThePoint()
    {
        int level = player.CurrentHeroLevel;
        int points = player.CurrentSkillPoints;
        Dictionary<SkillKind, int> skills = new Dictionary<SkillKind, int>();
        foreach (var skill in player.CurrentHeroSkillLevel)
        {
            skills[skill.Key] = (int)skill.Value;
        }
        // Experience is set one point short of the next threshold, so any experience from the kill
        // crosses it.
        player.Experience[player.HeroMonster] = player.GetExpForNextLevel() - 1;
        Monster enemy = StillUnit(MonsterKind.ElfArcher, Player.Computer, 8);

        // The hit is credited to the human player, so the hero's side gains the kill.
        enemy.attackable.Hit(enemy.attackable.MaxHP * 2, DamageEffect.None, null, The.Players.Human);
        // Three seconds cover the death, the experience, the level-up and the opening of the skill
        // panel.
        Engine.Run(3f);

        Assert.Equal(level + 1, player.CurrentHeroLevel);
        Assert.Equal(points + 1, player.CurrentSkillPoints);
        SkillPickPanel panel = (SkillPickPanel)UnityEngine.Object.FindObjectOfType(typeof(SkillPickPanel));
        Assert.NotNull(panel);
        // The first skill button spends the new point, bringing the points back to their starting
        // value.
        Assert.True(UICamera.HostClick(panel.skillUpgradeButtons[0].gameObject));
        Engine.Run(1f);

        Assert.Equal(points, player.CurrentSkillPoints);
        int raised = 0;
        foreach (var skill in player.CurrentHeroSkillLevel)
        {
            // The rise is summed over every skill. A total of exactly 1 means one skill went up
            // one level.
            raised += (int)skill.Value - skills[skill.Key];
        }
        Assert.Equal(1, raised);
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(SkillPickPanel)));
    }
}
