// The hero skills of each campaign (a value at skill level 0 plus a step per level, and a part that
// grows with the hero's level) and how likely each is offered at a level-up.
using System.Collections.Generic;

public static class SkillsSetup
{
    /// <summary>
    /// Relative chance of each kind being offered at a level-up. It holds the kinds of both
    /// campaign tables, so bullet and energy kinds are all weighted. Speed, Vision, Wisdom, Luck
    /// and UpgradeChance weigh half as much as the rest.
    /// </summary>
    public static readonly Dictionary<SkillKind, lfloat> SkillsWeightForLevelup = new Dictionary<SkillKind, lfloat>
    {
        { SkillKind.Physical, 1 },
        { SkillKind.MaxHp, 1 },
        { SkillKind.Armor, 1 },
        { SkillKind.AutoHealSpeed, 1 },
        { SkillKind.MaxEnergy, 1 },
        { SkillKind.EnergyRegenSpeed, 1 },
        { SkillKind.MaxBullets, 1 },
        { SkillKind.ReloadSpeed, 1 },
        { SkillKind.ShotPerMinute, 1 },
        { SkillKind.Speed, 0.5f },
        { SkillKind.Vision, 0.5f },
        { SkillKind.Wisdom, 0.5f },
        { SkillKind.Luck, 0.5f },
        { SkillKind.UpgradeChance, 0.5f },
    };

    /// <summary>
    /// Bullet-using hero. It has no MaxEnergy or EnergyRegenSpeed entries, so GetSkillConfig
    /// returns null for them. Only MaxHp grows with the hero level, and the three weapon skills are
    /// marked LocalizeByRace.
    /// </summary>
    private static readonly Dictionary<SkillKind, SkillConfig> HumanSkills = new Dictionary<SkillKind, SkillConfig>
    {
        { SkillKind.Physical, Skill(10, 1, 0) },
        { SkillKind.MaxHp, Skill(600, 60, 20) },
        { SkillKind.Armor, Skill(2, 1, 0) },
        { SkillKind.AutoHealSpeed, Skill(2, 0.5f, 0) },
        { SkillKind.MaxBullets, Skill(10, 1, 0, true) },
        { SkillKind.ReloadSpeed, Skill(2, 0.2f, 0, true) },
        { SkillKind.ShotPerMinute, Skill(60, 6, 0, true) },
        { SkillKind.Speed, Skill(3, 0.1f, 0) },
        { SkillKind.Vision, Skill(8, 0.5f, 0) },
        { SkillKind.Wisdom, Skill(1, 0.05f, 0) },
        { SkillKind.Luck, Skill(1, 0.05f, 0) },
        { SkillKind.UpgradeChance, Skill(0, 0.02f, 0) },
    };

    /// <summary>
    /// Energy hero. MaxEnergy and EnergyRegenSpeed (marked LocalizeByRace) take the place of the
    /// bullet skills. MaxHp starts lower, at 550, and still grows by 20 per hero level.
    /// </summary>
    private static readonly Dictionary<SkillKind, SkillConfig> EnergySkills = new Dictionary<SkillKind, SkillConfig>
    {
        { SkillKind.Physical, Skill(10, 1, 0) },
        { SkillKind.MaxHp, Skill(550, 55, 20) },
        { SkillKind.Armor, Skill(1, 1, 0) },
        { SkillKind.AutoHealSpeed, Skill(3, 0.5f, 0) },
        { SkillKind.MaxEnergy, Skill(10, 1, 0, true) },
        { SkillKind.EnergyRegenSpeed, Skill(2, 0.2f, 0, true) },
        { SkillKind.Speed, Skill(3, 0.1f, 0) },
        { SkillKind.Vision, Skill(8, 0.5f, 0) },
        { SkillKind.Wisdom, Skill(1, 0.05f, 0) },
        { SkillKind.Luck, Skill(1, 0.05f, 0) },
        { SkillKind.UpgradeChance, Skill(0, 0.02f, 0) },
    };

    /// <summary>
    /// Value is built from atZero plus one step, and from the step itself; ValueByHeroLevel is
    /// built from 0 and perHeroLevel. For example, the human MaxHp Skill(600, 60, 20) gives Value
    /// from 660 and 60, and ValueByHeroLevel from 0 and 20.
    /// </summary>
    private static SkillConfig Skill(float atZero, float perLevel, float perHeroLevel, bool byRace = false)
    {
        return new SkillConfig
        {
            Value = new lfloat(atZero + perLevel, perLevel),
            ValueByHeroLevel = new lfloat(0, perHeroLevel),
            LocalizeByRace = byRace,
        };
    }

    // The human campaigns' hero shoots bullets; the others' heroes use energy.
    public static Dictionary<SkillKind, SkillConfig> GetSkillsForCampaign(Campaign campaign)
    {
        // Every campaign other than the human and demo ones gets the energy table.
        return campaign == Campaign.HumanCampaign || campaign == Campaign.DemoCampaign ? HumanSkills : EnergySkills;
    }

    public static SkillConfig GetSkillConfig(Campaign campaign, SkillKind skill)
    {
        SkillConfig config;
        // Null when the campaign's table has no entry for the kind.
        return GetSkillsForCampaign(campaign).TryGetValue(skill, out config) ? config : null;
    }

    public static bool ShowInUI(SessionPlayer player, SkillKind skill)
    {
        // Locked is never shown; any other kind shows only if the player's current campaign
        // configures it.
        return skill != SkillKind.Locked && GetSkillConfig(player.CurrentCampaign, skill) != null;
    }
}
