// The unit table: each kind's body, its plain attack, what it costs (wood, crystal) and how fast it
// trains. Heroes attack with their race's hero attack and heal with Healing (SpellsSetup); bosses
// and small kinds serve the missions' scripts.
using System.Collections.Generic;
using UnityEngine;

public static class MonstersSetup
{
    /// <summary>
    /// Filled once by the static constructor, with one row per kind. Dictionary.Add throws on a
    /// repeated kind, which would fail the type's initialisation.
    /// </summary>
    public static readonly Dictionary<MonsterKind, MonsterConfig> Monsters = new Dictionary<MonsterKind, MonsterConfig>();

    /// <summary>
    /// Attack ranges passed by Unit rows. Rows with a range of their own, such as Cannon at 9, pass
    /// a number instead.
    /// </summary>
    private const float Melee = 1.5f;
    private const float Ranged = 6.5f;

    static MonstersSetup()
    {
        // Hero rows take their attack from SpellsSetup and have no build cost. Their level-1
        // attack range sets their aggro range.
        Hero(MonsterKind.SteamHero, Race.Human, SpellKind.SteamShot, 600, 2);
        Hero(MonsterKind.SteamHeroEnemy, Race.Human, SpellKind.SteamShot, 600, 2);
        Hero(MonsterKind.Elf, Race.Nature, SpellKind.Lightning, 550, 1);
        Hero(MonsterKind.AlienHero, Race.Aliens, SpellKind.AlienShot, 580, 2);
        Hero(MonsterKind.AlienHeroEnemy, Race.Aliens, SpellKind.AlienShot, 580, 2);
        Hero(MonsterKind.Atara, Race.Nature, SpellKind.Lightning, 700, 2);

        // Human units.
        Unit(MonsterKind.RevoGirl, Race.Human, 120, 0, 2.2f, 15, Ranged, 1, 30, 0);
        // The arguments are HP, armor, speed, damage, range, cooldown, wood and crystal. For
        // Hammer: 220 HP, armor 2, speed 2, 20 damage, melee range 1.5 and cooldown 1, at a cost
        // of 40 wood. That gives a build time of 2 + 40/40 = 3, a research cost of 90 wood, and an
        // aggro range of max(1.5 + 1, 4) = 4.
        Unit(MonsterKind.Hammer, Race.Human, 220, 2, 2, 20, Melee, 1, 40, 0);
        Unit(MonsterKind.SawMachine, Race.Human, 400, 4, 1.8f, 35, Melee, 1, 60, 10);
        // The category is set on the returned config after Add has stored it. The table holds the
        // same object, so the change shows in the table.
        Unit(MonsterKind.SteamoCopter, Race.Human, 250, 1, 2.6f, 25, Ranged, 1, 60, 20).UnitConfig.Category = UnitCategory.Flying;
        // Range 9 gives an aggro range of 10. The cost of 80 + 30 gives a build time of 2 + 110/40
        // = 4.75.
        Unit(MonsterKind.Cannon, Race.Human, 300, 2, 1.5f, 60, 9, 2.5f, 80, 30);
        Unit(MonsterKind.SteamTank, Race.Human, 900, 6, 1.4f, 50, 5, 1.5f, 120, 50);
        Unit(MonsterKind.Airship, Race.Human, 1500, 5, 1.2f, 90, 7, 2, 200, 100).UnitConfig.Category = UnitCategory.Flying;

        // Nature units.
        Unit(MonsterKind.ElfArcher, Race.Nature, 110, 0, 2.2f, 16, Ranged, 1, 30, 0);
        Unit(MonsterKind.Scorpion, Race.Nature, 230, 2, 2.1f, 19, Melee, 1, 40, 0);
        Unit(MonsterKind.Mastadont, Race.Nature, 420, 4, 1.7f, 34, Melee, 1, 60, 10);
        Unit(MonsterKind.Eagle, Race.Nature, 240, 1, 2.7f, 26, Ranged, 1, 60, 20).UnitConfig.Category = UnitCategory.Flying;
        Unit(MonsterKind.Druid, Race.Nature, 280, 1, 1.6f, 55, 8, 2.2f, 80, 30);
        Unit(MonsterKind.Ent, Race.Nature, 950, 6, 1.3f, 48, Melee, 1.5f, 120, 50);
        Unit(MonsterKind.Dragon, Race.Nature, 1500, 5, 1.3f, 95, 7, 2, 200, 100).UnitConfig.Category = UnitCategory.Flying;

        // Alien units.
        Unit(MonsterKind.WalkingMine, Race.Aliens, 90, 0, 2.6f, 40, Melee, 2, 30, 0);
        Unit(MonsterKind.AlienWithGun, Race.Aliens, 120, 1, 2.2f, 15, Ranged, 1, 35, 0);
        Unit(MonsterKind.Interceptor, Race.Aliens, 260, 1, 2.8f, 24, Ranged, 1, 60, 20).UnitConfig.Category = UnitCategory.Flying;
        Unit(MonsterKind.DeathBall, Race.Aliens, 380, 3, 1.9f, 36, Melee, 1, 60, 10);
        Unit(MonsterKind.Disenergizer, Race.Aliens, 300, 2, 1.6f, 30, 7, 1.5f, 80, 30);
        Unit(MonsterKind.MindController, Race.Aliens, 500, 3, 1.5f, 50, 7, 2, 120, 50);
        Unit(MonsterKind.Ufo, Race.Aliens, 1400, 5, 1.3f, 90, 7, 2, 200, 100).UnitConfig.Category = UnitCategory.Flying;
        // Speed 0. EnergyWall also has 0 damage and no cost, so its build time is the base 2 and
        // its research cost is 50 wood.
        Unit(MonsterKind.WallPlant, Race.Aliens, 600, 4, 0, 20, Melee, 1, 50, 0);
        Unit(MonsterKind.EnergyWall, Race.Aliens, 800, 5, 0, 0, Melee, 1, 0, 0);

        // Mission bosses and small kinds.
        Unit(MonsterKind.RevoGirlSmall, Race.Human, 60, 0, 2.4f, 8, Ranged, 1, 15, 0);
        Unit(MonsterKind.HammerBoss, Race.Human, 900, 4, 1.6f, 45, Melee, 1, 100, 0);
        Unit(MonsterKind.SawMachineSmall, Race.Human, 180, 2, 2, 18, Melee, 1, 30, 5);
        Unit(MonsterKind.SawMachineBoss, Race.Human, 2500, 8, 1.2f, 80, Melee, 1.5f, 300, 100);
        // Like EnergyWall, this kind has speed 0, 0 damage and no cost.
        Unit(MonsterKind.SawMachineCrystal, Race.Human, 400, 5, 0, 0, Melee, 1, 0, 0);
        Unit(MonsterKind.SteamoCopterBoss, Race.Human, 1800, 4, 2, 60, Ranged, 1.5f, 250, 80).UnitConfig.Category = UnitCategory.Flying;
        Unit(MonsterKind.CannonSmall, Race.Human, 150, 1, 1.6f, 30, 8, 2.5f, 40, 15);
        Unit(MonsterKind.CannonBoss, Race.Human, 2500, 6, 1, 120, 10, 3, 300, 100);
        Unit(MonsterKind.SteamTankSmall, Race.Human, 400, 4, 1.6f, 25, 5, 1.5f, 60, 25);
        Unit(MonsterKind.SteamTankBoss, Race.Human, 3000, 8, 1.1f, 100, 6, 2, 300, 120);
        Unit(MonsterKind.MastadontSmall, Race.Nature, 200, 2, 2, 17, Melee, 1, 30, 5);
        Unit(MonsterKind.MastadontBoss, Race.Nature, 4000, 8, 1.2f, 110, Melee, 1.5f, 400, 150);
        Unit(MonsterKind.ScorpionSmall, Race.Nature, 100, 1, 2.4f, 10, Melee, 1, 20, 0);
        Unit(MonsterKind.ScorpionBoss, Race.Nature, 1500, 5, 1.8f, 60, Melee, 1, 200, 50);
        Unit(MonsterKind.GiantAnt, Race.Nature, 200, 2, 2.2f, 18, Melee, 1, 40, 0);
        Unit(MonsterKind.GiantAntSmall, Race.Nature, 80, 0, 2.6f, 8, Melee, 1, 20, 0);
        Unit(MonsterKind.ElfArcherBoss, Race.Nature, 600, 2, 2, 40, Ranged, 1, 100, 20);
        Unit(MonsterKind.EagleSmall, Race.Nature, 120, 0, 3, 12, Ranged, 1, 30, 10).UnitConfig.Category = UnitCategory.Flying;
        Unit(MonsterKind.EagleBoss, Race.Nature, 1500, 4, 2.2f, 60, Ranged, 1.5f, 250, 80).UnitConfig.Category = UnitCategory.Flying;
        Unit(MonsterKind.EntSmall, Race.Nature, 450, 3, 1.5f, 25, Melee, 1.5f, 60, 25);
        Unit(MonsterKind.EntBoss, Race.Nature, 4000, 8, 1, 110, Melee, 2, 400, 150);
    }

