// The heroes' spells and attacks by kind (units' and buildings' own attacks are in their configs).
// Values at level 1 grow by a step per level; hero attacks cost energy (bullets), area spells are
// aimed at a lane position and EffectPower is their blast radius.
using System.Collections.Generic;
using UnityEngine;

public static class SpellsSetup
{
    /// <summary>
    /// Every spell's config, keyed by kind. GetSpellConfig returns the stored instance itself, so a
    /// change made to a returned config is seen by every later lookup of that kind.
    /// </summary>
    public static readonly Dictionary<SpellKind, SpellConfig> Spells = new Dictionary<SpellKind, SpellConfig>();

    /// <summary>
    /// Runs once, before the class is first used. The Spells initializer has already run by then,
    /// so the helpers can add to it. Each kind may be added only once: Dictionary.Add throws on a
    /// duplicate key, and an exception here leaves the whole class unusable.
    /// </summary>
    static SpellsSetup()
    {
        // Hero attacks.
        HeroAttack(SpellKind.SteamShot, Race.Human, 30);
        // HeroAttack divides damage by five for the second lfloat value. Lightning's 28 gives (28,
        // 5.6), SteamShot's 30 gives (30, 6) and AlienShot's 29 gives (29, 5.8). Only Race.Human
        // gets Sparks; the other two get Blood.
        HeroAttack(SpellKind.Lightning, Race.Nature, 28);
        HeroAttack(SpellKind.AlienShot, Race.Aliens, 29);

        // Human hero.
        Add(new SpellConfig { SpellKind = SpellKind.Healing, Race = Race.Human, AttackDamage = new lfloat(150, 50), AttackRange = 6, CooldownDelay = new lfloat(20, -1), FriendlyFire = true, TargetCategory = UnitCategory.Hero | UnitCategory.Ground | UnitCategory.Flying, TouchInput = TouchInputKind.Attackable, DamageEffects = DamageEffect.None });
        // Area divides damage by four: Grenade's 80 becomes (80, 20). The radius of 2.5 goes into
        // EffectPower, and the cast range is fixed at 9.
        Area(SpellKind.Grenade, Race.Human, 80, 2.5f, 8, DamageEffect.Fire);
        // Written out in full rather than through Area. It shares Area's range of 9, its
        // GraphPosition touch and its lack of a target, but it deals no damage, has a Duration of
        // (5, 1) and a radius of 3.
        Add(new SpellConfig { SpellKind = SpellKind.SmokeGrenade, Race = Race.Human, AttackDamage = 0, AttackRange = 9, EffectPower = 3, Duration = new lfloat(5, 1), CooldownDelay = 15, WantsTarget = false, TouchInput = TouchInputKind.GraphPosition, DamageEffects = DamageEffect.None });
        // SteamReload has no duration and carries (10, 2) in Special1. JetPack below instead lasts
        // 3, with Special1 at 0.
        Self(SpellKind.SteamReload, Race.Human, 20, 0, new lfloat(10, 2));
        Attack(SpellKind.HomingRockets, Race.Human, 60, 10, 10, DamageEffect.Fire);
        // Its damage step of 30 is a quarter of 120, as Attack would give. Attack takes no
        // duration, though, so the Duration of 3 needs the full initializer.
        Add(new SpellConfig { SpellKind = SpellKind.RocketLauncher, Race = Race.Human, AttackDamage = new lfloat(120, 30), AttackRange = 10, Duration = 3, CooldownDelay = 15, TouchInput = TouchInputKind.Attackable, DamageEffects = DamageEffect.Fire });
        Area(SpellKind.CallTheBomb, Race.Human, 250, 4, 40, DamageEffect.Fire);
        // DamageEffects is not set, so Dash keeps SpellConfig's own default.
        Add(new SpellConfig { SpellKind = SpellKind.Dash, Race = Race.Human, AttackDamage = new lfloat(40, 10), AttackRange = 3, Duration = 1, CooldownDelay = 10, TouchInput = TouchInputKind.Attackable });
        Self(SpellKind.JetPack, Race.Human, 20, 3, 0);
        Attack(SpellKind.Roller, Race.Human, 70, 4, 15, DamageEffect.Sparks);
        Attack(SpellKind.FlameThrower, Race.Human, 50, 4, 8, DamageEffect.Fire);
        Attack(SpellKind.FreezeTime, Race.Human, 0, 8, 30, DamageEffect.None);
        Attack(SpellKind.Shuriken, Race.Human, 35, 7, 5, DamageEffect.Blood);

        // Nature hero.
        Area(SpellKind.Tornado, Race.Nature, 70, 2.5f, 8, DamageEffect.Blood);
        Attack(SpellKind.ThunderJump, Race.Nature, 60, 5, 10, DamageEffect.Sparks);
        Attack(SpellKind.Thundercrash, Race.Nature, 90, 6, 12, DamageEffect.Sparks);
        Attack(SpellKind.GlacialSpike, Race.Nature, 80, 8, 8, DamageEffect.Blood);
        Area(SpellKind.FrostBomb, Race.Nature, 60, 3, 12, DamageEffect.Blood);
        Attack(SpellKind.IceBreathPillar, Race.Nature, 100, 6, 15, DamageEffect.Blood);
        Area(SpellKind.IceFirestorm, Race.Nature, 150, 3.5f, 25, DamageEffect.Fire);
        Area(SpellKind.Blizzard, Race.Nature, 120, 4, 30, DamageEffect.Blood);
        Attack(SpellKind.ChainLightning, Race.Nature, 70, 8, 10, DamageEffect.Sparks);
        Attack(SpellKind.BallLightning, Race.Nature, 90, 8, 12, DamageEffect.Sparks);
        Attack(SpellKind.GlobalLightning, Race.Nature, 120, 20, 40, DamageEffect.Sparks);
        Area(SpellKind.Earthquake, Race.Nature, 100, 5, 30, DamageEffect.Blood);
        Area(SpellKind.VolcanoEruption, Race.Nature, 200, 4, 40, DamageEffect.Fire);

        // Every player's unit training and following the hero.
        Add(new SpellConfig { SpellKind = SpellKind.BuildUnit, Race = Race.Neutral, AttackDamage = 0, AttackRange = 0, CooldownDelay = 0, WantsTarget = false, Automatic = true, DamageEffects = DamageEffect.None, MaxLevel = 1 });
        Add(new SpellConfig { SpellKind = SpellKind.Follow, Race = Race.Neutral, AttackDamage = 0, AttackRange = 0, CooldownDelay = 1, WantsTarget = false, DamageEffects = DamageEffect.None, MaxLevel = 1 });
    }

