// What each race can research, tier by tier (tiers counted from 1): the hero's spells (tier 1 holds
// its plain attack), the extra spell buttons left and right, and the units.
using System.Collections.Generic;

public static class TiersSetup
{
    /// <summary>
    /// For each race, maps a tier number to its spell kinds. Tiers numbers its arrays from 1, so
    /// Human tier 1 is SteamShot and Healing, and tier 4 is RocketLauncher and CallTheBomb. Healing
    /// sits in tier 1 for both Human and Nature.
    /// </summary>
    public static readonly Dictionary<Race, Dictionary<int, List<SpellKind>>> Spells = new Dictionary<Race, Dictionary<int, List<SpellKind>>>
    {
        { Race.Human, Tiers(new[] { SpellKind.SteamShot, SpellKind.Healing }, new[] { SpellKind.Grenade, SpellKind.SteamReload }, new[] { SpellKind.SmokeGrenade, SpellKind.HomingRockets }, new[] { SpellKind.RocketLauncher, SpellKind.CallTheBomb }) },
        { Race.Nature, Tiers(new[] { SpellKind.Lightning, SpellKind.Healing }, new[] { SpellKind.Tornado, SpellKind.GlacialSpike }, new[] { SpellKind.FrostBomb, SpellKind.Thundercrash }, new[] { SpellKind.IceFirestorm, SpellKind.Earthquake }) },
        { Race.Aliens, Tiers(new[] { SpellKind.AlienShot }, new[] { SpellKind.ChainLightning }, new[] { SpellKind.BallLightning }, new[] { SpellKind.GlobalLightning }) },
    };

    /// <summary>
    /// Each race has at most one extra spell, in tier 1. Aliens get an empty tier table, so a
    /// lookup finds the race but no tiers.
    /// </summary>
    public static readonly Dictionary<Race, Dictionary<int, List<SpellKind>>> AdditionalSpellsLeft = new Dictionary<Race, Dictionary<int, List<SpellKind>>>
    {
        { Race.Human, Tiers(new[] { SpellKind.Dash }) },
        { Race.Nature, Tiers(new[] { SpellKind.ThunderJump }) },
        { Race.Aliens, Tiers<SpellKind>() },
    };

    public static readonly Dictionary<Race, Dictionary<int, List<SpellKind>>> AdditionalSpellsRight = new Dictionary<Race, Dictionary<int, List<SpellKind>>>
    {
        { Race.Human, Tiers(new[] { SpellKind.JetPack }) },
        { Race.Nature, Tiers(new[] { SpellKind.Blizzard }) },
        { Race.Aliens, Tiers<SpellKind>() },
    };

    /// <summary>
    /// Units by race and tier, read through GetMonsters in the same way GetSpells reads the spells.
    /// </summary>
    public static readonly Dictionary<Race, Dictionary<int, List<MonsterKind>>> Monsters = new Dictionary<Race, Dictionary<int, List<MonsterKind>>>
    {
        { Race.Human, Tiers(new[] { MonsterKind.RevoGirl, MonsterKind.Hammer }, new[] { MonsterKind.SawMachine, MonsterKind.SteamoCopter }, new[] { MonsterKind.Cannon, MonsterKind.SteamTank }, new[] { MonsterKind.Airship }) },
        { Race.Nature, Tiers(new[] { MonsterKind.ElfArcher, MonsterKind.Scorpion }, new[] { MonsterKind.Mastadont, MonsterKind.Eagle }, new[] { MonsterKind.Druid, MonsterKind.Ent }, new[] { MonsterKind.Dragon }) },
        { Race.Aliens, Tiers(new[] { MonsterKind.WalkingMine, MonsterKind.AlienWithGun }, new[] { MonsterKind.Interceptor, MonsterKind.DeathBall }, new[] { MonsterKind.Disenergizer, MonsterKind.MindController }, new[] { MonsterKind.Ufo }) },
    };

    /// <summary>
    /// Turns positional arrays into a tier table: array i goes under key i + 1, copied into a new
    /// list. With no arguments the table is empty, as for the Aliens extra buttons.
    /// </summary>
    private static Dictionary<int, List<T>> Tiers<T>(params T[][] tiers)
    {
        var result = new Dictionary<int, List<T>>();
        for (int i = 0; i < tiers.Length; i++)
        {
            result.Add(i + 1, new List<T>(tiers[i]));
        }
        return result;
    }

    // The race's spells of tiers 1 to maxTier.
    public static List<SpellKind> GetSpells(Race race, int maxTier)
    {
        // Only the main Spells table is read, so the extra left and right spells are never
        // included.
        return Collect(Spells, race, maxTier);
    }

    /// <summary>
    /// Units of tiers 1 to maxTier. A maxTier of 0 or less gives an empty list.
    /// </summary>
    public static List<MonsterKind> GetMonsters(Race race, int maxTier)
    {
        return Collect(Monsters, race, maxTier);
    }

    // The tier of the race's spell (extra buttons included); 0 when the race has no such spell.
    public static int GetSpellTier(Race race, SpellKind kind)
    {
        // Searches the main, left and right tables in that order and returns the first tier that
        // holds the kind. For Race.Human, Healing gives 1, Dash gives 1 from the left table, and
        // Lightning gives 0.
        foreach (var table in new[] { Spells, AdditionalSpellsLeft, AdditionalSpellsRight })
        {
            Dictionary<int, List<SpellKind>> tiers;
            // A race missing from a table is skipped; this is not an error.
            if (table.TryGetValue(race, out tiers))
            {
                foreach (KeyValuePair<int, List<SpellKind>> tier in tiers)
                {
                    if (tier.Value.Contains(kind))
                    {
                        return tier.Key;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Builds a new list on each call, so callers may change it freely. Human with maxTier 2 gives
    /// SteamShot, Healing, Grenade and SteamReload, in the order the tier dictionary enumerates
    /// them.
    /// </summary>
    private static List<T> Collect<T>(Dictionary<Race, Dictionary<int, List<T>>> table, Race race, int maxTier)
    {
        var result = new List<T>();
        Dictionary<int, List<T>> tiers;
        if (table.TryGetValue(race, out tiers))
        {
            foreach (KeyValuePair<int, List<T>> tier in tiers)
            {
                if (tier.Key <= maxTier)
                {
                    result.AddRange(tier.Value);
                }
            }
        }
        return result;
    }
}