    /// <summary>
    /// Builds and stores a kind's row from a few numbers and derives the rest. The aggro range is
    /// the attack range at level 1 plus 1, but never under 4. Research costs 50 more wood than
    /// buying, plus the same crystal. The build time is 2 + (wood + crystal)/40; for SteamTank that
    /// is 2 + 170/40 = 6.25. Each row gets its own drop dictionaries, so changing one kind's drops
    /// leaves the others alone.
    /// </summary>
    private static MonsterConfig Add(MonsterKind kind, Race race, float hp, float armor, float speed, SpellConfig attack, int wood, int crystal)
    {
        var config = new MonsterConfig
        {
            MonsterKind = kind,
            UnitConfig = new UnitConfig
            {
                Race = race,
                MaxHP = hp,
                Armor = armor,
                Speed = speed,
                AggroRangeFront = Mathf.Max(attack.AttackRange.GetValue(1) + 1, 4),
                DropChance = new Dictionary<ResourceType, float> { { ResourceType.Wood, 0.3f }, { ResourceType.Gold, 0.2f } },
                DropPercent = new Dictionary<ResourceType, float> { { ResourceType.Wood, 0.3f }, { ResourceType.Gold, 0f } },
                DropAbsolute = new Dictionary<ResourceType, float> { { ResourceType.Wood, 0f }, { ResourceType.Gold, 10f } },
            },
            BuyCost = new GameResources(wood, crystal, 0, 0),
            ResearchCost = new GameResources(50 + wood, crystal, 0, 0),
            BuildTime = 2 + (wood + crystal) / 40f,
            InitialPollSize = 2,
        };
        // The attack goes in first, at index 0, which is the spell MonsterConfig.ToPopup reads for
        // Damage.
        config.SpellConfig.Add(attack);
        Monsters.Add(kind, config);
        return config;
    }

