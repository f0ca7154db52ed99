// The prefab of a spell: carries the Spell component of the spell's kind (and its effects' art).
using UnityEngine;

public class SpellPrefabConfig : MonoBehaviour
{
    /// <summary>A bare spell prefab for a kind: the component that does that kind's action.</summary>
    public static SpellPrefabConfig Make(SpellKind kind)
    {
        var go = new GameObject(kind.ToString());
        switch (kind)
        {
            case SpellKind.SteamShot:
            case SpellKind.Lightning:
            case SpellKind.AlienShot:
                go.AddComponent<HeroDefaultSpell>();
                break;
            case SpellKind.Grenade:
            case SpellKind.CallTheBomb:
            case SpellKind.Blizzard:
            case SpellKind.VolcanoEruption:
            case SpellKind.Tornado:
            case SpellKind.Earthquake:
            case SpellKind.FrostBomb:
            case SpellKind.IceFirestorm:
                go.AddComponent<GrenadeSpell>();
                break;
            case SpellKind.SmokeGrenade:
                go.AddComponent<SmokeGrenadeSpell>();
                break;
            case SpellKind.Healing:
                go.AddComponent<Healing>();
                break;
            case SpellKind.BuildUnit:
                go.AddComponent<UnitBuildSpell>();
                break;
            case SpellKind.JetPack:
            case SpellKind.SteamReload:
            case SpellKind.Follow:
                go.AddComponent<Spell>();
                break;
            default:
                go.AddComponent<AttackSpell>();
                break;
        }
        return go.AddComponent<SpellPrefabConfig>();
    }
}
