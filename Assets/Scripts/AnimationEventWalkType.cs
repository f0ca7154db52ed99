/// <summary>
/// Passes a walk-type spell to SpellEffect as enabled when it matches the filter, otherwise
/// disables the last matching spell.
/// </summary>
public class AnimationEventWalkType : AnimationEvent
{
	private SpellKind emittingSpell;
	
	public AnimationEventWalkType() : base()
	{
	}
	
	public override void WalkType(SpellKind spell)
	{
		if (filter == SpellKind.None || filter == spell)
		{
			emittingSpell = spell;
			base.SpellEffect(spell, true, null);
		}
		else
		{
			base.SpellEffect(emittingSpell, false, null);
		}
	}
}