    private static MonsterConfig Unit(MonsterKind kind, Race race, float hp, float armor, float speed, float damage, float range, float cooldown, int wood, int crystal)
    {
        // A plain, automatic default attack with no spell kind, aimed by touching an attackable.
        // The second AttackDamage value is a tenth of the damage, so 20 gives 2.
        var attack = new SpellConfig
        {
            SpellKind = SpellKind.None, Race = race, DefaultAttack = true, Automatic = true,
            AttackDamage = new lfloat(damage, damage / 10), AttackRange = range, CooldownDelay = cooldown,
            TouchInput = TouchInputKind.Attackable,
        };
        return Add(kind, race, hp, armor, speed, attack, wood, crystal);
    }

    private static void Hero(MonsterKind kind, Race race, SpellKind attack, float hp, float armor)
    {
        // Every hero walks at speed 3. With no wood or crystal its build time is 2 and its
        // research cost is 50 wood.
        MonsterConfig config = Add(kind, race, hp, armor, 3, SpellsSetup.GetSpellConfig(attack), 0, 0);
        UnitConfig unit = config.UnitConfig;
        // Replaces the category Add left, so a hero is both Hero and Ground.
        unit.Category = UnitCategory.Hero | UnitCategory.Ground;
        unit.MaxEnergy = 10;
        unit.InitialEnergy = 10;
        unit.EnergyRegenSpeed = 2;
        unit.AutoHealSpeed = 2;
        unit.HpGrowth = 0;
        // Only the drop chance table is cleared; the percent and absolute tables that Add made
        // stay.
        unit.DropChance = null;
        // Units start with 2 in InitialPollSize; heroes start with 0.
        config.InitialPollSize = 0;
        // Added after the attack, so the attack stays first in the list.
        config.SpellConfig.Add(SpellsSetup.GetSpellConfig(SpellKind.Healing));
    }

    /// <summary>
    /// An unknown kind returns null. It is logged only when showWarningPopup is true.
    /// </summary>
    public static MonsterConfig GetMonsterConfig(MonsterKind kind, bool showWarningPopup = false)
    {
        MonsterConfig config;
        if (Monsters.TryGetValue(kind, out config))
        {
            return config;
        }
        if (showWarningPopup)
        {
            Debug.LogWarning("No unit config for " + kind);
        }
        return null;
    }

    // The hero of a side without a profile (computer, allies, skirmish): the race's hero or its enemy copy.
    public static MonsterKind GetHeroKind(Race race, bool enemy)
    {
        MonsterKind kind;
        // Heroes are looked up in MultiplayerSetup's per-race tables. A race missing from the
        // chosen table gives MonsterKind.None.
        return (enemy ? MultiplayerSetup.HeroMonsterEnemy : MultiplayerSetup.HeroMonster).TryGetValue(race, out kind) ? kind : MonsterKind.None;
    }

    public static int GetMonsterUpgradeCost(MonsterKind kind, int level)
    {
        // The lookup asks for the warning, so an unknown kind is logged before its upgrade cost is
        // read.
        return GetMonsterConfig(kind, true).UpgradeCostGold.GetIntValue(level);
    }
}
