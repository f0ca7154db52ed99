// How much stronger the computer's units get: one level for every 100 rubies the player spent in the
// campaign, and one for every third win of the same mission.
using UnityEngine;

public static class DifficultyLevelsSetup
{
    public static int GetAddMonsterLevelBySpentRubies(int rubies)
    {
        return Mathf.Max(0, rubies) / 100;
    }

    public static int GetAddMonsterLevelByEveryWin(int wins)
    {
        return Mathf.Max(0, wins) / 3;
    }
}
