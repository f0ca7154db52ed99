// A timed effect on a unit: Burning hurts it Power hit points a second, Smoke keeps Power (a
// share) of each hit off it.
using UnityEngine;

public class Buff
{
    public readonly BuffType Type;
    public readonly float Power;
    private readonly Attackable owner;
    private readonly PlayerClass source;
    private readonly float endTime;

    internal Buff(BuffType type, Attackable owner, float duration, float power, PlayerClass source)
    {
        Type = type;
        this.owner = owner;
        Power = power;
        this.source = source;
        endTime = Time.time + duration;
    }

    public bool IsExpired
    {
        get { return Time.time >= endTime || !Attackable.IsAlive(owner); }
    }

    internal void Update()
    {
        if (Type == BuffType.Burning && Power > 0)
        {
            owner.Hit(Power * Time.deltaTime, DamageEffect.Fire, null, source);
        }
    }

    internal float OnAttacked(float damage)
    {
        return Type == BuffType.Smoke ? damage * (1 - Mathf.Clamp01(Power)) : damage;
    }
}
