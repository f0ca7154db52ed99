/*
 * Base class for monster AI scripts. Subclasses implement RunAI; the shared helpers choose a spell
 * to cast at a target and find the best target for a spell. TryCastSpells passes each spell to
 * TryCastSpell and returns a CastResult that says a cast is under way or why the default attack
 * could not fire. ManualAwake clears monster, attackable and SpellContainer, so they must be
 * assigned before the helpers that read them run.
 */
using UnityEngine;

public abstract class AbstractAI : Script
{
    internal Monster monster;

    internal SpellContainer SpellContainer;

    internal bool AllowMove;

    internal bool AiRunning;

    internal Attackable attackable;

    public abstract void RunAI();

    protected enum CastResult
    {
        None = 0,
        NotInRange = 1,
        NotInAngle = 2,
        Casting = 3
    }

    public virtual void ManualAwake()
    {
        monster = null;
        attackable = null;
        SpellContainer = null;
        AllowMove = true;
        AiRunning = false;
    }

    public virtual void ManualStart(bool isIdle)
    {
        
    }

    /// <summary>
    /// castingSpell stays DefaultSpell unless some spell starts casting. A dead target cancels
    /// casting: the result is None if TryCancelSpells succeeds and Casting if the current cast
    /// could not be cancelled. Spells are tried in allSpells order and the first successful cast
    /// wins. Both flags start true, so if no default-attack spell can target this target the result
    /// is None, not NotInRange.
    /// </summary>
    protected CastResult TryCastSpells(Attackable target, out Spell castingSpell)
    {
        castingSpell = SpellContainer.DefaultSpell;

        if (!target.IsAlive())
        {
            if (SpellContainer.TryCancelSpells())
            {
                return CastResult.None;
            }
            return CastResult.Casting;
        }

        if (SpellContainer.IsCasting())
        {
            return CastResult.Casting;
        }

        var inRangeAuto = true;
        var inAngleAuto = true;

        foreach (var spell in SpellContainer.allSpells)
        {
            if (TryCastSpell(target, spell, ref inAngleAuto, ref inRangeAuto))
            {
                castingSpell = spell;
                return CastResult.Casting;
            }
        }

        // Range is reported before angle, so a default attack that is both out of range and out of
        // angle gives NotInRange.
        if (!inRangeAuto)
        {
            return CastResult.NotInRange;
        }

        if (!inAngleAuto)
        {
            return CastResult.NotInAngle;
        }

        return CastResult.None;

    }

    /// <summary>
    /// Returns true only when Cast succeeds. A refused Cast is logged and returns false, so the
    /// caller moves on to the next spell. The ref flags are overwritten only by a default-attack
    /// spell that can target this target, and they keep its range and angle results even when
    /// CanCast fails.
    /// </summary>
    protected bool TryCastSpell(Attackable target, Spell spell, ref bool inAngleAuto, ref bool inRangeAuto)
    {
        var spellCasted = false;

        if (spell.CanBeTargeted(target))
        {
            var inRange = spell.IsInRangeAndVision(target, 1.0f);
            var inAngle = spell.IsInAngle(target.transform);

            if (inRange && inAngle && spell.CanCast(false))
            {
                if (!spell.Cast(target, assureInRange: true, assureCanReach: false))
                {
                    Debug.LogError(monster.name + " CANNOT CAST " + spell.name);
                }
                else
                {
                    spellCasted = true;
                }
            }

            if (spell.config.DefaultAttack)
            {
                inRangeAuto = inRange;
                inAngleAuto = inAngle;
            }
        }

        return spellCasted;
    }

    /// <summary>
    /// Returns null when no candidate passes. FriendlyFire spells scan attackables of every player
    /// around attackable.Position; other spells scan only enemies of attackable.
    /// </summary>
    public Attackable SearchTarget(Spell spell, bool assureAngle = false)
    {
        Attackable target = null;
        if (spell.config.FriendlyFire)
        {
            foreach (var otherMob in The.Cells.GetAttackablesInRangeAllPlayers(attackable.Position, spell.config.AttackRange, spell.config.AttackRange))
            {
                target = CheckVictimForSpell(spell, assureAngle, target, otherMob);
            }
        }
        else
        {
            foreach (var otherMob in The.Cells.GetEnemiesInRange(attackable, spell.config.AttackRange))
            {
                target = CheckVictimForSpell(spell, assureAngle, target, otherMob);
            }
        }
        return target;
    }

    /// <summary>
    /// otherMob replaces the running best only if it is targetable, in range and vision, and in
    /// angle when required, and either no target is held yet or IsBetterTarget rates it higher.
    /// </summary>
    private static Attackable CheckVictimForSpell(Spell spell, bool assureAngle, Attackable target, Attackable otherMob)
    {
        if (spell.CanBeTargeted(otherMob) && spell.IsInRangeAndVision(otherMob, 1.0f))
        {
            if (!assureAngle || spell.IsInAngle(otherMob.transform))
            {
                if (target == null || spell.IsBetterTarget(otherMob, target))
                {
                    target = otherMob;
                }
            }
        }
        return target;
    }

    internal bool IsAlive()
    {
        return attackable.IsAlive();
    }

    public virtual bool IsIdle() { return false; }

    public virtual void OnHit(float damage) { }

    /// <summary>
    /// Does nothing unless AiRunning is set. Otherwise it disables the component, stops movement
    /// and look-at when a monster is bound, and clears AiRunning through StopAI.
    /// </summary>
    public void Disable()
    {
        if (AiRunning)
        {
            enabled = false;

            if (monster != null)
            {
                monster.StopMove();
                monster.StopLookAt();
            }
            StopAI();
        }
    }

    public void Enable()
    {
        if (attackable.IsAlive())
        {
            enabled = true;
            RunAI();
        }
    }

    public virtual void StopAI()
    {
        StopAllCoroutines();
        AiRunning = false;
    }
}
