// A thrown spell: aimed at a point (touch, AimAt or AimAtRaw), it hits everything in its blast
// radius (EffectPower) around that point.
using UnityEngine;

public class GrenadeSpell : AttackSpell
{
    /// <summary>Aims at the victim's place; false when it may not be hit or is out of range.</summary>
    internal bool AimAt(Attackable victim, bool debugAI = false)
    {
        if (!CanBeTargeted(victim) || !IsInRange(victim))
        {
            return false;
        }
        aim = victim.Position;
        if (debugAI)
        {
            Debug.Log(name + " aims at " + victim);
        }
        return true;
    }

    internal void AimAtRaw(Vector3 position, int throws, bool debugAI)
    {
        aim = position;
        if (debugAI)
        {
            Debug.Log(name + " aims at " + position + " x" + throws);
        }
    }

    protected override void DoAction()
    {
        Vector3 at = AimPoint();
        foreach (var victim in GetVictims(at, at, null))
        {
            victim.Key.Hit(victim.Value, config.DamageEffects, caster, player);
        }
    }
}
