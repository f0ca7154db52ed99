// The building table: each race's main building (which shoots and yields wood and crystal), wood
// generator and defence tower, and the races' other buildings; the research price of each level.
using System.Collections.Generic;
using UnityEngine;

public static class BuildingsSetup
{
    /// <summary>
    /// Filled once by the static constructor and keyed by kind. Dictionary.Add throws on a repeated
    /// kind, so each kind may be registered only once. GetBuildingKind scans this table in
    /// enumeration order.
    /// </summary>
    public static readonly Dictionary<BuildingKind, BuildingConfig> Buildings = new Dictionary<BuildingKind, BuildingConfig>();

    /// <summary>
    /// Each race gets exactly one building for each of the roles Main, WoodGenerator and
    /// DefenseTower. GetBuildingKind relies on that to return a single answer. The remaining
    /// buildings take role None, so no race/role lookup can ever return them.
    /// </summary>
    static BuildingsSetup()
    {
        Main(BuildingKind.HumanMain, Race.Human);
        Main(BuildingKind.NatureMain, Race.Nature);
        Main(BuildingKind.InvadersMain, Race.Aliens);

        Generator(BuildingKind.Lumbermill, Race.Human);
        Generator(BuildingKind.BloomingWood, Race.Nature);
        Generator(BuildingKind.WoodPowerStation, Race.Aliens);

        Tower(BuildingKind.Bastion, Race.Human);
        Tower(BuildingKind.PredatorFlower, Race.Nature);
        Tower(BuildingKind.PrismaticTower, Race.Aliens);

        Other(BuildingKind.CrystalMine, Race.Human, ResourceType.Crystal);
        Other(BuildingKind.Boiler, Race.Human, ResourceType.Crystal);
        Other(BuildingKind.CrystalTemple, Race.Nature, ResourceType.Crystal);
        Other(BuildingKind.ElfCamp, Race.Nature, ResourceType.Wood);
        Other(BuildingKind.PrismaticEnergiser, Race.Aliens, ResourceType.Crystal);
        Other(BuildingKind.WarpGate, Race.Aliens, ResourceType.Wood);
        Other(BuildingKind.Cage, Race.Aliens, ResourceType.Wood);
    }

    /// <summary>
    /// Builds the fields every building shares: a stationary unit (Speed 0) of the Building
    /// category with HpGrowth 0.25, half width 1.5 and the health bar 4 units up. It registers the
    /// config before returning it, and the Main, Generator, Tower and Other helpers then set their
    /// role's extras on the returned config.
    /// </summary>
    private static BuildingConfig Add(BuildingKind kind, Race race, BuildingRole role, float hp, float armor)
    {
        var config = new BuildingConfig
        {
            BuildingKind = kind,
            Role = role,
            UnitConfig = new UnitConfig
            {
                Race = race,
                Category = UnitCategory.Building,
                MaxHP = hp,
                Armor = armor,
                Speed = 0,
                HpGrowth = 0.25f,
                HalfWidth = 1.5f,
                HealthBarOffset = new Vector3(0, 4, 0),
                DamageEffects = DamageEffect.Sparks,
            },
        };
        Buildings.Add(kind, config);
        return config;
    }

    private static SpellConfig Shot(Race race, float damage, float range)
    {
        // The automatic default attack of shooting buildings, which targets ground, flying and
        // hero units every 1.5. The damage's second term is a quarter of the first: a Main at 30
        // gets lfloat(30, 7.5), and a tower at 40 gets lfloat(40, 10).
        return new SpellConfig
        {
            SpellKind = SpellKind.None, Race = race, DefaultAttack = true, Automatic = true,
            AttackDamage = new lfloat(damage, damage / 4), AttackRange = range, CooldownDelay = 1.5f,
            TouchInput = TouchInputKind.Attackable, TargetCategory = UnitCategory.Ground | UnitCategory.Flying | UnitCategory.Hero,
            DamageEffects = DamageEffect.Sparks,
        };
    }

