// The test scenes' players (benchmark, bot wars): each race's start and hero attack, and a helper
// that researches everything for the human side.
using System.Collections.Generic;

public static class DevSetup
{
    /// <summary>
    /// Built once, when DevSetup is first used, from MultiplayerSetup's per-race tables.
    /// </summary>
    public static readonly InitialProgress HumanRace = Progress(Race.Human);
    public static readonly InitialProgress NatureRace = Progress(Race.Nature);
    public static readonly Dictionary<Race, SpellKind> InitialSpells = MultiplayerSetup.InitialSpells;

    private static InitialProgress Progress(Race race)
    {
        // Copies the race's allowed monsters, spells and buildings, each with its level, into the
        // new InitialProgress's SessionProgress.
        var progress = new InitialProgress { Race = race, HeroMonster = MultiplayerSetup.HeroMonster[race] };
        foreach (KeyValuePair<MonsterKind, int> kind in MultiplayerSetup.AllowedMobs[race])
        {
            progress.SessionProgress.MonsterLevel.Add(kind.Key, kind.Value);
        }
        foreach (KeyValuePair<SpellKind, int> kind in MultiplayerSetup.AllowedSpells[race])
        {
            progress.SessionProgress.HeroSpellLevel.Add(kind.Key, kind.Value);
        }
        foreach (KeyValuePair<BuildingKind, int> kind in MultiplayerSetup.AllowedBuildings[race])
        {
            progress.SessionProgress.BuildingLevel.Add(kind.Key, kind.Value);
        }
        return progress;
    }

    // Everything of the human side's race researched to its top level.
    public static void AutoResearch()
    {
        // Needs a running match, since it reads The.Players.Human.
        PlayerClass human = The.Players.Human;
        SessionPlayer progress = human.sessionPlayer;
        foreach (MonsterKind kind in TiersSetup.GetMonsters(human.Race, int.MaxValue))
        {
            // Monsters get the campaign config's MaxDefaultHumanMonsterLevel, or level 1 when no
            // campaign config is loaded.
            progress.UnlockMonsterRaw(kind, Session.CurrentCampaignConfig != null ? Session.CurrentCampaignConfig.MaxDefaultHumanMonsterLevel : 1);
        }
        foreach (SpellKind kind in TiersSetup.GetSpells(human.Race, int.MaxValue))
        {
            // Spells and buildings instead go to their own maximum level from SpellsSetup and
            // BuildingsSetup.
            progress.UnlockSpellRaw(kind, SpellsSetup.GetMaxLevel(kind));
        }
        // Only these three building roles are unlocked, each mapped to the race's own building
        // kind.
        foreach (BuildingRole role in new[] { BuildingRole.Main, BuildingRole.WoodGenerator, BuildingRole.DefenseTower })
        {
            BuildingKind kind = BuildingsSetup.GetBuildingKind(human.Race, role);
            progress.UnlockBuildingRaw(kind, BuildingsSetup.GetMaxLevel(kind));
        }
        // Runs after every unlock above, so it sees the complete set.
        progress.ApplySkills();
    }
}
