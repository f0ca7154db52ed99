// Heals a friendly unit (or the caster) by AttackDamage hit points.
public class Healing : Spell
{
    /// <summary>Set once the local player has healed (the tutorial hint stops).</summary>
    public static bool wereUsed;

    protected override bool TargetsFriends
    {
        get { return true; }
    }

    public override bool CanBeTargeted(Attackable t)
    {
        return base.CanBeTargeted(t) && t.IsDamaged();
    }

    protected override void DoAction()
    {
        Attackable patient = Attackable.IsAlive(target) ? target : caster;
        if (Attackable.IsAlive(patient))
        {
            patient.AddHP(config.AttackDamage);
        }
        if (player != null && player == The.Players.Local)
        {
            wereUsed = true;
        }
    }
}
