// A castable ability of a unit, building, hero or player: cost checked against the player's
// resources, cast time, cooldown, range and targets. Subclasses give the action; the base does
// the kinds with no damage (JetPack, SteamReload, Follow).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A castable ability. While Casting, Update runs DoAction once ActionIsAllowed is set and
/// actionTime is reached, and then EndCast starts the Cooldown. Update returns the spell to Idle
/// when the cooldown ends. Cancel skips the cooldown and goes back to Idle with a refund.
/// </summary>
public class Spell : MonoBehaviour
{
    /// <summary>
    /// Set by Init. Every property that reads config needs Init to have run first.
    /// </summary>
    internal SpellLevelConfig config;
    internal SpellContainer spellContainer;
    internal PlayerClass player;
    internal Attackable caster;
    internal MobAnimator animator;
    internal ISpellListener listener;
    /// <summary>
    /// Goes up once for each Cast that passed every check and payment, even if that cast is later
    /// cancelled.
    /// </summary>
    internal int CastCount;

    /// <summary>
    /// Cast moves Idle to Casting, EndCast moves Casting to Cooldown, and Update moves Cooldown
    /// back to Idle.
    /// </summary>
    private SpellState state = SpellState.Idle;
    /// <summary>
    /// Keeps a spell that never had a caster (CheckCaster always true) apart from one whose caster
    /// has since died.
    /// </summary>
    private bool hasCaster;
    /// <summary>
    /// The Time.time at which Update moves the spell from Cooldown to Idle.
    /// </summary>
    private float cooldownEnd;
    /// <summary>
    /// Set only on the first AllowAction of a cast, so later calls never push the action back.
    /// </summary>
    private float actionTime;
    /// <summary>
    /// Holds what Cast withdrew, so Cancel can refund it. It is cleared by Cancel and EndCast, so a
    /// cost is refunded at most once.
    /// </summary>
    private GameResources paid;
    /// <summary>
    /// The damage announced to the current target through PredictHit. SetTarget withdraws it with
    /// UnpredictHit before the target changes.
    /// </summary>
    private float predicted;
    protected Attackable target;
    /// <summary>
    /// The world point set by touch input. If it is already set when Cast runs, the action is
    /// allowed at once.
    /// </summary>
    protected Vector3? aim;

    /// <summary>
    /// While false, a Casting spell waits without end. Only AllowAction sets it.
    /// </summary>
    public bool ActionIsAllowed { get; private set; }

    public SpellState spellState
    {
        get { return state; }
    }

    internal SpellKind spellKind
    {
        get { return config.SpellKind; }
    }

    internal virtual GameResources CastCost
    {
        // Gives an empty cost when the config has none, so callers can index it without a null
        // check.
        get { return config.CastCost ?? new GameResources(); }
    }

    public virtual float CastTime
    {
        get { return config.CastTime; }
    }

    protected virtual float CooldownDelay
    {
        get { return config.CooldownDelay; }
    }

    public virtual bool WantsTarget
    {
        get { return config.WantsTarget; }
    }

    internal TouchInputKind RequiresTouchInput
    {
        get { return config.TouchInput; }
    }

    public bool UseFastGUI
    {
        get { return config.DefaultAttack; }
    }

    public bool IsInQueue
    {
        get { return spellContainer != null && spellContainer.IsQueued(this); }
    }

    /// <summary>Healing and Follow aim at friends; the rest at enemies (and friends too when FriendlyFire).</summary>
    protected virtual bool TargetsFriends
    {
        get { return spellKind == SpellKind.Follow; }
    }

    internal IEnumerable<PlayerClass> TargetPlayers
    {
        get
        {
            // Yields nothing when player is null. Friend-aiming spells get their own player and
            // allies. Other spells get enemies, plus their own side and allies when FriendlyFire
            // is set.
            foreach (PlayerClass p in The.Players.players.Values)
            {
                if (p == null || player == null)
                {
                    continue;
                }
                bool friend = p == player || player.IsFriend(p);
                // && binds tighter than ||, so this reads: an enemy, or (FriendlyFire and a
                // friend).
                if (TargetsFriends ? friend : (player.IsEnemy(p) || config.FriendlyFire && friend))
                {
                    yield return p;
                }
            }
        }
    }

