// Drives a unit's animation: walking, casting, shooting and dying set the parameters of its
// Animator and are passed on to the listening effects (MobAnimatorEmpty) on its children.
using System.Collections.Generic;
using UnityEngine;

public class MobAnimator : MonoBehaviour
{
    /// <summary>
    /// Set on each child listener by the unit's Listeners when that unit first collects them.
    /// </summary>
    protected MobAnimator parent;
    private Animator animator;
    /// <summary>
    /// Filled lazily by Listeners on the unit's own animator. A listener's list stays empty, so
    /// passing a call on from a listener reaches nobody.
    /// </summary>
    private readonly List<MobAnimatorEmpty> listeners = new List<MobAnimatorEmpty>();
    private bool walking;

    public int CurrentState { get; private set; }

    public virtual bool Walking
    {
        get
        {
            return walking;
        }
        set
        {
            walking = value;
            Set("Walk", value);
            foreach (MobAnimatorEmpty l in Listeners())
                l.Walking = value;
        }
    }

    public virtual void WalkType(SpellKind spell)
    {
        foreach (MobAnimatorEmpty l in Listeners())
            l.WalkType(spell);
    }

    public virtual void Casting(SpellKind spell, bool isShooting)
    {
        Set("Cast", isShooting);
        foreach (MobAnimatorEmpty l in Listeners())
            l.Casting(spell, isShooting);
    }

    public virtual void Shooting(SpellKind spell, bool isShooting, Attackable target = null)
    {
        Set("Shoot", isShooting);
        foreach (MobAnimatorEmpty l in Listeners())
            l.Shooting(spell, isShooting, target);
    }

    public bool Death
    {
        set { Set("Death", value); }
    }

    public float GetFloat(string name)
    {
        return animator != null ? animator.GetFloat(name) : 0f;
    }

    private void Set(string state, bool on)
    {
        // A listener has no Animator to drive, and its CurrentState is left unchanged; only the
        // unit's own animator sets parameters.
        if (this is MobAnimatorEmpty)
            return;
        if (animator == null)
            animator = GetComponent<Animator>();
        if (animator != null)
            animator.SetBool(state, on);
        // Turning a state on records that state's hash. Turning one off falls back to Walk or
        // Idle. For example, Set("Shoot", false) while walking records "Walk". The Walking setter
        // stores walking before calling Set, so Walking = false records "Idle".
        CurrentState = Animator.StringToHash(on ? state : (walking ? "Walk" : "Idle"));
    }

    private List<MobAnimatorEmpty> Listeners()
    {
        if (this is MobAnimatorEmpty)
            return listeners;
        // The search runs again on every call while the list is empty, so a unit whose children
        // hold no listeners searches each time.
        if (listeners.Count == 0)
        {
            // The true argument includes inactive children, so effects that are switched off still
            // get the calls.
            foreach (MobAnimatorEmpty l in GetComponentsInChildren<MobAnimatorEmpty>(true))
            {
                l.parent = this;
                listeners.Add(l);
            }
        }
        return listeners;
    }
}
