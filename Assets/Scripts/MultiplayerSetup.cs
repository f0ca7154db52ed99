// Skirmish and network games: each race's hero (and its enemy copy), what a player starts with, and
// the maps of each kind of game ("Skirmish01".., "Deathmatch01"..).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Three of the tables are written out in full below. The Allowed tables start empty, and the
/// static constructor fills them before any member is used. A race missing from a table makes the
/// indexer throw KeyNotFoundException.
/// </summary>
public static class MultiplayerSetup
{
    public static readonly Dictionary<Race, MonsterKind> HeroMonster = new Dictionary<Race, MonsterKind>
    {
        { Race.Human, MonsterKind.SteamHero },
        { Race.Nature, MonsterKind.Elf },
        { Race.Aliens, MonsterKind.AlienHero },
    };

    public static readonly Dictionary<Race, MonsterKind> HeroMonsterEnemy = new Dictionary<Race, MonsterKind>
    {
        { Race.Human, MonsterKind.SteamHeroEnemy },
        { Race.Nature, MonsterKind.Elf },
        { Race.Aliens, MonsterKind.AlienHeroEnemy },
    };

    public static readonly Dictionary<Race, SpellKind> InitialSpells = new Dictionary<Race, SpellKind>
    {
        { Race.Human, SpellKind.SteamShot },
        { Race.Nature, SpellKind.Lightning },
        { Race.Aliens, SpellKind.AlienShot },
    };

    /// <summary>
    /// Per race, each allowed kind maps to the level it starts at. The constructor sets every entry
    /// to 1.
    /// </summary>
    public static readonly Dictionary<Race, Dictionary<SpellKind, int>> AllowedSpells = new Dictionary<Race, Dictionary<SpellKind, int>>();
    public static readonly Dictionary<Race, Dictionary<MonsterKind, int>> AllowedMobs = new Dictionary<Race, Dictionary<MonsterKind, int>>();
    public static readonly Dictionary<Race, Dictionary<BuildingKind, int>> AllowedBuildings = new Dictionary<Race, Dictionary<BuildingKind, int>>();

    /// <summary>
    /// All five MultiplayerKind values have an entry, so GetRandomScene never misses a key.
    /// QuickPlay and both duel kinds list one map each, so they always get that map.
    /// </summary>
    public static readonly Dictionary<MultiplayerKind, string[]> ScenesSets = new Dictionary<MultiplayerKind, string[]>
    {
        { MultiplayerKind.Skirmish, new[] { "Skirmish01", "Skirmish02" } },
        { MultiplayerKind.Deathmatch, new[] { "Deathmatch01", "Deathmatch02" } },
        { MultiplayerKind.QuickPlay, new[] { "Deathmatch01" } },
        { MultiplayerKind.DuelHuman, new[] { "Duel01" } },
        { MultiplayerKind.DuelNature, new[] { "Duel01" } },
    };

    // Every race starts with all its units, spells and buildings at level 1.
    static MultiplayerSetup()
    {
        // Races come from the keys of TiersSetup.Monsters. A race missing there gets no entry in
        // any of the three Allowed tables.
        foreach (Race race in TiersSetup.Monsters.Keys)
        {
            var spells = new Dictionary<SpellKind, int>();
            foreach (SpellKind kind in TiersSetup.GetSpells(race, int.MaxValue))
            {
                // Assigning through the indexer rather than Add means a kind returned twice
                // overwrites its entry instead of throwing.
                spells[kind] = 1;
            }
            // Add cannot collide here, because each race key from the loop is unique.
            AllowedSpells.Add(race, spells);
            var mobs = new Dictionary<MonsterKind, int>();
            foreach (MonsterKind kind in TiersSetup.GetMonsters(race, int.MaxValue))
            {
                mobs[kind] = 1;
            }
            AllowedMobs.Add(race, mobs);
            var buildings = new Dictionary<BuildingKind, int>();
            // Only these three roles are granted. If GetBuildingKind returns the same kind for two
            // roles, they end up as one entry.
            foreach (BuildingRole role in new[] { BuildingRole.Main, BuildingRole.WoodGenerator, BuildingRole.DefenseTower })
            {
                buildings[BuildingsSetup.GetBuildingKind(race, role)] = 1;
            }
            AllowedBuildings.Add(race, buildings);
        }
    }

    public static Race GetRandomRace()
    {
        // The int overload of Random.Range excludes its upper bound. With three random races it
        // picks index 0, 1 or 2.
        return GlobalSetup.RandomRaces[Random.Range(0, GlobalSetup.RandomRaces.Length)];
    }

    public static string GetRandomScene(MultiplayerKind kind)
    {
        string[] scenes = ScenesSets[kind];
        // With the two Skirmish maps, Random.Range(0, 2) yields 0 or 1, so each map comes up about
        // half the time.
        return scenes[Random.Range(0, scenes.Length)];
    }
}