    internal void Init(SpellContainer container, SpellLevelConfig levelConfig)
    {
        spellContainer = container;
        config = levelConfig;
        // This sets the state without SetState, so the listener is not told of the reset.
        state = SpellState.Idle;
    }

    internal void SetCaster(Attackable a, MobAnimator mobAnimator)
    {
        caster = a;
        hasCaster = a != null;
        animator = mobAnimator;
    }

    /// <summary>
    /// The listener hears only about a real change of state.
    /// </summary>
    private void SetState(SpellState newState)
    {
        SpellState old = state;
        state = newState;
        if (listener != null && old != newState)
        {
            listener.SpellStateChanged(old, newState);
        }
    }

    public bool CheckCaster()
    {
        // True for a spell with no caster. Otherwise the caster must still be alive.
        return !hasCaster || Attackable.IsAlive(caster);
    }

    public bool IsCasting()
    {
        return state == SpellState.Casting;
    }

    /// <summary>
    /// Whether the spell may be cast now. The caster's energy is always checked; checkMoney adds
    /// the player's resources (wood, crystal, gold), which the AI may be saving for.
    /// </summary>
    public bool CanCast(bool checkMoney = true)
    {
        // Only an Idle spell may start, so both Casting and Cooldown block it.
        if (state != SpellState.Idle || !CheckCaster())
        {
            return false;
        }
        // This is the container-wide gate. For example, if a sibling with GlobalCooldown 1.5 ends
        // at t=10, every spell here is blocked until t=11.5.
        if (spellContainer != null && (!spellContainer.AllowNextSpell || Time.time < spellContainer.globalCooldownEnd))
        {
            return false;
        }
        GameResources cost = CastCost;
        // Energy is checked whatever checkMoney says, but only when there is a caster and the cost
        // includes energy.
        if (hasCaster && cost[ResourceType.Energy] > 0 && !caster.FitsEnergy(cost[ResourceType.Energy]))
        {
            return false;
        }
        // The money check is skipped when checkMoney is false or when the spell has no player.
        return !checkMoney || player == null || player.Fits(cost, caster);
    }

    public bool CanCastIgnoringMoneyCheck()
    {
        return CanCast(false);
    }

    /// <summary>
    /// Pays the cost and starts the cast. A spell aimed by touch waits for its aim
    /// (ProcessGraphTouchInput, ProcessScreenTouchInput or a target) and AllowAction; the action
    /// comes CastTime after it is allowed. assureCanReach checks that this spell may hit the target.
    /// </summary>
    public bool Cast(Attackable target = null, bool assureInRange = false, bool assureCanReach = true)
    {
        if (!CanCast())
        {
            return false;
        }
        // This checks reach only for a given target. A null target passes here.
        if (target != null && WantsTarget && assureCanReach && !CanBeTargeted(target))
        {
            return false;
        }
        // A spell that wants a target and is not aimed by touch needs a living target now.
        // Touch-aimed spells may start without one and get it through AllowAction.
        if (WantsTarget && RequiresTouchInput == TouchInputKind.None && !Attackable.IsAlive(target))
        {
            return false;
        }
        if (assureInRange && target != null && !IsInRangeAndVision(target))
        {
            return false;
        }
        GameResources cost = CastCost;
        // If the withdrawal fails, nothing has changed yet, so there is nothing to undo.
        if (player != null && !player.Withdraw(cost, caster))
        {
            return false;
        }
        paid = cost;
        // Clearing the field first makes SetTarget skip UnpredictHit for any earlier target.
        this.target = null;
        SetTarget(target);
        CastCount++;
        ActionIsAllowed = false;
        SetState(SpellState.Casting);
        // The action is allowed at once when no touch input is needed, an aim is already set, or a
        // target was given. Otherwise the cast waits for AllowAction.
        if (RequiresTouchInput == TouchInputKind.None || aim.HasValue || target != null)
        {
            AllowAction();
        }
        if (animator != null)
        {
            animator.Shooting(spellKind, true, target);
        }
        StatisticCollector.SpellCast(spellKind, this);
        return true;
    }

