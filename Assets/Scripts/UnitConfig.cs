// A unit's or building's body at level 1 and how it grows: hit points, armour, energy, speed,
// sight, size and what it drops. MakeLevel gives its values at a level.
using System.Collections.Generic;
using UnityEngine;

public class UnitConfig
{
    public Race Race;
    public UnitCategory Category = UnitCategory.Ground;
    public float MaxHP = 100;
    /// <summary>
    /// Share of the level-1 MaxHP added for each level after the first.
    /// </summary>
    public float HpGrowth = 0.1f;
    public float Armor;
    public float AutoHealSpeed;
    public float AutoHealDelay = 5;
    public float MaxEnergy;
    public float InitialEnergy;
    public float EnergyRegenSpeed;
    public float EnergyRegenDelay = 1;
    public float EnergyMult = 1;
    public float EnergyMaxMult = 1;
    public bool EnergyRegenDependOnHp;
    public float Speed = 2;
    public float VisionRange = 12;
    public float AggroRangeFront = 8;
    public float HalfWidth = 0.5f;
    public Vector3 HealthBarOffset = new Vector3(0, 2, 0);
    public DamageEffect DamageEffects = DamageEffect.Blood;
    /// <summary>
    /// Drop tables may be null; they are passed on as they are.
    /// </summary>
    public Dictionary<ResourceType, float> DropChance;
    public Dictionary<ResourceType, float> DropPercent;
    public Dictionary<ResourceType, float> DropAbsolute;

    /// <summary>
    /// A shallow copy: the three drop dictionaries stay shared with the original, so changing one
    /// through the clone changes both.
    /// </summary>
    public UnitConfig Clone()
    {
        return (UnitConfig)MemberwiseClone();
    }

    public UnitLevelConfig MakeLevel(int level)
    {
        // Levels below 1 count as 1. With MaxHP 100 and HpGrowth 0.1, level 5 gives a grow of 1.4
        // and 140 hit points. Every other value is copied unchanged, and Level keeps the raw
        // argument.
        float grow = 1 + HpGrowth * (Mathf.Max(1, level) - 1);
        // The drop dictionaries are handed over by reference, so the level config shares them with
        // this config.
        return new UnitLevelConfig
        {
            Level = level,
            Category = Category,
            MaxHP = MaxHP * grow,
            Armor = Armor,
            HpRegenSpeed = AutoHealSpeed,
            AutoHealDelay = AutoHealDelay,
            MaxEnergy = MaxEnergy,
            InitialEnergy = InitialEnergy,
            EnergyRegenSpeed = EnergyRegenSpeed,
            EnergyRegenDelay = EnergyRegenDelay,
            EnergyMult = EnergyMult,
            EnergyMaxMult = EnergyMaxMult,
            EnergyRegenDependOnHp = EnergyRegenDependOnHp,
            Speed = Speed,
            VisionRange = VisionRange,
            AggroRangeFront = AggroRangeFront,
            HalfWidth = HalfWidth,
            HealthBarOffset = HealthBarOffset,
            DamageEffects = DamageEffects,
            DropChance = DropChance,
            DropPercent = DropPercent,
            DropAbsolute = DropAbsolute,
        };
    }
}
