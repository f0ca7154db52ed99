// A unit's or building's body at one level (made by UnitConfig.MakeLevel).
using System.Collections.Generic;
using UnityEngine;

public class UnitLevelConfig
{
    public int Level;
    public UnitCategory Category;
    public float MaxHP;
    public float Armor;
    public float HpRegenSpeed;
    public float AutoHealDelay;
    public float MaxEnergy;
    public float InitialEnergy;
    public float EnergyRegenSpeed;
    public float EnergyRegenDelay;
    public float EnergyMult;
    public float EnergyMaxMult;
    public bool EnergyRegenDependOnHp;
    public float Speed;
    public float VisionRange;
    public float AggroRangeFront;
    public float HalfWidth;
    public Vector3 HealthBarOffset;
    public DamageEffect DamageEffects;
    public Dictionary<ResourceType, float> DropChance;
    public Dictionary<ResourceType, float> DropPercent;
    public Dictionary<ResourceType, float> DropAbsolute;

    // The stats an info popup lists: a pattern with the localised name ({0} is the value) and the value.
    public List<KeyValuePair<string, string>> ToPopupList()
    {
        // Max HP always comes first, then Armor and Speed, each only if it is present.
        var list = new List<KeyValuePair<string, string>>();
        // HP is rounded to a whole number, so 120.6 shows as "121".
        list.Add(new KeyValuePair<string, string>(Localization.Get("MaxHp") + ": {0}", Mathf.RoundToInt(MaxHP).ToString()));
        // Rows for zero or negative values are left out, so a body with Speed 0 gets no speed row.
        if (Armor > 0)
        {
            // "0.#" keeps at most one decimal and drops a trailing zero, so 3 shows as "3" and
            // 1.26 as "1.3", with the current culture's decimal separator.
            list.Add(new KeyValuePair<string, string>(Localization.Get("Armor") + ": {0}", Armor.ToString("0.#")));
        }
        if (Speed > 0)
        {
            list.Add(new KeyValuePair<string, string>(Localization.Get("Speed") + ": {0}", Speed.ToString("0.#")));
        }
        return list;
    }
}