    private void SetTarget(Attackable t)
    {
        // Withdraws the earlier prediction before the target changes, so a target never keeps a
        // prediction from a spell that no longer aims at it.
        if (this.target != null && predicted > 0)
        {
            this.target.UnpredictHit(predicted, caster);
        }
        predicted = 0;
        this.target = t;
        // Only enemy-aimed, targeted spells predict hits. For example, AttackDamage 10 against
        // armour 3 predicts 7.
        if (t != null && WantsTarget && !TargetsFriends)
        {
            predicted = GetDamage(t);
            t.PredictHit(predicted, caster);
        }
    }

    public void AllowAction(Attackable newTarget = null)
    {
        // Ignored outside Casting, so a late touch after a cancel does nothing.
        if (state != SpellState.Casting)
        {
            return;
        }
        if (newTarget != null)
        {
            SetTarget(newTarget);
        }
        if (!ActionIsAllowed)
        {
            ActionIsAllowed = true;
            // For example, with CastTime 0.5 and the action allowed at t=3, Update runs DoAction
            // at t=3.5 or later.
            actionTime = Time.time + CastTime;
        }
    }

    // The spell now waits for its target: its button shows its state again (activating the button,
    // as a click does, would call the cast off).
    public void Activated()
    {
        if (listener != null)
        {
            // Old and new state are the same here. SetState would not notify on that, so the
            // listener is called directly to refresh the button.
            listener.SpellStateChanged(state, state);
        }
    }

    /// <summary>A cast not yet done is called off and its cost given back.</summary>
    public void ToggleCast()
    {
        // Only a Casting spell is affected. In Idle or Cooldown this does nothing.
        Cancel();
    }

    internal void Cancel()
    {
        // Only a running cast is refunded, so a spell in Cooldown keeps its cooldown.
        if (state != SpellState.Casting)
        {
            return;
        }
        if (player != null && paid != null)
        {
            player.Refund(paid, caster);
        }
        paid = null;
        SetTarget(null);
        aim = null;
        ActionIsAllowed = false;
        if (animator != null)
        {
            animator.Shooting(spellKind, false);
        }
        // Goes straight back to Idle, with no cooldown and no global cooldown.
        SetState(SpellState.Idle);
    }

    public bool OnManualDequeue()
    {
        // False when there is no container or the spell was not queued.
        return spellContainer != null && spellContainer.RemoveFromQueue(this);
    }

    protected void Update()
    {
        if (state == SpellState.Casting)
        {
            if (!CheckCaster())
            {
                // A caster that dies mid-cast cancels the cast, which refunds the cost.
                Cancel();
                return;
            }
            if (ActionIsAllowed && Time.time >= actionTime)
            {
                // DoAction runs before EndCast, while the target and aim are still set for
                // subclasses.
                DoAction();
                EndCast();
            }
        }
        else if (state == SpellState.Cooldown && Time.time >= cooldownEnd)
        {
            SetState(SpellState.Idle);
        }
    }

    private void EndCast()
    {
        SetTarget(null);
        aim = null;
        // Clearing paid means a finished cast can no longer be refunded.
        paid = null;
        ActionIsAllowed = false;
        if (animator != null)
        {
            animator.Shooting(spellKind, false);
        }
        // The cooldown counts from the end of the cast, not from its start.
        cooldownEnd = Time.time + CooldownDelay;
        if (spellContainer != null)
        {
            // Max keeps a longer global cooldown already set by another spell from being
            // shortened.
            spellContainer.globalCooldownEnd = Mathf.Max(spellContainer.globalCooldownEnd, Time.time + config.GlobalCooldown);
        }
        SetState(SpellState.Cooldown);
    }