    private static void Main(BuildingKind kind, Race race)
    {
        // Mains are the toughest buildings: 3000 hp, armor 5 and a 30-damage shot with range 8.
        // They yield 15 wood and 5 crystal every 3. Unlike the other helpers, this one sets no
        // construction or in-game upgrade cost, only a research unlock cost.
        BuildingConfig config = Add(kind, race, BuildingRole.Main, 3000, 5);
        config.SpellConfig.Add(Shot(race, 30, 8));
        config.Income = new GameResources { { ResourceType.Wood, 15 }, { ResourceType.Crystal, 5 } };
        config.IncomePeriod = 3;
        config.ResearchUnlockCost = new lfloat(0, 1000);
    }

    private static void Generator(BuildingKind kind, Race race)
    {
        // Generators have the same construction cost in every race. Their in-game upgrade price is
        // set as a base plus a per-level part.
        BuildingConfig config = Add(kind, race, BuildingRole.WoodGenerator, 800, 2);
        config.Income = new GameResources { { ResourceType.Wood, 20 } };
        config.IncomePeriod = 4;
        config.ConstructionCost = new GameResources(50, 0, 0, 0);
        config.UpgradeIngameCost.Base = new GameResources(80, 20, 0, 0);
        config.UpgradeIngameCost.PerLevel = new GameResources(40, 20, 0, 0);
    }

    private static void Tower(BuildingKind kind, Race race)
    {
        // Towers hit harder and reach farther than a Main (40 damage, range 9) but have 1200 hp.
        // They set no Income, so they yield nothing.
        BuildingConfig config = Add(kind, race, BuildingRole.DefenseTower, 1200, 4);
        config.SpellConfig.Add(Shot(race, 40, 9));
        config.ConstructionCost = new GameResources(80, 20, 0, 0);
        config.UpgradeIngameCost.Base = new GameResources(100, 40, 0, 0);
        config.UpgradeIngameCost.PerLevel = new GameResources(50, 30, 0, 0);
    }

    private static void Other(BuildingKind kind, Race race, ResourceType yields)
    {
        // The parameter picks which single resource the building yields, 10 per period. It sets no
        // IncomePeriod of its own.
        BuildingConfig config = Add(kind, race, BuildingRole.None, 900, 3);
        config.Income = new GameResources { { yields, 10 } };
        config.ConstructionCost = new GameResources(60, 10, 0, 0);
        config.UpgradeIngameCost.Base = new GameResources(80, 30, 0, 0);
        config.UpgradeIngameCost.PerLevel = new GameResources(40, 20, 0, 0);
    }

    public static BuildingConfig GetBuildingConfig(BuildingKind kind)
    {
        BuildingConfig config;
        if (Buildings.TryGetValue(kind, out config))
        {
            return config;
        }
        // Unknown kinds, BuildingKind.None included, log a warning and return null.
        // GetBuildingLevelConfig and GetMaxLevel use the result directly.
        Debug.LogWarning("No building config for " + kind);
        return null;
    }

    public static BuildingLevelConfig GetBuildingLevelConfig(BuildingKind kind, int level)
    {
        return GetBuildingConfig(kind).MakeLevel(level);
    }

    public static int GetMaxLevel(BuildingKind kind)
    {
        return GetBuildingConfig(kind).MaxLevel;
    }

    public static BuildingRole GetBuildingRole(BuildingKind kind)
    {
        BuildingConfig config;
        // Unlike GetBuildingConfig, an unknown kind quietly gives None here, with no warning.
        return Buildings.TryGetValue(kind, out config) ? config.Role : BuildingRole.None;
    }

    // The race's building of that role; None when it has none.
    public static BuildingKind GetBuildingKind(Race race, BuildingRole role)
    {
        // Role None returns None at once, so a race's Other buildings, which all have role None,
        // are never matched. Otherwise the first table entry with that role and race wins.
        if (role != BuildingRole.None)
        {
            foreach (KeyValuePair<BuildingKind, BuildingConfig> b in Buildings)
            {
                if (b.Value.Role == role && b.Value.UnitConfig.Race == race)
                {
                    return b.Key;
                }
            }
        }
        return BuildingKind.None;
    }
}
