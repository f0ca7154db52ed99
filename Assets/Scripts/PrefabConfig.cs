// A scene's list of the prefabs it uses (units, buildings, popups, spells, damage effects, faces),
// handed to the PrefabLibrary; network games number the units and buildings from it.
using System.Collections.Generic;
using UnityEngine;

public class PrefabConfig : MonoBehaviour
{
    public List<UnitPrefabConfig> Monsters = new List<UnitPrefabConfig>();
    public List<UnitPrefabConfig> Monsters2D = new List<UnitPrefabConfig>();
    public List<BuildingPrefabConfig> Buildings = new List<BuildingPrefabConfig>();
    public List<SpellPrefabConfig> Spells = new List<SpellPrefabConfig>();
    public List<IngamePopup> Popups = new List<IngamePopup>();
    public List<DamageEffectPrefab> DamageEffects = new List<DamageEffectPrefab>();
    public List<Texture2D> Faces = new List<Texture2D>();
}