    public float GetCooldownPercent()
    {
        float delay = CooldownDelay;
        // Gives the fraction of the cooldown left, from 1 down to 0. For example, a delay of 4
        // with 1 s left gives 0.25. A delay of 0 gives 0, so no division happens.
        return state == SpellState.Cooldown && delay > 0 ? Mathf.Clamp01((cooldownEnd - Time.time) / delay) : 0;
    }

    public int GetCooldownSeconds()
    {
        // Rounds up, so 0.2 s left shows as 1.
        return state == SpellState.Cooldown ? Mathf.CeilToInt(Mathf.Max(0, cooldownEnd - Time.time)) : 0;
    }

    /// <summary>What the spell does when its cast completes.</summary>
    protected virtual void DoAction()
    {
        // Only these three kinds act here. Any other kind does nothing in the base class.
        switch (spellKind)
        {
            case SpellKind.JetPack:
                if (hasCaster && Attackable.IsAlive(caster))
                {
                    // The coroutine runs on the caster's object, so it stops if that object goes
                    // away.
                    caster.StartCoroutine(Fly(caster, config.Duration));
                }
                break;
            case SpellKind.SteamReload:
                if (hasCaster && Attackable.IsAlive(caster))
                {
                    // Special1 is used as the amount of energy restored.
                    caster.AddEnergy(config.Special1);
                }
                break;
            case SpellKind.Follow:
                // Iterates over a copy of the list. Each targetable non-hero monster in the front
                // and back ranges follows the caster at its current distance.
                foreach (Attackable friend in new List<Attackable>(The.Cells.GetAttackablesInRangeFrontBack(player.player, caster, config.AttackRange, config.AttackRange2)))
                {
                    if (CanBeTargeted(friend) && friend.monster != null && !friend.IsHero())
                    {
                        friend.monster.Follow(caster.graphTraveler, Vector3.Distance(friend.Position, caster.Position));
                    }
                }
                break;
        }
    }

    private static IEnumerator Fly(Attackable who, float duration)
    {
        who.SetFlying();
        yield return new WaitForSeconds(duration);
        // Unity's null check: if the unit was destroyed during the wait, nothing is restored.
        if (who != null)
        {
            who.RestoreCategory();
        }
    }