    /// <summary>
    /// Every config passes through here and gets the same research cost, which replaces any value
    /// set before.
    /// </summary>
    private static void Add(SpellConfig config)
    {
        config.ResearchCost = new GameResources(100, 30, 0, 0);
        Spells.Add(config.SpellKind, config);
    }

    /// <summary>
    /// A race's plain attack: default and automatic, with range 7 and a half-second cooldown. Its
    /// cast cost is nonzero only in the last GameResources value.
    /// </summary>
    private static void HeroAttack(SpellKind kind, Race race, float damage)
    {
        Add(new SpellConfig
        {
            SpellKind = kind, Race = race, DefaultAttack = true, Automatic = true,
            AttackDamage = new lfloat(damage, damage / 5), AttackRange = 7, CooldownDelay = 0.5f,
            CastCost = new GameResources(0, 0, 0, 1), TouchInput = TouchInputKind.Attackable,
            DamageEffects = race == Race.Human ? DamageEffect.Sparks : DamageEffect.Blood,
        });
    }

    // A spell thrown at a lane position that hits everything within EffectPower of it.
    private static void Area(SpellKind kind, Race race, float damage, float radius, float cooldown, DamageEffect effect)
    {
        Add(new SpellConfig
        {
            SpellKind = kind, Race = race, AttackDamage = new lfloat(damage, damage / 4), AttackRange = 9,
            EffectPower = radius, CooldownDelay = cooldown, WantsTarget = false,
            TouchInput = TouchInputKind.GraphPosition, DamageEffects = effect,
        });
    }

    // A spell aimed at one enemy.
    private static void Attack(SpellKind kind, Race race, float damage, float range, float cooldown, DamageEffect effect)
    {
        // The range comes from the caller, and the damage step is a quarter of the damage:
        // Shuriken's 35 gives (35, 8.75), and FreezeTime's 0 gives a step of 0.
        Add(new SpellConfig
        {
            SpellKind = kind, Race = race, AttackDamage = new lfloat(damage, damage / 4), AttackRange = range,
            CooldownDelay = cooldown, TouchInput = TouchInputKind.Attackable, DamageEffects = effect,
        });
    }

    // A spell the hero casts on itself (Duration long; Special1 e.g. energy restored).
    private static void Self(SpellKind kind, Race race, float cooldown, lfloat duration, lfloat special)
    {
        Add(new SpellConfig
        {
            SpellKind = kind, Race = race, AttackDamage = 0, AttackRange = 0, CooldownDelay = cooldown,
            Duration = duration, Special1 = special, WantsTarget = false, DamageEffects = DamageEffect.None,
        });
    }

    /// <summary>
    /// Returns the shared config. For a kind never added, it logs a warning and returns null.
    /// </summary>
    public static SpellConfig GetSpellConfig(SpellKind kind)
    {
        SpellConfig config;
        if (Spells.TryGetValue(kind, out config))
        {
            return config;
        }
        Debug.LogWarning("No spell config for " + kind);
        return null;
    }

    /// <summary>
    /// This method and GetSpellLevelConfig expect a registered kind, since they use
    /// GetSpellConfig's result without a null check.
    /// </summary>
    public static int GetMaxLevel(SpellKind kind)
    {
        return GetSpellConfig(kind).MaxLevel;
    }

    public static SpellLevelConfig GetSpellLevelConfig(SpellKind kind, MonsterKind hero, int level, int heroLevel = 1)
    {
        return GetSpellConfig(kind).MakeLevel(level, heroLevel);
    }
}
