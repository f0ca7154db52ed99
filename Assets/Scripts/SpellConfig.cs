// A spell or attack of one kind: its values by spell level (and the caster hero's level), what it
// costs to research and upgrade, and how it is aimed. MakeLevel gives its values at a level.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SpellConfig
{
    public SpellKind SpellKind;
    public Race Race;
    /// <summary>
    /// The level cap for upgrades of this spell.
    /// </summary>
    public int MaxLevel = 5;
    public Requirements Reqs = new Requirements();
    public GameResources ResearchCost = new GameResources();
    /// <summary>
    /// Read per level as a whole number by GetIntValue in MakeLevel.
    /// </summary>
    public lfloat UpgradeCostGold = new lfloat(200, 200);
    public GameResources CastCost = new GameResources();
    /// <summary>
    /// These lfloat fields give one value per spell level through GetValue, which MakeLevel reads.
    /// </summary>
    public lfloat CastTime = 0;
    public lfloat CooldownDelay = 1;
    public lfloat GlobalCooldown = 0;
    public lfloat AttackRange = 6;
    public lfloat AttackRange2 = 0;
    public lfloat AttackDamage = 10;
    public lfloat Duration = 0;
    public lfloat EffectPower = 0;
    public lfloat Special1 = 0;
    /// <summary>
    /// Each hero level above 1 adds this fraction to the damage, and to nothing else.
    /// </summary>
    public float HeroLevelDamageGrowth = 0.05f;
    public bool DefaultAttack;
    public bool Automatic;
    public bool FriendlyFire;
    public bool WantsTarget = true;
    public TouchInputKind TouchInput = TouchInputKind.None;
    public TouchPhase RequiredTouchPhase = TouchPhase.Ended;
    public UnitCategory TargetCategory = UnitCategory.Ground | UnitCategory.Flying | UnitCategory.Hero | UnitCategory.Building;
    public DamageEffect DamageEffects = DamageEffect.Blood;

    public SpellConfig Clone()
    {
        // A shallow copy: reference fields such as Reqs, ResearchCost and CastCost stay shared
        // with the original.
        return (SpellConfig)MemberwiseClone();
    }

    public SpellLevelConfig MakeLevel(int? level, int? heroLevel = null)
    {
        // A null level or one below 1 becomes 1.
        int lv = Mathf.Max(1, level ?? 1);
        // For example, with growth 0.05 and hero level 5, the factor is 1 + 0.05·4 = 1.2, so
        // damage 10 becomes 12.
        float heroGrow = 1 + HeroLevelDamageGrowth * (Mathf.Max(1, heroLevel ?? 1) - 1);
        // The level config keeps a reference to this config's CastCost object, and the flags are
        // copied as they are.
        return new SpellLevelConfig
        {
            SpellKind = SpellKind,
            Level = lv,
            OriginalConfig = this,
            CastCost = CastCost,
            CastTime = CastTime.GetValue(lv),
            CooldownDelay = CooldownDelay.GetValue(lv),
            GlobalCooldown = GlobalCooldown.GetValue(lv),
            AttackRange = AttackRange.GetValue(lv),
            AttackRange2 = AttackRange2.GetValue(lv),
            AttackDamage = AttackDamage.GetValue(lv) * heroGrow,
            Duration = Duration.GetValue(lv),
            EffectPower = EffectPower.GetValue(lv),
            Special1 = Special1.GetValue(lv),
            DefaultAttack = DefaultAttack,
            Automatic = Automatic,
            FriendlyFire = FriendlyFire,
            WantsTarget = WantsTarget,
            TouchInput = TouchInput,
            RequiredTouchPhase = RequiredTouchPhase,
            TargetCategory = TargetCategory,
            DamageEffects = DamageEffects,
            UpgradeCost = UpgradeCostGold.GetIntValue(lv),
        };
    }

    // The spell's description for its popup: damage, range and cooldown at level 1, and what is
    // still lacking for the player.
    public string ToPopup(SessionPlayer player)
    {
        // Always level 1 with no hero bonus. Damage shows only when positive, range and cooldown
        // always show, and the requirements text comes last.
        SpellLevelConfig first = MakeLevel(1);
        var sb = new StringBuilder();
        if (first.AttackDamage > 0)
        {
            sb.AppendLine(Localization.Get("Damage") + " " + Mathf.RoundToInt(first.AttackDamage));
        }
        sb.AppendLine(Localization.Get("Range") + " " + first.AttackRange.ToString("0.#"));
        sb.AppendLine(Localization.Get("Cooldown") + " " + first.CooldownDelay.ToString("0.#"));
        sb.Append(Reqs.ToPopup(player));
        return sb.ToString();
    }
}
