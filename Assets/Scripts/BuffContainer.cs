// The buffs on one unit: ticks them, drops them when they run out, and lets them change the
// damage the unit takes.
using System.Collections.Generic;

public class BuffContainer
{
    private readonly List<Buff> buffs = new List<Buff>();

    public void Add(Buff buff)
    {
        buffs.Add(buff);
    }

    public void RemoveBuff(Buff buff)
    {
        buffs.Remove(buff);
    }

    public bool HasBuff(BuffType type)
    {
        foreach (Buff buff in buffs)
        {
            if (buff.Type == type && !buff.IsExpired)
            {
                return true;
            }
        }
        return false;
    }

    public void Update()
    {
        buffs.RemoveAll(b => b.IsExpired);
        foreach (Buff buff in buffs.ToArray())
        {
            buff.Update();
        }
    }

    /// <summary>The owner hit someone: that gives it away, so its smoke is gone.</summary>
    public void OnAttack()
    {
        buffs.RemoveAll(b => b.IsExpired || b.Type == BuffType.Smoke);
    }

    public float OnAttacked(float damage)
    {
        foreach (Buff buff in buffs)
        {
            if (!buff.IsExpired)
            {
                damage = buff.OnAttacked(damage);
            }
        }
        return damage;
    }
}
