// A mission: its scene, its place in a campaign (Index from 1; endless missions are counted by
// EndlessIndex), its enemy hero and comic, and what a win gives.
using UnityEngine;

public class LevelConfig
{
    public string Name;
    public string Scene;
    public string Comix;
    public Campaign Campaign;
    public int Index;
    public LevelKind LevelKind = LevelKind.Campaign;
    public int EndlessIndex;
    public bool UnlockedByDefault;
    public bool DontShowUpgradeScreen;
    public bool DisableHelperAi;
    public DifficultyLevel DefaultDifficulty = DifficultyLevel.None;
    public MonsterKind EnemyHero;
    public int WinGoldOnce = 500;
    public int WinGoldEveryWin = 100;
    public int GoldDropLimit = 300;
    public int InitialWood = 300;
    public int InitialCrystal = 100;

    public string GetLevelName()
    {
        return Name ?? Scene;
    }

    public bool IsEndless()
    {
        return LevelKind == LevelKind.Endless;
    }

    // Harder difficulties give more: Easy x1, Normal x1.25, Hard x1.5, Insane x1.75.
    private static float Multiplier(DifficultyLevel dl)
    {
        return 1f + 0.25f * Mathf.Max(0, (int)dl - 1);
    }

    public int GetWinGoldOnce(DifficultyLevel dl)
    {
        return Mathf.RoundToInt(WinGoldOnce * Multiplier(dl));
    }

    public int GetWinGoldEveryWin(DifficultyLevel dl)
    {
        return Mathf.RoundToInt(WinGoldEveryWin * Multiplier(dl));
    }

    public int GetGoldDropLimit(DifficultyLevel dl)
    {
        return Mathf.RoundToInt(GoldDropLimit * Multiplier(dl));
    }

    public int GetWinExpOnce(DifficultyLevel dl)
    {
        lfloat exp;
        return ExpSetup.ExpRewardForMissionOnce.TryGetValue(Campaign, out exp) ? exp.GetIntValue(Index, dl) : 0;
    }
}
