// A spell that deals damage: to its target, or to every target in its blast radius (EffectPower)
// around the aim point; fire spells (DamageEffect.Fire with a Duration) also set victims burning.
using System.Collections.Generic;
using UnityEngine;

public class AttackSpell : Spell
{
    /// <summary>
    /// Victims and the damage each takes. With no blast radius: the target alone, or, when there
    /// is no target, everything in attack range of the caster (flame thrower).
    /// </summary>
    internal List<KeyValuePair<Attackable, float>> GetVictims(Vector3 from, Vector3 at, Attackable victim)
    {
        var victims = new List<KeyValuePair<Attackable, float>>();
        float radius = config.EffectPower;
        if (radius <= 0 && victim != null)
        {
            if (CanBeTargeted(victim))
            {
                victims.Add(new KeyValuePair<Attackable, float>(victim, GetDamage(victim)));
            }
            return victims;
        }
        if (radius <= 0)
        {
            radius = config.AttackRange;
            at = from;
        }
        foreach (Attackable t in The.Cells.GetAllUnits())
        {
            if (CanBeTargeted(t) && Vector3.Distance(t.Position, at) <= radius)
            {
                victims.Add(new KeyValuePair<Attackable, float>(t, GetDamage(t)));
            }
        }
        return victims;
    }

    protected virtual Vector3 AimPoint()
    {
        if (aim.HasValue)
        {
            return aim.Value;
        }
        if (target != null)
        {
            return target.Position;
        }
        return caster != null ? caster.Position : Vector3.zero;
    }

    protected override void DoAction()
    {
        Vector3 from = caster != null ? caster.Position : AimPoint();
        foreach (var victim in GetVictims(from, AimPoint(), aim.HasValue ? null : target))
        {
            victim.Key.Hit(victim.Value, config.DamageEffects, caster, player);
            if ((config.DamageEffects & DamageEffect.Fire) != DamageEffect.None && config.Duration > 0)
            {
                victim.Key.AddBuff(new Buff(BuffType.Burning, victim.Key, config.Duration, config.Special1, player));
            }
        }
    }
}
