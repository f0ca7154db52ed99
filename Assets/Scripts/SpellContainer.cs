// The spells of one caster (unit, building, hero) or of a player (unit building): lookup, the
// shared global cooldown, the queue of spells waiting to be cast, owner and caster.
using System.Collections.Generic;
using UnityEngine;

public class SpellContainer
{
    /// <summary>
    /// Kept in the order spells were added. Get and DefaultSpell return the first match.
    /// </summary>
    public readonly List<Spell> allSpells = new List<Spell>();
    /// <summary>
    /// While false, CanCast fails for every spell in this container.
    /// </summary>
    public bool AllowNextSpell = true;
    public ISpellContainerListener listener;
    /// <summary>
    /// No spell here may start before this time. Spell.EndCast raises it but never lowers it.
    /// </summary>
    internal float globalCooldownEnd;

    private readonly GameObject host;
    /// <summary>
    /// Holds no duplicates and keeps the order spells were added.
    /// </summary>
    private readonly List<Spell> queue = new List<Spell>();
    /// <summary>
    /// Stored so that spells added later get the current player, caster and animator in Register.
    /// </summary>
    private PlayerClass player;
    private Attackable caster;
    private MobAnimator animator;

    /// <summary>Spells left on the host from an earlier life (pooled units) go away.</summary>
    public SpellContainer(GameObject host)
    {
        this.host = host;
        // Also finds inactive children. The host's own Spell component, if any, is kept.
        foreach (Spell old in host.GetComponentsInChildren<Spell>(true))
        {
            if (old.gameObject != host)
            {
                Object.Destroy(old.gameObject);
            }
        }
    }

    /// <summary>The first spell marked DefaultAttack (the unit's or hero's plain attack).</summary>
    public Spell DefaultSpell
    {
        get
        {
            foreach (Spell spell in allSpells)
            {
                if (spell.config.DefaultAttack)
                {
                    return spell;
                }
            }
            return null;
        }
    }

    /// <summary>Makes the spell from its prefab (or from its kind when there is none) under the host.</summary>
    internal Spell AddSpell(SpellLevelConfig config, SpellPrefabConfig prefab)
    {
        // Either a copy of the prefab or a bare object built for the kind. The bare object becomes
        // the spell itself.
        GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab.gameObject) : SpellPrefabConfig.Make(config.SpellKind).gameObject;
        go.name = config.SpellKind.ToString();
        go.transform.parent = host.transform;
        go.transform.localPosition = Vector3.zero;
        Spell spell = go.GetComponent<Spell>();
        spell.Init(this, config);
        return Register(spell);
    }

    internal UnitBuildSpell AddUnitBuildSpell(MonsterKind monsterKind)
    {
        GameObject go = SpellPrefabConfig.Make(SpellKind.BuildUnit).gameObject;
        go.name = "BuildUnit " + monsterKind;
        go.transform.parent = host.transform;
        UnitBuildSpell spell = go.GetComponent<UnitBuildSpell>();
        spell.monsterKind = monsterKind;
        // Build spells are always level 1. monsterKind is set before Init and Register.
        spell.Init(this, SpellsSetup.GetSpellConfig(SpellKind.BuildUnit).MakeLevel(1));
        Register(spell);
        return spell;
    }

    private Spell Register(Spell spell)
    {
        // A newly added spell takes the container's current player and caster, so the order of
        // SetPlayer and AddSpell calls does not matter.
        spell.player = player;
        spell.SetCaster(caster, animator);
        allSpells.Add(spell);
        if (listener != null)
        {
            listener.SpellAdded(spell);
        }
        return spell;
    }

    internal void RemoveSpell(Spell spell)
    {
        // The cast is cancelled first, so an unfinished cast is refunded before its object is
        // destroyed.
        spell.Cancel();
        RemoveFromQueue(spell);
        allSpells.Remove(spell);
        if (listener != null)
        {
            listener.SpellRemoved(spell);
        }
        Object.Destroy(spell.gameObject);
    }

    public Spell Get(SpellKind kind)
    {
        foreach (Spell spell in allSpells)
        {
            if (spell.spellKind == kind)
            {
                return spell;
            }
        }
        return null;
    }

    public bool IsCasting()
    {
        foreach (Spell spell in allSpells)
        {
            if (spell.IsCasting())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Calls off every cast still under way; true when nothing is casting afterwards.</summary>
    public bool TryCancelSpells()
    {
        foreach (Spell spell in allSpells)
        {
            spell.Cancel();
        }
        // Cancel touches only casting spells, so spells in cooldown keep their cooldowns.
        return !IsCasting();
    }

    internal void SetPlayer(PlayerClass newPlayer)
    {
        player = newPlayer;
        foreach (Spell spell in allSpells)
        {
            spell.player = newPlayer;
        }
    }

    internal void SetCaster(Attackable newCaster, MobAnimator newAnimator)
    {
        caster = newCaster;
        animator = newAnimator;
        foreach (Spell spell in allSpells)
        {
            spell.SetCaster(newCaster, newAnimator);
        }
    }

    public bool Enqueue(Spell spell)
    {
        if (!queue.Contains(spell))
        {
            queue.Add(spell);
        }
        // Always true. A spell already queued is not added again.
        return true;
    }

    public Spell Dequeue()
    {
        foreach (Spell spell in queue)
        {
            // Takes the first queued spell that can cast now, money included, and leaves the rest
            // in order. Removing during foreach is safe here because the method returns at once.
            if (spell.CanCast())
            {
                queue.Remove(spell);
                return spell;
            }
        }
        return null;
    }

    public void Cancel(Spell spell)
    {
        // The spell leaves the queue before its cast is cancelled and refunded.
        RemoveFromQueue(spell);
        spell.Cancel();
    }

    internal bool IsQueued(Spell spell)
    {
        return queue.Contains(spell);
    }

    internal bool RemoveFromQueue(Spell spell)
    {
        return queue.Remove(spell);
    }
}
