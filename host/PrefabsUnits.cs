// The match prefabs: "Monsters/<kind>" for every unit and hero kind, "Buildings/<kind>" for every
// building kind, and the match's own prefabs the code loads by name.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class HostTables
{
    /// <summary>
    /// Registers the match prefabs first, then one "Monsters/&lt;kind&gt;" and one
    /// "Buildings/&lt;kind&gt;" builder per enum value, each named after its kind.
    /// </summary>
    static void UnitPrefabs()
    {
        MatchPrefabs();
        foreach (MonsterKind kind in Enum.GetValues(typeof(MonsterKind)))
        {
            // A per-iteration copy, so each builder lambda keeps its own kind rather than sharing
            // the loop variable.
            MonsterKind k = kind;
            // None and MonsterCount are skipped, so no prefab exists under those two paths.
            if (k != MonsterKind.None && k != MonsterKind.MonsterCount)
                Prefab("Monsters/" + k, () => Obj(k.ToString(), (GameObject)null, C<Monster>(), Living, C<MobAnimator>(), C<Animator>(),
                    C<UnitPrefabConfig>(c =>
                    {
                        c.MonsterKind = k;
                        // Icon and face textures are looked up by the kind's name when the prefab
                        // is built; where none exists, Resources.Load leaves the field null.
                        c.Icon = Resources.Load<Texture2D>("Icons/" + k);
                        c.Face = Resources.Load<Texture2D>("Faces/" + k);
                    })));
        }
        foreach (BuildingKind kind in Enum.GetValues(typeof(BuildingKind)))
        {
            BuildingKind k = kind;
            // None is skipped because level scenes use BuildingKind.None to mark free building
            // places, not a building to load.
            if (k != BuildingKind.None)
                Prefab("Buildings/" + k, () => Obj(k.ToString(), (GameObject)null, C<Building>(), Living, C<MobAnimator>(),
                    C<BuildingPrefabConfig>(c => c.BuildingKind = k)));
        }
    }

    static void MatchPrefabs()
    {
        foreach (SpellKind kind in Enum.GetValues(typeof(SpellKind)))
        {
            SpellKind k = kind;
            if (k != SpellKind.None)
                Prefab("Spells/" + k, () => SpellPrefabConfig.Make(k).gameObject);
        }
        // Every DamageEffect value gets the same plain prefab; the builder does not use the effect
        // itself.
        foreach (DamageEffect effect in Enum.GetValues(typeof(DamageEffect)))
            Prefab("DamageEffects/" + effect, () => Obj("DamageEffect", (GameObject)null, C<DamageEffectPrefab>()));
        Prefab("FogOfWar", () => Obj("FogOfWar", (GameObject)null, C<MeshFilter>(), C<MeshRenderer>()));
        Prefab("PriceCost", () => Obj("PriceCost", (GameObject)null, C<UIPanel>(), go => Obj("Label", go, C<UILabel>(), C<TweenPosition>())));
        Prefab("AimPoint/AimPoint", () => Obj("AimPoint", (GameObject)null, C<Animation>()));
        Prefab("ui/TutorialArrowAbilities", () => Obj("TutorialArrowAbilities", (GameObject)null, C<UISprite>()));
        Prefab("ui/BackFade", () => Obj("BackFade", (GameObject)null, C<UISprite>(), C<BoxCollider>()));
        Prefab("ui/UIRoot", () => Obj("UIRoot", (GameObject)null, C<UIRoot>(), go => Obj("PanelCenter", go, C<UIPanel>())));
        // A speech cloud: its label, and the cloud mesh whose first 23 vertices it places.
        Prefab("DialogCloud/DialogCloud", () => Obj("DialogCloud", (GameObject)null, C<BoxCollider>(), C<SimpleDialog>(), C<MeshFilter>(f =>
            f.mesh = new Mesh { vertices = new Vector3[24], uv = new Vector2[24] }), C<DialogCloud>(d => d.uilabel = Add<UILabel>(Obj("Label", d)))));
    }

    // What units and buildings share: hit points, a place on the graph, a health bar, a network view.
    static readonly Action<GameObject> Living = go =>
    {
        // Add reuses a component already on the object instead of adding a second one; the
        // autoheal indicator is a child created inactive.
        Add<Attackable>(go, a => a.AutohealIndicator = Obj("AutohealIndicator", go, Off));
        Add<GraphTraveler>(go);
        Add<HealthBar>(go);
        Add<NetworkView>(go);
    };
}
