// A spell at one level, as cast: plain values made by SpellConfig.MakeLevel.
using UnityEngine;

public class SpellLevelConfig
{
    public SpellKind SpellKind;
    public int Level;
    public SpellConfig OriginalConfig;
    public GameResources CastCost;
    public float CastTime;
    public float CooldownDelay;
    public float GlobalCooldown;
    public float AttackRange;
    public float AttackRange2;
    public float AttackDamage;
    public float Duration;
    public float EffectPower;
    public float Special1;
    public bool DefaultAttack;
    public bool Automatic;
    public bool FriendlyFire;
    public bool WantsTarget;
    public TouchInputKind TouchInput;
    public TouchPhase RequiredTouchPhase;
    public UnitCategory TargetCategory;
    public DamageEffect DamageEffects;
    public int UpgradeCost;

    // The damage done to the target: the attack less the target's armour, at least 1.
    public float GetDamage(Attackable target)
    {
        return Mathf.Max(1f, AttackDamage - target.GetArmor());
    }
}
