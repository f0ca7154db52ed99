// A unit kind at one level (made by MonsterConfig.MakeLevel).
using System.Collections.Generic;

public class MonsterLevelConfig
{
    public int Level;
    public UnitLevelConfig UnitLevelConfig;
    public List<SpellConfig> SpellConfig;
    public GameResources BuyCost;
}
