// Finds the prefabs of the game by kind: first in the prefab configs the scenes hand in, then (when
// asked to) among the engine's registered prefabs: "Monsters/<kind>", "Buildings/<kind>",
// "Spells/<kind>", "Popups/<type>", "DamageEffects/<effect>", "Faces/<name>".
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The tables are static, so entries outlive scenes until Purge; a later Add replaces an earlier
/// entry with the same key.
/// </summary>
public static class PrefabLibrary
{
    /// <summary>
    /// Monsters and Monsters2D fill this one table by MonsterKind, so within a config a 2D entry
    /// replaces a 3D one of the same kind.
    /// </summary>
    private static readonly Dictionary<MonsterKind, UnitPrefabConfig> monsters = new Dictionary<MonsterKind, UnitPrefabConfig>();
    private static readonly Dictionary<BuildingKind, BuildingPrefabConfig> buildings = new Dictionary<BuildingKind, BuildingPrefabConfig>();
    private static readonly Dictionary<SpellKind, SpellPrefabConfig> spells = new Dictionary<SpellKind, SpellPrefabConfig>();
    private static readonly Dictionary<Type, IngamePopup> popups = new Dictionary<Type, IngamePopup>();
    private static readonly Dictionary<DamageEffect, DamageEffectPrefab> damageEffects = new Dictionary<DamageEffect, DamageEffectPrefab>();
    private static readonly Dictionary<string, Texture2D> faces = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Paths whose Resources.Load came back empty, so Find does not try them again; only Purge
    /// clears it.
    /// </summary>
    private static readonly HashSet<string> missing = new HashSet<string>();

    public static void Add(PrefabConfigList list, List<PrefabConfig> configs)
    {
        // The list's configs go in before the loose ones, so a loose config wins where both give
        // the same key.
        if (list != null)
            Add(list.PrefabConfigs);
        Add(configs);
    }

    public static void Add(List<PrefabConfig> configs)
    {
        if (configs == null)
            return;
        foreach (PrefabConfig c in configs)
        {
            if (c == null)
                continue;
            foreach (UnitPrefabConfig m in c.Monsters)
                monsters[m.MonsterKind] = m;
            foreach (UnitPrefabConfig m in c.Monsters2D)
                monsters[m.MonsterKind] = m;
            foreach (BuildingPrefabConfig b in c.Buildings)
                buildings[b.BuildingKind] = b;
            foreach (SpellPrefabConfig s in c.Spells)
            {
                SpellKind kind;
                // Spells are keyed by parsing the asset's name as a SpellKind; a name that does
                // not parse is skipped.
                if (Enum.TryParse(s.name, out kind))
                    spells[kind] = s;
            }
            // Keyed by runtime type, so a popup is found by its own subclass; a later popup of the
            // same type replaces the earlier one.
            foreach (IngamePopup p in c.Popups)
                popups[p.GetType()] = p;
            foreach (DamageEffectPrefab d in c.DamageEffects)
            {
                DamageEffect effect;
                if (Enum.TryParse(d.name, out effect))
                    damageEffects[effect] = d;
            }
            foreach (Texture2D f in c.Faces)
                faces[f.name] = f;
        }
    }

    /// <summary>
    /// Returns the table's entry if there is one, else null when loading is off or the path failed
    /// before, else loads it and records the hit in the table or the path in missing.
    /// </summary>
    private static T Find<K, T>(Dictionary<K, T> table, K key, string path, bool load) where T : Object
    {
        T found;
        // UnityEngine.Object's comparison counts a destroyed object as null, so an entry destroyed
        // with its scene is looked up again.
        if (table.TryGetValue(key, out found) && found != null)
            return found;
        if (!load || missing.Contains(path))
            return null;
        found = Resources.Load(path, typeof(T)) as T;
        if (found != null)
            table[key] = found;
        else
            missing.Add(path);
        return found;
    }

    public static UnitPrefabConfig GetMonsterPrefabConfig(MonsterKind kind, bool create = true)
    {
        // The path is the enum name after the folder: a kind named X loads "Monsters/X", but only
        // when create is true.
        return Find(monsters, kind, "Monsters/" + kind, create);
    }

    public static BuildingPrefabConfig GetBuildingPrefabConfig(BuildingKind kind, bool create = true)
    {
        return Find(buildings, kind, "Buildings/" + kind, create);
    }

    public static SpellPrefabConfig GetSpellPrefabConfig(SpellKind kind, bool create = true)
    {
        return Find(spells, kind, "Spells/" + kind, create);
    }

    public static SpellConfig GetSpellConfig(SpellKind kind)
    {
        return SpellsSetup.GetSpellConfig(kind);
    }

    public static IngamePopup GetPopup(Type type, bool logMissing = true)
    {
        // Popups always try to load; the error log can be turned off for popups that may be
        // absent.
        IngamePopup popup = Find(popups, type, "Popups/" + type.Name, true);
        if (popup == null && logMissing)
            Debug.LogError("No popup prefab for " + type.Name);
        return popup;
    }

    // A damage effect with no prefab of its own gets a bare one (it still marks the hits).
    public static DamageEffectPrefab GetDamageEffectPrefab(DamageEffect effect)
    {
        DamageEffectPrefab prefab = Find(damageEffects, effect, "DamageEffects/" + effect, true);
        if (prefab == null)
        {
            GameObject go = new GameObject(effect.ToString());
            go.SetActive(false);
            prefab = go.AddComponent<DamageEffectPrefab>();
            // Cached here, so every later call gets this same object instead of making another.
            damageEffects[effect] = prefab;
        }
        return prefab;
    }

    public static Texture2D GetFace(string name)
    {
        return Find(faces, name, "Faces/" + name, true);
    }

    // Forgets every entry: later lookups load from the registered prefabs again.
    public static void Purge()
    {
        monsters.Clear();
        buildings.Clear();
        spells.Clear();
        popups.Clear();
        damageEffects.Clear();
        faces.Clear();
        // Clearing missing too lets paths that failed before be loaded again.
        missing.Clear();
    }
}
