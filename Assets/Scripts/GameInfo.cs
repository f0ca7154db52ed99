// What one side gained in the current match: resources, experience, gold, artifacts and the
// unlocks the win screen shows.
using System.Collections.Generic;

public class GameInfo
{
    public GameResources TotalResourcesGenerated = new GameResources(0, 0, 0, 0);
    public int TotalAddedExp;
    public int AddExpByArtifact;
    public int AddExpByHeroSkill;
    public int ExpForKillsWithoutBonusses;
    public int CollectedGold;
    public int lastWinGoldOnce;
    public int lastWinGoldEveryWin;
    public int lastWinExpOnce;
    public int RewardStars;
    public int RewardStarsOld;
    public List<Artifact> CollectedArtifacts = new List<Artifact>();
    public List<Artifact> BrokenArtifacts = new List<Artifact>();
    public Dictionary<BuildingKind, int> NewBuildings = new Dictionary<BuildingKind, int>();
    public Dictionary<MonsterKind, int> NewMonsters = new Dictionary<MonsterKind, int>();
    public Dictionary<SpellKind, int> NewSpells = new Dictionary<SpellKind, int>();

    // Gold picked up in the match and the gold the win gave.
    public int TotalGold
    {
        get { return CollectedGold + lastWinGoldOnce + lastWinGoldEveryWin; }
    }
}
