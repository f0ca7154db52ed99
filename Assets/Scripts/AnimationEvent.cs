/*
 * Links animator callbacks inherited from MobAnimatorEmpty to the MobAnimatorAbstractEffect
 * components on the same GameObject. Each subclass overrides some of Casting, Shooting, WalkType
 * and Walking and turns them into SpellEffect calls, which play or stop every cached effect when
 * the spell passes the filter. The curve variants instead poll a float parameter on parent every
 * frame and fire once per cast when the value crosses limit.
 */
using UnityEngine;

public abstract class AnimationEvent : MobAnimatorEmpty
{
    private MobAnimatorAbstractEffect[] animationEffects;
    public SpellKind filter;

    public void Awake()
    {
        animationEffects = GetComponents<MobAnimatorAbstractEffect>();
    }

    /// <summary>
    /// A filter of None lets every spell through; any other filter passes only the matching spell.
    /// Play is skipped for effects whose parent object is inactive, but Stop reaches all of them.
    /// Nothing happens before Awake has cached the effects.
    /// </summary>
    protected void SpellEffect(SpellKind spell, bool active, Attackable target)
    {
        if (animationEffects == null)
        {
            return;
        }
        if (filter == SpellKind.None || filter == spell)
        {
            if (active)
            {
                foreach (var animationEffect in animationEffects)
                {
                    if (animationEffect.transform.parent == null || animationEffect.transform.parent.gameObject.activeInHierarchy)
                    {
                        animationEffect.Play(parent, target);
                    }
                }
            }
            else
            {
                foreach (var animationEffect in animationEffects)
                {
                    animationEffect.Stop(parent, target);
                }
            }
        }
    }
}

public class AnimationEventCast : AnimationEvent
{
    public override void Casting(SpellKind spell, bool isShooting)
    {
        SpellEffect(spell, isShooting, null);
    }
}

class AnimationEventCastIfWalkTypeIsNot : AnimationEvent
{
    public SpellKind walkingType;
    private SpellKind currentWalkType;

    public override void WalkType(SpellKind spell)
    {
        currentWalkType = spell;
        base.WalkType(spell);
    }

    /// <summary>
    /// While the recorded walk type equals walkingType, cast callbacks are ignored, so effects
    /// neither start nor stop.
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        if (currentWalkType != walkingType)
        {
            SpellEffect(spell, isShooting, null);
        }
    }
}

public class AnimationEventCastOnOnly : AnimationEvent
{
    /// <summary>
    /// Only the start of a cast plays the effects. The false callback is dropped, so this callback
    /// never stops them.
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        if (isShooting)
        {
            SpellEffect(spell, isShooting, null);
        }
    }
}

class AnimationEventCastToShot : AnimationEvent 
{
    /// <summary>
    /// Effects start when the cast begins; after that the Shooting callback, which carries the
    /// target, plays or stops them.
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        if (isShooting)
        {
            SpellEffect(spell, isShooting, null);
        }
    }

    public override void Shooting(SpellKind spell, bool isShooting, Attackable target)
    {
        SpellEffect(spell, isShooting, target);
    }
}

public class AnimationEventCurve : AnimationEvent
{
    public string eventName;
    public float limit;
    private bool received;
    private SpellKind lastSpell;

    private void Start()
    {
        if (eventName == string.Empty)
        {
            throw new System.Exception("EventName not set on " + name);
        }
    }

    /// <summary>
    /// A cast start with isShooting true rearms the latch, so Update polls the curve again.
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        base.Casting(spell, isShooting);
        this.lastSpell = spell;
        if (isShooting)
        {
            received = false;
        }
    }

    /// <summary>
    /// Until the latch is set, every frame at or below limit stops the effects, and the first frame
    /// above it plays them once. Example with limit 0.5: a value of 0.2 stops the effects; then 0.6
    /// plays them and polling pauses until the next cast start. Before any cast, received is false,
    /// so polling runs with lastSpell at its default value.
    /// </summary>
    private void Update()
    {
        if (!received)
        {
            var eventValue = parent.GetFloat(eventName);
            if (eventValue > limit)
            {
                SpellEffect(lastSpell, true, null);
                received = true;
            }
            else
            {
                SpellEffect(lastSpell, false, null);
            }
        }
    }
}

class AnimationEventCurveReversed : AnimationEvent
{
    public string eventName = string.Empty;
    public string animationName = string.Empty;
    public float limit;
    private bool received;
    private SpellKind lastSpell;

    private void Start()
    {
        if (eventName == string.Empty)
        {
            throw new System.Exception("EventName not set on " + name);
        }
    }

    public override void Casting(SpellKind spell, bool isShooting)
    {
        base.Casting(spell, isShooting);
        this.lastSpell = spell;
        if (isShooting)
        {
            received = false;
        }
    }

    /// <summary>
    /// Works like AnimationEventCurve in reverse: it fires when the value drops to limit or below,
    /// but only while the animator's current state hash matches animationName. A null parent skips
    /// polling.
    /// </summary>
    private void Update()
    {
        if (!received && parent != null)
        {
            var eventValue = parent.GetFloat(eventName);
            if (eventValue <= limit && parent.CurrentState == Animator.StringToHash(animationName))
            {
                SpellEffect(lastSpell, true, null);
                received = true;
            }
            else
            {
                SpellEffect(lastSpell, false, null);
            }
        }
    }
}

public class AnimationEventShot : AnimationEvent
{
    public override void Shooting(SpellKind spell, bool isShooting, Attackable target)
    {
        SpellEffect(spell, isShooting, target);
    }
}

public class AnimationEventWalk : AnimationEvent
{
    public SpellKind walkFilter;
    private SpellKind currentWalk;
    public override void WalkType(SpellKind spell)
    {
        currentWalk = spell;
    }

    /// <summary>
    /// When walkFilter allows it, plays or stops the effect for the recorded walk type, then passes
    /// the value on to the base setter.
    /// </summary>
    public override bool Walking
    {
        set
        {
            if ((walkFilter == SpellKind.None) || (walkFilter == currentWalk))
            {
                SpellEffect(currentWalk, value, null);
            }
            base.Walking = value;
        }
    }
}
