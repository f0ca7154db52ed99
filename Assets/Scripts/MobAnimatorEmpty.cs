// A listener on a unit's MobAnimator with no animation of its own: it hears the unit's walking,
// casting and shooting (parent is the unit's animator). AnimationEvent builds on it.
public class MobAnimatorEmpty : MobAnimator
{
}
