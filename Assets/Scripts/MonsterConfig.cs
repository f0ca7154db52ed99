// A unit kind: its body, attacks and spells, what it costs to train, research and upgrade, and what
// must be researched first. MakeLevel gives it at a level.
using System.Collections.Generic;

public class MonsterConfig
{
    public MonsterKind MonsterKind;
    public UnitConfig UnitConfig;
    public List<SpellConfig> SpellConfig = new List<SpellConfig>();
    public Requirements Reqs = new Requirements();
    public GameResources BuyCost = new GameResources();
    public GameResources ResearchCost = new GameResources();
    public lfloat UpgradeCostGold = new lfloat(300, 300);
    public float BuildTime = 3;
    public float BuildCooldown = 1;
    public int InitialPollSize;

    // A copy whose body can be changed without touching the table (the hero's skills do that).
    public MonsterConfig Clone()
    {
        MonsterConfig copy = (MonsterConfig)MemberwiseClone();
        copy.UnitConfig = UnitConfig.Clone();
        return copy;
    }

    // The unit's description for its popup: cost, attack, and what is lacking for the player.
    public string ToPopup(SessionPlayer player)
    {
        var sb = new System.Text.StringBuilder();
        foreach (KeyValuePair<ResourceType, int> r in BuyCost)
        {
            sb.AppendLine(Localization.Get(r.Key.ToString()) + " " + r.Value);
        }
        if (SpellConfig.Count > 0)
        {
            sb.AppendLine(Localization.Get("Damage") + " " + SpellConfig[0].AttackDamage.GetIntValue(1));
        }
        sb.Append(Reqs.ToPopup(player));
        return sb.ToString();
    }

    public MonsterLevelConfig MakeLevel(int level)
    {
        return new MonsterLevelConfig
        {
            Level = level,
            UnitLevelConfig = UnitConfig.MakeLevel(level),
            SpellConfig = SpellConfig,
            BuyCost = BuyCost,
        };
    }
}
