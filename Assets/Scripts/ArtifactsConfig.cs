// An item kind: where it is worn, what it adds to the hero's skills and spells (by item level), its
// prices, wear, upgrade chances and shop levels, and which enemies drop it.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ArtifactsConfig
{
    public string Icon;
    public Race Race;
    public ArtifactSlot Slot;
    public bool Obsolete;
    public bool CanSell;
    public int MaxArtifactLevel = 10;
    public float? ExpireSeconds;
    public Action<Artifact> OnCollectCallback;
    public lfloat BuyPriceGold = new lfloat(1000, 1000);
    public lfloat SellPriceGold;
    public lfloat UpgradeCostGold;
    public lfloat RepairCostRubies = new lfloat(5, 2);
    public lfloat UpgradeProbability = new lfloat(0.9f, -0.08f);
    public float DurabilityLifeTime = 1800;
    public lfloat RandomWeight = new lfloat();
    public lfloat ShopArtifactLevelMin = new lfloat(1, 1f / 6);
    public lfloat ShopArtifactLevelMax = new lfloat(2, 0.25f);
    public Dictionary<SkillKind, lfloat> AddSkills = new Dictionary<SkillKind, lfloat>();
    public Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>> SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>();
    public Dictionary<MonsterKind, lfloat> MonsterDrop = new Dictionary<MonsterKind, lfloat>();

    // Rounded down to a multiple of 10, as Artifact.GetBuyPrice does.
    public int GetArtifactBuyPrice(int level)
    {
        return Mathf.FloorToInt(BuyPriceGold.GetValue(level) / 10) * 10;
    }

    // What the item gives at a level: one line a skill or spell value, e.g. "Armor +8".
    public string ArtifactDescription(ArtifactKind kind, int level, SessionPlayer player)
    {
        var sb = new StringBuilder();
        foreach (KeyValuePair<SkillKind, lfloat> skill in AddSkills)
        {
            sb.AppendLine(Localization.Get(skill.Key.ToString()) + " " + Signed(skill.Value.GetValue(level)));
        }
        foreach (KeyValuePair<SpellKind, Dictionary<SpellParamKind, lfloat>> spell in SpellParams)
        {
            foreach (KeyValuePair<SpellParamKind, lfloat> param in spell.Value)
            {
                sb.AppendLine(Localization.Get(spell.Key.ToString()) + ": " + Localization.Get(param.Key.ToString()) + " " + Signed(param.Value.GetValue(level)));
            }
        }
        return sb.ToString().TrimEnd();
    }

    private static string Signed(float value)
    {
        return (value >= 0 ? "+" : string.Empty) + value.ToString("0.##");
    }
}
