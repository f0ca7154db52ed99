// A hero skill in a campaign: its value by skill level plus a part that grows with the hero's level.
public class SkillConfig
{
    public int MaxLevel = 10;
    public lfloat Value = 0;
    public lfloat ValueByHeroLevel = 0;
    public bool LocalizeByRace;
}
