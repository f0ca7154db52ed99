// A building kind: its body and attacks, its role, what it costs to build and upgrade in a match,
// what it yields, and what must be researched first. Levels come from BuildingsSetup.
using System.Collections.Generic;
using System.Text;

public class BuildingConfig
{
    public BuildingKind BuildingKind;
    public BuildingRole Role;
    public UnitConfig UnitConfig;
    public List<SpellConfig> SpellConfig = new List<SpellConfig>();
    public Requirements Reqs = new Requirements();
    public int MaxLevel = 3;
    public lfloat ResearchUnlockCost = new lfloat(0, 500);
    public GameResources ConstructionCost = new GameResources();
    public float ConstructionTime = 10;
    public LevelResources UpgradeIngameCost = new LevelResources();
    public float UpgradeTime = 15;
    public GameResources Income = new GameResources();
    public float IncomePeriod = 5;
    public float IncomeGrowth = 0.25f;

    public BuildingLevelConfig MakeLevel(int level)
    {
        float grow = 1 + IncomeGrowth * (level - 1);
        var income = new GameResources();
        foreach (KeyValuePair<ResourceType, int> r in Income)
        {
            income[r.Key] = (int)(r.Value * grow);
        }
        return new BuildingLevelConfig
        {
            Level = level,
            UnitLevelConfig = UnitConfig.MakeLevel(level),
            SpellConfig = SpellConfig,
            ResearchUnlockCost = ResearchUnlockCost.GetIntValue(level),
            Income = income,
            IncomePeriod = IncomePeriod,
        };
    }

    // The building's description for its popup: what it costs and yields, and what is lacking.
    public string ToPopup(SessionPlayer player)
    {
        var sb = new StringBuilder();
        foreach (KeyValuePair<ResourceType, int> r in ConstructionCost)
        {
            sb.AppendLine(Localization.Get(r.Key.ToString()) + " " + r.Value);
        }
        foreach (KeyValuePair<ResourceType, int> r in Income)
        {
            sb.AppendLine("+" + r.Value + " " + Localization.Get(r.Key.ToString()));
        }
        sb.Append(Reqs.ToPopup(player));
        return sb.ToString();
    }
}
