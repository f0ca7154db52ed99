// A unit's AI: walks its player's lane, picks the best enemy within its aggro range and fights it
// with its spells, closing in when out of range. An idle unit stands until an enemy comes near or
// it is hit. Towers (no monster) and units with AllowMove off only shoot.
using System.Collections;
using UnityEngine;

public class SimpleMobAI : AbstractAI
{
    /// <summary>
    /// The AI loop wakes every 0.1 seconds of scaled game time, about ten ticks a second at normal
    /// speed.
    /// </summary>
    private const float Tick = 0.1f;

    private bool idle;
    private Attackable target;

    /// <summary>Random bytes for AI decisions (GlobalSetup.AiRandom).</summary>
    public static byte[] GetAiRandom()
    {
        // Random.Range's int overload excludes its upper bound, so each of the 16 bytes spans 0 to
        // 255.
        var bytes = new byte[16];
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)Random.Range(0, 256);
        }
        return bytes;
    }

    public override void ManualStart(bool isIdle)
    {
        base.ManualStart(isIdle);
        // Forgets the old target before starting; RunAI starts no second loop while one is
        // running.
        idle = isIdle;
        target = null;
        RunAI();
    }

    public override void RunAI()
    {
        // AiRunning is cleared only when the loop ends on a missing or dead unit.
        if (!AiRunning)
        {
            AiRunning = true;
            StartCoroutine(AI());
        }
    }

    public override bool IsIdle()
    {
        return idle;
    }

    public override void OnHit(float damage)
    {
        // Any hit wakes an idle unit, whatever the damage.
        idle = false;
    }

    private IEnumerator AI()
    {
        var delay = new WaitForSeconds(Tick);
        while (true)
        {
            yield return delay;
            // Clearing AiRunning before leaving lets a later RunAI start a new loop.
            if (attackable == null || !IsAlive())
            {
                AiRunning = false;
                yield break;
            }
            // A disabled component keeps its coroutine alive but skips the tick.
            if (!enabled)
            {
                continue;
            }
            // A target is kept while alive, hittable and within 1.5 times the aggro range; with
            // range 10 it is kept up to 15 away, though new ones are picked only within 10.
            if (!IsValidTarget(target))
            {
                target = FindTarget();
            }
            if (target == null)
            {
                if (monster != null)
                {
                    if (!idle && AllowMove)
                    {
                        monster.ResumeWalk();
                    }
                    else
                    {
                        monster.StopMove();
                    }
                }
                continue;
            }

            // Finding a target ends idleness for good.
            idle = false;
            if (monster != null)
            {
                monster.CurrentTarget = target;
            }
            Spell spell;
            switch (TryCastSpells(target, out spell))
            {
                // A mover heads for the target's graph position, or back to its lane when the
                // target has none; a unit that cannot move drops the target, so another is picked
                // next tick.
                case CastResult.NotInRange:
                    if (monster != null && AllowMove && target.graphTraveler != null)
                    {
                        monster.StartMove(target.graphTraveler.graphPosition);
                    }
                    else if (monster != null && AllowMove)
                    {
                        monster.ResumeWalk();
                    }
                    else
                    {
                        target = null;
                    }
                    break;
                case CastResult.NotInAngle:
                    if (monster != null)
                    {
                        monster.StartLookAtTarget(target);
                    }
                    break;
                // Any other result stops the unit where it stands while it fights.
                default:
                    if (monster != null)
                    {
                        monster.StopMove();
                    }
                    break;
            }
        }
    }

    private float AggroRange()
    {
        // The largest spell attack range, raised to the front aggro range when the monster can
        // move; spells of range 4 and 6 with front aggro 8 give 8.
        float range = 0;
        foreach (Spell spell in SpellContainer.allSpells)
        {
            range = Mathf.Max(range, spell.config.AttackRange);
        }
        if (monster != null && AllowMove)
        {
            range = Mathf.Max(range, monster.config.UnitLevelConfig.AggroRangeFront);
        }
        return range;
    }

    private bool CanHit(Attackable t)
    {
        foreach (Spell spell in SpellContainer.allSpells)
        {
            if (spell.CanBeTargeted(t))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsValidTarget(Attackable t)
    {
        return Attackable.IsAlive(t) && CanHit(t) && Vector3.Distance(t.Position, attackable.Position) <= AggroRange() * 1.5f;
    }

    /// <summary>Units before buildings, then the nearest.</summary>
    private Attackable FindTarget()
    {
        Spell reference = SpellContainer.DefaultSpell;
        Attackable best = null;
        foreach (Attackable enemy in The.Cells.GetEnemiesInRange(attackable, AggroRange()))
        {
            if (!CanHit(enemy))
            {
                continue;
            }
            // With a default spell, its IsBetterTarget decides; without one, the nearer enemy wins
            // and ties keep the first found.
            if (best == null || (reference != null ? reference.IsBetterTarget(enemy, best)
                    : Vector3.Distance(enemy.Position, attackable.Position) < Vector3.Distance(best.Position, attackable.Position)))
            {
                best = enemy;
            }
        }
        return best;
    }
}