    public virtual bool CanBeTargeted(Attackable t)
    {
        if (!Attackable.IsAlive(t) || t.HasCategory(UnitCategory.Invul) || t.player == null)
        {
            return false;
        }
        // The categories are bit flags. The target must share at least one bit with
        // TargetCategory, and None accepts any category.
        if (config.TargetCategory != UnitCategory.None && (t.Category & config.TargetCategory) == UnitCategory.None)
        {
            return false;
        }
        // The target's owner must be one of the players this spell may aim at.
        foreach (PlayerClass p in TargetPlayers)
        {
            if (p == t.player)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsInRange(Attackable t)
    {
        return IsInRange(t, 1);
    }

    private bool IsInRange(Attackable t, float rangeMultiplier)
    {
        if (!hasCaster || t == null)
        {
            // With no caster, any non-null target counts as in range.
            return t != null;
        }
        // The small tolerance keeps a target at exactly the range from failing on float error. For
        // example, range 6 with multiplier 1.5 allows up to 9.
        return Vector3.Distance(caster.Position, t.Position) <= config.AttackRange * rangeMultiplier + 0.0001f;
    }

    public bool IsInRangeAndVision(Attackable t, float rangeMultiplier = 1)
    {
        return IsInRange(t, rangeMultiplier);
    }

    /// <summary>The target must not be behind the caster along the lane.</summary>
    public bool IsInAngle(Transform t)
    {
        if (!hasCaster || caster.building != null || t == null)
        {
            return true;
        }
        float forward = caster.transform.forward.x;
        float dx = t.position.x - caster.transform.position.x;
        // Passes when the caster faces across the lane (|forward.x| < 0.1) or the target is within
        // 0.5 along x. Otherwise both must point the same way. For example, forward.x 1 and dx -2
        // give -2, which fails.
        return Mathf.Abs(forward) < 0.1f || Mathf.Abs(dx) < 0.5f || forward * dx > 0;
    }

    /// <summary>Buildings come after units; then the nearer one.</summary>
    public bool IsBetterTarget(Attackable candidate, Attackable current)
    {
        if ((candidate.building == null) != (current.building == null))
        {
            // A unit always beats a building, whatever the distance.
            return candidate.building == null;
        }
        if (!hasCaster)
        {
            // With no caster, the lower HP percent wins. A tie keeps the current target.
            return candidate.HpPercent < current.HpPercent;
        }
        return Vector3.Distance(caster.Position, candidate.Position) < Vector3.Distance(caster.Position, current.Position);
    }

    public float GetDamage(Attackable t)
    {
        return config.GetDamage(t);
    }

    internal Attackable GetBestAttackableNearRay(Ray ray)
    {
        Attackable best = null;
        float bestDistance = 2f;
        foreach (Attackable t in The.Cells.GetAllUnits())
        {
            if (!CanBeTargeted(t))
            {
                continue;
            }
            Vector3 toTarget = t.Position - ray.origin;
            // The cross product's magnitude with the unit direction is the perpendicular distance
            // to the line through the ray. For example, direction (0,0,1) and offset (1,0,5) give
            // 1.
            float distance = Vector3.Cross(ray.direction.normalized, toTarget).magnitude;
            // Only targets within 2 of the line count. The one nearest to it wins.
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = t;
            }
        }
        return best;
    }

    internal virtual bool ProcessGraphTouchInput(GraphPosition position)
    {
        // Stores the aim but does not allow the action. That still needs AllowAction.
        aim = position.GetRealPosition();
        return true;
    }

    public void ProcessScreenTouchInput(Vector2 screenPosition)
    {
        // Projects the screen point at the caster's z depth, or at z 0 with no caster.
        aim = SdUtils.ScreenToGame(screenPosition, hasCaster ? caster.Position.z : 0);
    }

    /// <summary>The rows of a spell's info popup: damage, range, cooldown, duration, radius, cost.</summary>
    internal List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig levelConfig, SpellKind kind)
    {
        var rows = new List<KeyValuePair<string, string>>();
        if (levelConfig == null)
        {
            // A null level gives an empty list rather than failing.
            return rows;
        }
        AddRow(rows, "AttackDamage", levelConfig.AttackDamage);
        AddRow(rows, "AttackRange", levelConfig.AttackRange);
        AddRow(rows, "CooldownDelay", levelConfig.CooldownDelay);
        AddRow(rows, "Duration", levelConfig.Duration);
        AddRow(rows, "EffectPower", levelConfig.EffectPower);
        if (levelConfig.CastCost != null)
        {
            // Adds one row per resource with a positive amount, in enum order.
            foreach (ResourceType r in System.Enum.GetValues(typeof(ResourceType)))
            {
                if (levelConfig.CastCost.ContainsKey(r) && levelConfig.CastCost[r] > 0)
                {
                    rows.Add(new KeyValuePair<string, string>(Localization.Get(r.ToString()) + ": {0}", levelConfig.CastCost[r].ToString()));
                }
            }
        }
        return rows;
    }

    private static void AddRow(List<KeyValuePair<string, string>> rows, string key, float value)
    {
        if (value > 0.0001f)
        {
            // Each key is a localised label with a {0} slot for the value. Values near zero are
            // left out, and "0.##" shows 2.5 as "2.5" and 3 as "3".
            rows.Add(new KeyValuePair<string, string>(Localization.Get(key) + ": {0}", value.ToString("0.##")));
        }
    }
}
