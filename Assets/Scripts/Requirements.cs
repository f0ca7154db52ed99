// What must be researched (at least to a level) before a unit, building or spell can be unlocked.
using System.Collections.Generic;
using System.Text;

public class Requirements
{
    public Dictionary<BuildingKind, int> Buildings = new Dictionary<BuildingKind, int>();
    public Dictionary<MonsterKind, int> Monsters = new Dictionary<MonsterKind, int>();
    public Dictionary<SpellKind, int> Spells = new Dictionary<SpellKind, int>();

    public bool Fits(SessionPlayer player)
    {
        return LackingList(player).Count == 0;
    }

    // Whether any one requirement is met (or there is none): the "missing any" case of the popups.
    public bool FitsAtLeastOne(SessionPlayer player)
    {
        int count = Buildings.Count + Monsters.Count + Spells.Count;
        return count == 0 || LackingList(player).Count < count;
    }

    // The requirements the player does not meet, one "kind level" a line.
    public string Lacking(SessionPlayer player)
    {
        return string.Join("\n", LackingLines(player).ToArray());
    }

    // The lacking requirements as kind and level.
    private List<KeyValuePair<string, int>> LackingList(SessionPlayer player)
    {
        var list = new List<KeyValuePair<string, int>>();
        foreach (KeyValuePair<BuildingKind, int> r in Buildings)
        {
            if (player.GetBuildingUnlockedLevel(r.Key) < r.Value)
            {
                list.Add(new KeyValuePair<string, int>(r.Key.ToString(), r.Value));
            }
        }
        foreach (KeyValuePair<MonsterKind, int> r in Monsters)
        {
            if (player.GetMonsterLevel(r.Key) < r.Value)
            {
                list.Add(new KeyValuePair<string, int>(r.Key.ToString(), r.Value));
            }
        }
        foreach (KeyValuePair<SpellKind, int> r in Spells)
        {
            if (player.GetSpellLevel(r.Key) < r.Value)
            {
                list.Add(new KeyValuePair<string, int>(r.Key.ToString(), r.Value));
            }
        }
        return list;
    }

    private List<string> LackingLines(SessionPlayer player)
    {
        var lines = new List<string>();
        foreach (KeyValuePair<string, int> r in LackingList(player))
        {
            lines.Add(Localization.Get(r.Key) + " " + r.Value);
        }
        return lines;
    }

    // Tells the player what is missing, with each kind's localised name (nothing when nothing is).
    public void PopupLacking(SessionPlayer player)
    {
        string text = ToPopup(player);
        if (text.Length > 0)
        {
            Session.ShowMessageBox(text);
        }
    }

    // Whether reaching this level of the kind is one of these requirements.
    public bool IsAffectedByGeneric(SomeKind kind, int level)
    {
        int needed;
        if (kind.buildingKind != BuildingKind.None)
        {
            return Buildings.TryGetValue(kind.buildingKind, out needed) && needed == level;
        }
        if (kind.monsterKind != MonsterKind.None)
        {
            return Monsters.TryGetValue(kind.monsterKind, out needed) && needed == level;
        }
        return Spells.TryGetValue(kind.spellKind, out needed) && needed == level;
    }

    // The lacking requirements for a popup ("Requires:" and one localised line each); empty when
    // everything is met.
    public string ToPopup(SessionPlayer player)
    {
        List<string> lines = LackingLines(player);
        return lines.Count == 0 ? string.Empty : Localization.Get("RequirementsAll") + "\n" + string.Join("\n", lines.ToArray());
    }
}
