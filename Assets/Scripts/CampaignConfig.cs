// A campaign: its missions, where it starts the player, the research levels each mission brings,
// the caps on unit levels and what opens the campaign.
using System.Collections.Generic;

public class CampaignConfig
{
    public Campaign Campaign;
    public CampaignGroup CampaignGroup;
    public InitialProgress InitialHumanPlayer;
    public List<LevelConfig> Levels = new List<LevelConfig>();
    public List<Campaign> Requirements = new List<Campaign>();
    public bool UnlockedByDefault;
    public bool EndlessEnabled;
    public string EndlessScene;
    public string FinishComix;
    public bool NeededVip;
    public int NeededRuby;
    public int NeededFriends;
    public Dictionary<BuildingKind, lfloat> BuildingsMinLevel = new Dictionary<BuildingKind, lfloat>();
    public Dictionary<MonsterKind, lfloat> MonsterMinLevel = new Dictionary<MonsterKind, lfloat>();
    public Dictionary<SpellKind, lfloat> SpellMinLevel = new Dictionary<SpellKind, lfloat>();
    public Dictionary<MonsterKind, int> MaxHumanMonsterLevel = new Dictionary<MonsterKind, int>();
    public int MaxDefaultHumanMonsterLevel = 10;

    public LevelConfig GetLevelByName(string name)
    {
        return Levels.Find(l => l.GetLevelName() == name);
    }

    public LevelConfig GetLevelByIndex(int index)
    {
        return Levels.Find(l => l.Index == index);
    }

    public string GetLevelName(int index)
    {
        LevelConfig level = GetLevelByIndex(index);
        return level != null ? level.GetLevelName() : null;
    }

    // Five stars for each four missions before it: an Easy win (one star) each time falls short from
    // the fifth mission on, unless a harder win or bought stars make up the difference.
    public int GetNeededStartForLevel(int index)
    {
        return (index - 1) * 5 / 4;
    }

    public int GetTotalStars()
    {
        return Levels.Count * Session.ToStars(DifficultyLevel.Insane);
    }

    public bool IsEndlessEnabled()
    {
        return EndlessEnabled;
    }

    public LevelConfig GetEndlessLevel(int endlessIndex)
    {
        return new LevelConfig
        {
            Name = Campaign + "Endless",
            Scene = EndlessScene,
            Campaign = Campaign,
            Index = Levels.Count + 1,
            LevelKind = LevelKind.Endless,
            EndlessIndex = endlessIndex,
            EnemyHero = Levels.Count > 0 ? Levels[Levels.Count - 1].EnemyHero : MonsterKind.None,
            DontShowUpgradeScreen = true,
        };
    }
}
