// A smoke cloud: the caster's side inside the blast radius takes less damage (Special1, the share
// kept off; half when unset) for Duration.
public class SmokeGrenadeSpell : GrenadeSpell
{
    protected override void DoAction()
    {
        var at = AimPoint();
        float power = config.Special1 > 0 ? config.Special1 : 0.5f;
        foreach (Attackable friend in The.Cells.GetFriends(player))
        {
            if (Attackable.IsAlive(friend) && UnityEngine.Vector3.Distance(friend.Position, at) <= config.EffectPower)
            {
                friend.AddBuff(new Buff(BuffType.Smoke, friend, config.Duration, power, player));
            }
        }
    }
}
