// A hero's plain attack, paid with the hero's energy.
using UnityEngine;

public class HeroDefaultSpell : AttackSpell
{
    internal int GetNeededShotCountToKill(Attackable victim)
    {
        return Mathf.CeilToInt(Mathf.Max(0, victim.GetPredictedHP()) / Mathf.Max(1, GetDamage(victim)));
    }
}
