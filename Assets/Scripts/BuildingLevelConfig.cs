// A building kind at one level (made by BuildingConfig.MakeLevel).
using System.Collections.Generic;

/// <summary>
/// Holds the values of one building level and lists them as label-value rows for its popup.
/// </summary>
public class BuildingLevelConfig
{
    public int Level;
    public UnitLevelConfig UnitLevelConfig;
    public List<SpellConfig> SpellConfig;
    public int ResearchUnlockCost;
    public GameResources Income;
    public float IncomePeriod;

    public List<KeyValuePair<string, string>> ToPopup()
    {
        var list = new List<KeyValuePair<string, string>>();
        // Each row pairs a localised label with a {0} slot and the value that fills it: the level
        // first, then one "+amount" row per income resource.
        list.Add(new KeyValuePair<string, string>(Localization.Get("Level") + ": {0}", Level.ToString()));
        foreach (KeyValuePair<ResourceType, int> r in Income)
        {
            list.Add(new KeyValuePair<string, string>(Localization.Get(r.Key.ToString()) + ": {0}", "+" + r.Value));
        }
        return list;
    }
}
