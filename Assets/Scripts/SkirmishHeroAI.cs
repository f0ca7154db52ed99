/*
 * Drives a skirmish hero by running one coroutine per owned spell, plus a main AI loop. Each spell
 * coroutine writes its own entries in shared per-spell dictionaries: whether it wants to cast, its
 * importance and cost, a target, and a walk target or place. Every 0.1 scaled seconds the AI loop
 * updates an estimate of how soon the hero dies and ranks the wanting spells by importance. It
 * then grants at most one cast through allowedCast and moves the hero to retreat, to the top
 * spell's walk place or target, or toward its target. ManualAwake must create the dictionaries
 * before ManualStart registers the skills and starts the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class SkirmishHeroAI : AbstractAI
{
	/// <summary>
	/// Cap and reset value for heroWillDieIn, in seconds, used whenever the hero's HP went up since
	/// the last AI tick.
	/// </summary>
	const float MaxDieTime = 60.0f;

	/// <summary>
	/// Importance penalty per second of walking needed to bring a victim into range, used by
	/// NormalizeImportance.
	/// </summary>
	const float DecreaseCostPerRunSecond = 50.0f;

	/// <summary>
	/// Per-kind thresholds that replace DefaultMinImportance in IsAllowedImportance; an Earthquake
	/// is only allowed at importance 33 or more.
	/// </summary>
	readonly Dictionary<SpellKind, float> OverrideMinImportance = new Dictionary<SpellKind, float> {
		{ SpellKind.Earthquake, 33.0f },	
	};
	/// <summary>
	/// Per-kind starting thresholds for AttackBase that replace DefaultMinCost; the threshold then
	/// falls by one per second of waiting.
	/// </summary>
	readonly Dictionary<SpellKind, float> OverrideMinCost = new Dictionary<SpellKind, float> {
		{ SpellKind.FlameThrower, 250 },	
		{ SpellKind.CallTheBomb, 1000 },
	};

	/// <summary>
	/// Subtracted from the shot count needed to kill in IsCollectingEnergy; zero until ManualStart
	/// reads it from SkirmishSetup at level 1.
	/// </summary>
	private int defaultAttackNeedeShotCalcError;

	/// <summary>
	/// Maps a spell kind to the coroutine that drives it; several kinds share Attack or
	/// EnergySavingAttack.
	/// </summary>
	Dictionary<SpellKind, Func<Spell, IEnumerator>> skills;
	/// <summary>
	/// Written only by CheckAllowedSpells and by the AI loop while disabled; CheckAllowedSpells
	/// sets at most one entry to true per call.
	/// </summary>
	Dictionary<Spell, bool> allowedCast;
	/// <summary>
	/// Set by each spell's coroutine; true means the spell wants to be cast, and only such spells
	/// enter the ranking.
	/// </summary>
	Dictionary<Spell, bool> actualCast;
	/// <summary>
	/// Ranking key for CheckAllowedSpells, sorted high to low; it is also compared against the
	/// minimum thresholds.
	/// </summary>
	Dictionary<Spell, float> importance;
	Dictionary<Spell, float> cost;
	Dictionary<Spell, Attackable> targets;
    /// <summary>
    /// Units a spell wants the hero to walk to, consulted by the AI loop after walkPlace.
    /// </summary>
    Dictionary<Spell, Attackable> walkTargets;
	/// <summary>
	/// Positions a spell wants the hero to stand at; null means no wish, and it takes priority over
	/// walkTargets.
	/// </summary>
	Dictionary<Spell, Nullable<GraphPosition>> walkPlace;

	/// <summary>
	/// Spell kinds already monitored, so that StartSpellMonitoring never adds the same spell twice
	/// to the dictionaries.
	/// </summary>
	HashSet<SpellKind> addedSpells;

    /// <summary>
    /// Seconds between movement decisions, and also how long a change of the dying state is held
    /// before it is re-evaluated.
    /// </summary>
    const float ChangeMoveDirectionDelay = 1;

	/// <summary>
	/// Retreat range for a dying hero, and the distance from spawn within which a dying hero may
	/// stay put.
	/// </summary>
	const int SafeDistanceOnDying = 30;

	/// <summary>
	/// Smoothed estimate of seconds until the hero dies, updated once per AI tick from the HP
	/// trend.
	/// </summary>
	private float heroWillDieIn;

    /// <summary>
    /// dying runs after every change of dyingCache; until it ends, IsHeroDying returns the cached
    /// value unchanged.
    /// </summary>
    private Timer dying;
    private bool dyingCache;

    /// <summary>
    /// Latch for IsHeroDuelOnce: once set, the hero is never again treated as being in a duel.
    /// </summary>
    private bool duelEnded;

    /// <summary>
    /// Attack range at level 1 of the enemy race's default attack spell; GetSafePlace uses it as
    /// the distance to keep from enemy heroes.
    /// </summary>
    private float enemyHeroRange;

	/// <summary>
	/// Refreshed on every enabled AI tick; true while no non-hero enemy monster is within 15 units.
	/// </summary>
	private bool heroDuel;

   

    private Timer lastMoveTimer = new Timer();

    const float DefaultMinImportance = 0.0001f;
    const float DefaultMinCost = 100.0f;

    /// <summary>
    /// One frame at 30 fps; unlike the other delays it is not scaled by
    /// QualityDetection.DelayScale.
    /// </summary>
    WaitForSeconds DelayFrame = new WaitForSeconds(1/30f);

    /// <summary>
    /// Cached wait objects, scaled by quality, that are reused across yields instead of being
    /// allocated each time.
    /// </summary>
    WaitForSeconds Delay01 = new WaitForSeconds(QualityDetection.DelayScale * 0.1f);
    WaitForSeconds Delay05 = new WaitForSeconds(QualityDetection.DelayScale * 0.5f);
    WaitForSeconds Delay2 = new WaitForSeconds(QualityDetection.DelayScale * 2);

	//=========================================

	public override void ManualAwake()
	{
		// The base class must initialise first, since the rest of this class reads its attackable
		// and monster members.
		base.ManualAwake();

		defaultAttackNeedeShotCalcError = 0;

		skills = new Dictionary<SpellKind, Func<Spell, IEnumerator>>();
		allowedCast = new Dictionary<Spell, bool>();
		actualCast = new Dictionary<Spell, bool>();
		importance = new Dictionary<Spell, float>();
		cost = new Dictionary<Spell, float>();
		targets = new Dictionary<Spell, Attackable>();
		walkTargets = new Dictionary<Spell, Attackable>();
		walkPlace = new Dictionary<Spell, Nullable<GraphPosition>>();
		addedSpells = new HashSet<SpellKind>();

		heroWillDieIn = MaxDieTime;
        dying = new Timer();
        dyingCache = false;
        duelEnded = false;

        enemyHeroRange = 0;
		heroDuel = false;
	}

	//=========================================

	IEnumerator SteamShot(Spell spell)
	{
		// Keeps walkPlace for this spell refreshed every half second, so the AI loop can position
		// the hero while it shoots.
		StartCoroutine(CheckSafePlace(spell));
		// A zero-length timer has already ended, so the first pass searches for a target straight
		// away.
		var lastSearch = new Timer(0);

		while(true)
		{
            yield return DelayFrame;
			if (!Monster.IsAlive(monster))
			{
				continue;
			}

			// The value sits just above DefaultMinImportance, so it passes the threshold but ranks
			// below any spell with a real estimate.
			importance[spell] = 0.0002f; // hack, allows to cast this spell in all situations

			actualCast[spell] = true;

			// The target is re-searched at most every 0.1 s, or at once when there is none.
			if (lastSearch.IsEnded() || targets[spell] == null)
			{
				monster.CurrentTarget = targets[spell] = SearchTargetForDefaultAttack(spell);
                lastSearch = new Timer(0.1f);
			}

			// This casts without consulting allowedCast, so the ranking in CheckAllowedSpells does
			// not gate it.
			if (targets[spell] != null && IsInRange(spell, targets[spell]) && enabled)
			{
				if (spell.IsInAngle(targets[spell].transform))
				{
					spell.Cast(targets[spell]);
				}
				else
				{
					// When the target is in range but outside the cast angle, the hero only turns;
					// the cast happens on a later frame once the angle fits.
					attackable.monster.StartLookAtTarget(targets[spell]);
				}
			}
		}
	}

	//=========================================

	IEnumerator EnergySavingAttack(Spell spell)
	{
		var heroSpell = spell as HeroDefaultSpell;

		StartCoroutine(CheckSafePlace(spell));

		bool inRange = false;

		var lastSearch = new Timer(0);
		// A single-entry list that is reused so GetDamagedCost can score the current target
		// without allocating each frame.
		var victims = new List<KeyValuePair<Attackable, float>> {new KeyValuePair<Attackable, float>()};

		while(true)
		{
			while (!Monster.IsAlive(monster)) // to prevent deadlock (continue) in the inner loop due not-yieldning 
			{
                yield return Delay01;
			}

			// Charging phase: it keeps refreshing the target and importance, and leaves once the
			// target is in range and energy need not be saved.
			while(true)
			{
				if (lastSearch.IsEnded())
				{
					monster.CurrentTarget = targets[spell] = SearchTargetForDefaultAttack(spell);
					lastSearch = new Timer(0.25f);
				}

				if (targets[spell] != null)
				{
					victims[0] = new KeyValuePair<Attackable, float>(targets[spell], spell.GetDamage(targets[spell]));
					importance[spell] = GetDamagedCost(victims, true) / NormResource(spell.CastCost);
					actualCast[spell] = true;

					// inRange may still be true from the firing phase; then it is not re-checked,
					// and the loop only waits for IsCollectingEnergy to turn false.
					if (!inRange)
					{
						inRange = spell.IsInRangeAndVision(targets[spell]);

						if (inRange)
						{
							break;
						}
					}
				}

				else
				{
					// Losing the target clears inRange, so the next target must be found in range
					// again before the phase is left.
					inRange = false;
					actualCast[spell] = false;
				}

                yield return DelayFrame;

				// The loop ends when the hero died or when it is in range and no longer
				// collecting. Example: inRange true and IsCollectingEnergy false gives !(false ||
				// false), so it breaks to firing.
				if (!Monster.IsAlive(monster) || !(IsCollectingEnergy(heroSpell, targets[spell]) || !inRange))
				{
					break;
				}
			}
		
			// Firing phase: the hero casts as often as allowed until the target is lost, leaves
			// range, or the cast cost no longer fits.
			while(Monster.IsAlive(monster))
			{
				if (lastSearch.IsEnded())
				{
					monster.CurrentTarget = targets[spell] = SearchTargetForDefaultAttack(spell);
					lastSearch = new Timer(0.25f);
				}

				if (targets[spell] == null)
				{
					yield return DelayFrame;
					// Waits one frame before returning to the charging phase, so the outer loop
					// does not spin without yielding.
					break;
				}

				victims[0] = new KeyValuePair<Attackable, float>(targets[spell], spell.GetDamage(targets[spell]));
				importance[spell] = GetDamagedCost(victims, true) / NormResource(spell.CastCost);

				// Refreshes allowedCast every frame from this coroutine instead of waiting for the
				// next 0.1 s AI tick.
				CheckAllowedSpells();

				if (!spell.IsInRange(targets[spell]) || !spell.player.Fits(spell.CastCost, spell.caster))
				{
					break;
				}
				
				if (allowedCast[spell])
				{
					if (targets[spell] != null && enabled)
					{
						// Keeps inRange current, so that on return to the charging phase an
						// in-range target skips straight to the energy check.
						inRange = spell.IsInRangeAndVision(targets[spell]);

						if (spell.IsInAngle(targets[spell].transform))
						{
							spell.Cast(targets[spell]);
						}
						else
						{
							attackable.monster.StartLookAtTarget(targets[spell]);
						}
					}
					else
					{
						inRange = false;
					}
				}

                yield return DelayFrame;
			}
		}
	}

	//=========================================

	float NormalizeImportance(Spell spell, float getDamagedCost, GameResources castCost, Attackable victim)
	{
		// Importance is damage value per normalised resource. If the victim lies beyond attack
		// range, the walking time is charged at DecreaseCostPerRunSecond. Example: cost 400,
		// NormResource 100, 6 units too far at speed 3 gives 2 s and a penalty of 100, so
		// (400-100)/100 = 3.
		float normRes = NormResource(castCost);
		float importance = getDamagedCost/normRes;

		if(victim!=null)
        {
            var range = Vector3.Distance(monster.graphTraveler.WorldPosition, victim.Position) - spell.config.AttackRange;
            if(range>0)
            {
                float secondsToMove = range/monster.graphTraveler.Speed.GetValue();
                if(secondsToMove>heroWillDieIn)
                {
                    // Negative infinity ranks the spell last and fails every threshold when the
                    // walk would outlast the hero's estimated life.
                    return float.NegativeInfinity;
                }
                float penalty = secondsToMove*DecreaseCostPerRunSecond;
                importance = (getDamagedCost - penalty)/normRes;
            }
        }

        return importance;
	}

	//=========================================

	IEnumerator CheckSafePlace(Spell spell)
	{
		// Runs for the life of the object and refreshes the spell's walkPlace every half scaled
		// second.
		while(true)
		{
			walkPlace[spell] = GetSafePlace(spell.config.AttackRange);
            yield return Delay05;
		}
	}
	//=========================================

	Nullable<GraphPosition> GetSafePlace(float attackRange)
	{
		// Distances are measured from this player's DefaultSpawn. forward is the farthest the hero
		// may stand while keeping its distance from every enemy, and backward is the nearest
		// distance that puts some enemy in attack range. The 0.5 margin keeps the hero slightly
		// inside its real range.
		attackRange = Mathf.Max(0, attackRange - 0.5f);

		float forward = float.PositiveInfinity;
		Nullable<GraphPosition> forwardGraphPosition = null;

		float backward = float.PositiveInfinity;
		Nullable<GraphPosition> backwardGraphPosition = null;

		foreach (var enemy in The.Cells.GetEnemies(attackable.player))
		{
            var dist2spawn = Vector3.Distance(enemy.Position, attackable.player.DefaultSpawn.position);

			// Enemies without a monster or that are invulnerable are skipped here; the fallback
			// below handles the monster-less ones.
			if (enemy.monster == null || enemy.HasCategory(UnitCategory.Invul))
			{
				continue;
			}

            MonsterConfig config = MonstersSetup.GetMonsterConfig(enemy.monster.MonsterKind);
            float enemyRange = 0;

            // The enemy's reach is its longest spell range at its level minus 0.5, and stays zero
            // for monsters with no spells.
            if(config.SpellConfig.Count>0)
            {
                float maxRange = float.NegativeInfinity;
                foreach(var spell in config.SpellConfig)
                {
                    float range = spell.AttackRange.GetValue(enemy.monster.level);
                    if(range>maxRange)
                    {
                        maxRange = range;
                    }
                }

                enemyRange = maxRange - 0.5f;
            }

            // The keep distance is the larger of the enemy's horizontal speed plus a third of our
            // range, and its half width plus its reach.
            float keepDistance = Mathf.Max(Mathf.Abs(enemy.graphTraveler.GetVelocityX())+attackRange/3, config.UnitConfig.HalfWidth + enemyRange);

			if (enemy.IsHero())
			{
				keepDistance = enemyHeroRange;
			}

			var forwardDist = dist2spawn - keepDistance;

			if (forwardDist < forward)
			{
				// During a hero duel, an enemy hero already within our attack range does not pull
				// forward back, so the hero does not run from the hero it fights.
				if (!enemy.IsHero() || !heroDuel || Vector3.Distance(enemy.Position, attackable.Position) > attackRange)
				{
					forward = forwardDist;
					// The shift dist2spawn - forwardDist equals keepDistance, so the point lies
					// keepDistance from the enemy along its default direction.
					forwardGraphPosition = GetGraphPosition(enemy.graphTraveler.graphPosition, enemy.player.DefaultDirection, dist2spawn - forwardDist);
				}
			}


            float currentAttackRange;

			// Against an enemy hero that outranges us in a duel, the approach range is capped at
			// 1.5 so the hero closes in instead of trading shots at range.
			if (enemy.IsHero() && heroDuel && enemyHeroRange > attackRange)
			{
				currentAttackRange = Mathf.Min(attackRange, 1.5f);
			}
			else
			{
				currentAttackRange = attackRange;
			}

            var backwardDist = dist2spawn - currentAttackRange;

			if (backwardDist < backward)
			{
				backward = backwardDist;
				backwardGraphPosition = GetGraphPosition(enemy.graphTraveler.graphPosition, enemy.player.DefaultDirection, currentAttackRange);
			}
		}

		// With no usable monster enemy, the approach point falls back to enemies that have no
		// monster, at the full attack range.
		if (!backwardGraphPosition.HasValue)
		{
			foreach (var enemy in The.Cells.GetEnemies(attackable.player))
			{
                var dist2spawn = Vector3.Distance(enemy.Position, attackable.player.DefaultSpawn.position);

				if (enemy.monster == null) // also for heroes
				{
					var backwardDist = dist2spawn  - attackRange;

					if (backwardDist < backward)
					{
						backward = backwardDist;
						backwardGraphPosition = GetGraphPosition(enemy.graphTraveler.graphPosition, enemy.player.DefaultDirection, attackRange);
					}
				}
			}
		}

		foreach (var friend in The.Cells.GetAllUnitsForPlayer(attackable.player))
		{
			if (friend.monster != null && friend != attackable)
			{
                var dist2spawn = Vector3.Distance(friend.Position, attackable.player.DefaultSpawn.position);
				// Shrinking the distance by 0.75 stops friends from all converging on the very
				// same spot.
				dist2spawn -= 0.75f; // hundreds of friends are forming a ball on a parade

				// A friend standing between forward and backward extends forward to the friend, so
				// the hero may advance behind it; across the loop this picks the farthest such
				// friend.
				if (dist2spawn > forward && dist2spawn < backward)
				{
					forward = dist2spawn;
					forwardGraphPosition = friend.graphTraveler.graphPosition;
				}
			}
		}

		float dist = GetDistance(attackable.graphTraveler.graphPosition);

		// When forward exceeds backward, there is a band where some enemy is in range but none is
		// too close. The hero advances to backward, retreats to forward, or holds with null while
		// inside the band.
		if (forward > backward)
		{
			if (dist < backward)
			{
				return backwardGraphPosition;
			}
			if (dist > forward)
			{
				return forwardGraphPosition;
			}
			return null; // stop here
		}

		// With no band, a dying hero more than SafeDistanceOnDying from spawn heads for its main
		// building when one exists.
		if (IsHeroDying() && dist > SafeDistanceOnDying && attackable.player.Main != null)
		{
			return attackable.player.Main.graphTraveler.graphPosition;
		}

		// A dying hero near spawn, with the approach point far away, stays where it is.
		if (IsHeroDying() && backward > SafeDistanceOnDying && dist < SafeDistanceOnDying && forward < SafeDistanceOnDying)
		{
			return attackable.graphTraveler.graphPosition;
		}

		return backwardGraphPosition;
	}

	//=========================================

	GraphPosition GetGraphPosition(GraphPosition graphPosition, GraphDirection defaultDirection, float currentAttackRange)
	{
		// On our own graph the position is shifted along the graph. Otherwise the node position is
		// offset on the x axis, reduced by dy but not below zero, and snapped to the nearest point
		// on our graph.
		if (attackable.graphTraveler.graph.Own(graphPosition.Edge))
		{
			bool _;
			return attackable.graphTraveler.graph.GetShiftedPosition(graphPosition,
																 defaultDirection, currentAttackRange,
                                                                 null, false, null, out _);
		}

		var nodePosition = graphPosition.GetRealPosition();
		var dy = nodePosition.z - attackable.graphTraveler.graphPosition.GetRealPosition().y; // elevation
		currentAttackRange = Math.Max(0, currentAttackRange - dy);

		return attackable.graphTraveler.graph.GetNearestPosition(
			nodePosition + currentAttackRange * (defaultDirection == GraphDirection.Left ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0)), defaultDirection);
	}

	//=========================================

	float GetDistance(GraphPosition position)
	{
		return Vector3.Distance(position.GetRealPosition(), attackable.player.DefaultSpawn.position);
	}

	protected void Log(object message)
	{
	}

	public Attackable SearchTargetForDefaultAttack(Spell spell)
	{
		// The first pass picks the targetable enemy nearest to our spawn, which is the front line.
		Attackable closestVictim = null;

		float closestDistance = float.PositiveInfinity;

		foreach (var victim in The.Cells.GetEnemies(monster.attackable.player))
		{
			var distance = Vector3.Distance(attackable.player.DefaultSpawn.transform.position, victim.Position);
			
			if (spell.CanBeTargeted(victim))
			{
				if (closestVictim == null || closestDistance > distance)
				{
					closestDistance = distance;
					closestVictim = victim;
				}
			}
		}

		// If that front-most target is a building, a non-building enemy within the front aggro
		// range is preferred, again the one nearest to spawn.
		if (closestVictim != null && closestVictim.building != null)
		{
			closestDistance = float.PositiveInfinity;

			foreach (var victim in The.Cells.GetEnemiesInRange(attackable, monster.config.UnitLevelConfig.AggroRangeFront))
			{
				var distance = Vector3.Distance(attackable.player.DefaultSpawn.position, victim.Position);

				if (spell.CanBeTargeted(victim) && victim.building == null)
				{
					if (closestDistance > distance)
					{
						closestDistance = distance;
						closestVictim = victim;
					}
				}
			}
		}

		// A front target out of spell range is returned as it is, so the hero walks toward it
		// rather than picking something else.
		if (closestVictim != null && !spell.IsInRange(closestVictim))
		{
			return closestVictim;
		}

		var result = SearchTarget(spell, true);

		// When SearchTarget yields a building, it is retried with false; a building is only kept
		// if neither search nor the front pass found anything else.
		if (result != null && result.building != null)
		{
			result = SearchTarget(spell, false);

			if (result == null || result.building != null)
			{
				if (closestVictim != null)
				{
					return closestVictim;
				}
			}
		}

		if (result != null)
		{
			return result;
		}

		return closestVictim;
	}

	//=========================================

	bool IsCollectingEnergy(HeroDefaultSpell spell, Attackable target)
	{
		// Returns true while the hero should keep saving energy instead of firing; full energy
		// always means fire.
		if (spell.caster.EnergyPercent > 0.9999f)
		{
			return false;
		}

		// cycle is the time per shot. Example: cooldown 1, global cooldown 0.5 and cast time 0.5
		// give 1.5 s.
		var cycle = Mathf.Max(spell.config.CooldownDelay, spell.config.GlobalCooldown) + spell.config.CastTime;
		var affordableShots = (float)spell.caster.Energy / spell.CastCost[ResourceType.Energy];

		if (target != null)
		{
			var neededShots = spell.GetNeededShotCountToKill(target) - defaultAttackNeedeShotCalcError;
			// Stops saving when the stored energy already covers the shots needed to kill the
			// target, after subtracting the configured estimate error.
			if (neededShots <= affordableShots)
			{
				return false;
			}
		}

		// Stops saving when the hero cannot fire all stored shots before its estimated death.
		// Example: heroWillDieIn 3 with cycle 1.5 gives 2 casts; energy 60 at cost 20 affords 3,
		// and 2 <= 2 returns false.
		var successionalCasts = heroWillDieIn / cycle;
		if (!float.IsInfinity(heroWillDieIn))
		{
			if (successionalCasts <= affordableShots-1) 
				return false;
		}

		return true;
	}

	//=========================================

    IEnumerator CalculateEstimation(AttackSpell spell)
	{
		// Targeted spells score each enemy in range by its victims' damage value and keep the
		// best; untargeted spells score the area around the hero.
		var needTarget = spell.WantsTarget || spell.RequiresTouchInput != TouchInputKind.None;

		Attackable bestVictim = null;
		float maxCost = 0;

		if (needTarget)
		{
			while (true)
			{
				// The enemies are copied into a list, so the loop walks a fixed set even though it
				// yields between victims.
				var enemiesInRange = new List<Attackable>(The.Cells.GetEnemiesInRange(attackable, spell.config.AttackRange));

                foreach (var victim in enemiesInRange)
				{
					if (!Attackable.IsAlive(victim))
					{
						continue;
					}

					// The previous scan's best victim is kept until the scan reaches it again;
					// then the best is cleared and rebuilt from that victim onward.
					if (bestVictim == null || bestVictim == victim)
					{
						maxCost = 0;
						targets[spell] = bestVictim = null;
					}

					if (spell.CanBeTargeted(victim))
					{
						var victims = spell.GetVictims(attackable.Position, victim.Position, victim);
                    
						var totalDamagedCost = GetDamagedCost(victims, false);

						if (maxCost < totalDamagedCost)
						{
							bestVictim = victim;
							maxCost = totalDamagedCost;

							targets[spell] = bestVictim;
							cost[spell] = maxCost;
							importance[spell] = NormalizeImportance(spell, maxCost, spell.CastCost, victim);
						}

						// Yields one frame per scored victim, which spreads the work of a large
						// fight over many frames.
						yield return DelayFrame;
					}
				}

				actualCast[spell] = bestVictim != null;

				yield return Delay05;
			}
		}

		// Reached only by spells that need no target, because the targeted loop above never exits.
		while (true)
		{
			maxCost = GetDamagedCost(spell.GetVictims(attackable.Position, attackable.Position, null), false);

			cost[spell] = maxCost;
			importance[spell] = NormalizeImportance(spell, maxCost, spell.CastCost, null);
			actualCast[spell] = true;

            yield return Delay05;
		}
	}

	//=========================================

    IEnumerator CalculateEstimationFlameThrowler(AttackSpell spell)
    {
        while (true)
        {
            // The cost is a flat 100 per victim in reach, regardless of damage; with the
            // FlameThrower minimum of 250, three victims are needed at first.
            float maxCost = spell.GetVictims(attackable.Position, attackable.Position, null).Count*100;

            cost[spell] = maxCost;
            importance[spell] = NormalizeImportance(spell, maxCost, spell.CastCost, null);
            actualCast[spell] = true;
            yield return Delay05;
        }
    }

	//=========================================

	IEnumerator Attack(Spell spell)
	{
		// Attack and FlameThrower only pair an estimator with AttackBase; the two coroutines share
		// state through cost, importance, targets and actualCast.
		var attackSpell = spell as AttackSpell;

        StartCoroutine(CalculateEstimation(attackSpell));

        StartCoroutine(AttackBase(spell));

		yield break;
	}


    //=========================================

    IEnumerator FlameThrower(Spell spell)
    {
        var attackSpell = spell as AttackSpell;

        StartCoroutine(CalculateEstimationFlameThrowler(attackSpell));

        StartCoroutine(AttackBase(spell));

        yield break;
    }

    //=========================================

    IEnumerator AttackBase(Spell spell)
    {
        var grenadeSpell = spell as GrenadeSpell;

        float minCost;

        if (!OverrideMinCost.TryGetValue(spell.spellKind, out minCost))
        {
            minCost = DefaultMinCost;
        }

        // lastOkTime marks the last moment the spell was dead or unimportant; the cost threshold
        // falls one point per second after it.
        float lastOkTime = Time.time;

        while (true)
        {
            yield return Delay05;
            if (!Monster.IsAlive(monster))
            {
                lastOkTime = Time.time;
                continue;
            }

            if (importance[spell] < DefaultMinImportance)
            {
                lastOkTime = Time.time;
            }

            float maxCost = cost[spell];
            // Example: CallTheBomb has a minimum of 1000, so a cost of 940 is blocked until 60 s
            // of sustained importance have passed.
            if (maxCost < minCost - (Time.time - lastOkTime))
            {
                actualCast[spell] = false;
                continue;
            }

            Attackable bestVictim = targets[spell];

            if (allowedCast[spell])
            {
                // A spell that wants a target fires only at a living one in range and vision;
                // others fire with whatever target is stored.
                if (!spell.WantsTarget || Attackable.IsAlive(bestVictim) && IsInRange(spell, bestVictim))
                {
                    if(grenadeSpell!=null)
                    {
                        // A grenade that cannot be aimed at the victim skips this round instead of
                        // casting blind.
                        if(!grenadeSpell.AimAt(bestVictim, debugAI: false))
                        {
                            continue;
                        }
                    }

                    else if (spell.RequiresTouchInput == TouchInputKind.GraphPosition && bestVictim!=null)
                    {
                        spell.ProcessGraphTouchInput(bestVictim.graphTraveler.graphPosition);
                    }

                    if (enabled && spell.Cast(bestVictim))
                    {
                        OnCast(spell);
                    }
                }
            }
        }
    }
  

	//=========================================

	float NormResource(GameResources cost)
	{
		// Crystal counts double. Example: wood 100, crystal 50 and energy 20 give 100 + 100 + 20 =
		// 220.
		return cost[ResourceType.Wood] + cost[ResourceType.Crystal] * 2 + cost[ResourceType.Energy];
	}

	//=========================================

	void OnCast(Spell spell)
	{
	}

	//=========================================

	float GetDamagedCost(List<KeyValuePair<Attackable, float>> victims, bool allowHeroAsVistim)
	{
		float sum = 0;
		foreach (var rec in victims)
		{
			var victim = rec.Key;
			// Friends count -1, enemies +1 and neutrals 0, so hitting friends lowers the score.
			float friendLevel = attackable.player.IsFriend(victim.player) ? -1 : attackable.player.IsEnemy(victim.player) ? 1 : 0;
			// Damage is clamped to 0..MaxHP, so overkill adds nothing beyond the kill bonus.
			var damage = Mathf.Clamp(rec.Value, 0, victim.MaxHP);

			if (victim.monster != null)
			{
				float value = PlayerClass.NormResource(victim.monster.config.BuyCost);
				float killBonus = 0;
				if (victim.GetPredictedHP() - damage < 0)
				{
					killBonus = 0.25f;
				}

				// Example: an enemy worth 200 that takes 50 of 100 HP without dying adds 200 * 0.5
				// = 100; predicting its death adds 200 * 0.75 = 150.
				sum += friendLevel * value * (damage / victim.MaxHP + killBonus);

				if (victim.IsHero())
				{
					// In campaign games, unless hero targets are allowed, an enemy hero's extra
					// term is weighted at 1/30; the plain monster term above is already added at
					// full weight.
					if (!allowHeroAsVistim && Session.GameType == GameType.Campaign && attackable.player.IsEnemy(victim.player))
					{
						friendLevel /= 30;
					}

					if (victim.GetPredictedHP() - damage < 0)
					{
						killBonus = 2f; // hero is really important
					}

					sum += friendLevel * GetHeroCost(victim.monster) * (damage / victim.MaxHP + killBonus);
				}
			}

			if (victim.building != null)
			{
				// Buildings are valued at construction cost plus one level-1 upgrade cost per
				// extra level, then defense towers are weighted 10x and other buildings halved.
				float value = PlayerClass.NormResource(victim.building.config.ConstructionCost) + (victim.building.level-1)*PlayerClass.NormResource(victim.building.config.UpgradeIngameCost.MakeLevel(1));
				if (victim.building.buildingRole == BuildingRole.DefenseTower)
				{
					value *= 10;
				}
				else
				{
					value /= 2;
				}

				float killBonus = 0;
				if (victim.GetPredictedHP() - damage < 0)
				{
					killBonus = 1;
				}

				sum += friendLevel * value * (damage / victim.MaxHP + killBonus);
			}
		}

		return sum;
	}

	//=========================================

	int GetHeroCost(Monster monster)
	{
		if (attackable.player.IsEnemy(monster.attackable.player))
		{
			return 500;
		}

		return 1000; // it's more risky to kill a friend
	}

	//=========================================

	IEnumerator JetPack(Spell spell)
	{
		// Initial flight reach, used to score ground targets within a third of it.
		float distance = spell.config.Duration*spell.caster.graphTraveler.GetSpeed();
		
		while(true)	
		{
            yield return DelayFrame;
			actualCast[spell] = false;

			// Ground phase: scores enemies near the hero every half second and casts when allowed,
			// unless the hero is dying, disabled, or below 75% HP.
			while (spell.caster != null && !spell.caster.IsFlying())
			{
                yield return Delay05;

				if (spell.caster == null)
				{
					break;
				}

				var victims = new List<KeyValuePair<Attackable, float>>();

				foreach (var unit in The.Cells.GetEnemiesInRange(spell.caster, distance/3))
				{
					if (spell.CanBeTargeted(unit))
					{
						victims.Add(new KeyValuePair<Attackable, float>(unit, spell.config.AttackDamage));
					}
				}

				var damagedCost = GetDamagedCost(victims, true);

				importance[spell] = damagedCost / NormResource(spell.CastCost);

				actualCast[spell] = true;

				if (IsHeroDying() || !enabled || attackable.HpPercent < 0.75f)
				{
					actualCast[spell] = false;
					continue;
				}

				if (allowedCast[spell])
				{
					if (spell.Cast())
					{
						OnCast(spell);
					}
				}
			}

			// Flight phase: actualCast keeps its last value, so the spell can stay in the ranking
			// and its walkTarget can steer the hero.
			var flightTimer = new Timer(spell.config.Duration);

			while (spell.caster != null && spell.caster.IsFlying())
			{
                yield return Delay05;

				if (spell.caster == null)
				{
					break;
				}

				// Reach shrinks with the remaining flight time, so only enemies the hero can still
				// reach are chosen.
				distance = flightTimer.Left() * spell.caster.graphTraveler.GetSpeed();

				float minDistance = float.PositiveInfinity;
				Attackable bestVictim = null;

				foreach (var unit in The.Cells.GetEnemiesInRange(spell.caster, distance))
				{
					if (spell.CanBeTargeted(unit) && !unit.buffs.HasBuff(BuffType.Burning))
						// no more fire allowed, since it disappears from screen
					{
						float distanceToUnit = Vector3.Distance(spell.caster.Position, unit.Position);

						if (distanceToUnit < minDistance)
						{
							minDistance = distanceToUnit;
							bestVictim = unit;
						}
					}
				}

				walkTargets[spell] = bestVictim;
			}

			// Cleared on landing so the AI loop stops steering toward the last flight target.
			walkTargets[spell] = null;
		}
	}

    //=========================================

    IEnumerator SmokeGrenade(Spell spell)
    {
        var grenadeSpell = spell as SmokeGrenadeSpell;
        Vector3 lastSafePlace = Vector3.zero;

        while (true)
        {
			// Polls every half second while dying and every 2 s otherwise.
			bool heroDying = IsHeroDying();

			if (heroDying)
			{
				yield return Delay05;
			}
			else
			{
				yield return Delay2; 
			}

            if (!Monster.IsAlive(monster))
            {
                continue;
            }

			// A dying hero ranks the smoke at 100; otherwise it ranks barely above the minimum.
			importance[spell] = heroDying ? DefaultMinCost : 0.002f;

            // The safe place, computed with twice the smoke's power as range, is also published as
            // walkPlace for the AI loop.
            walkPlace[spell] = GetSafePlace(grenadeSpell.config.EffectPower*2);
            if (enabled && walkPlace[spell] != null)
            {
                var safePlace = walkPlace[spell].Value.GetRealPosition();
                // It wants to cast only when the safe place moved less than EffectPower since the
                // last check, so smoke is not thrown at a point that keeps jumping.
                actualCast[spell] = spell.CanCast(false) && Vector3.Distance(safePlace, lastSafePlace) < grenadeSpell.config.EffectPower;
                lastSafePlace = safePlace;

                var mainBuilding = monster.attackable.player.Enemy.Main;
				// When not dying, it does not throw smoke within EffectPower of the enemy main
				// building.
				if (!heroDying && actualCast[spell] && mainBuilding != null)
                {
                    var dist = Vector3.Distance(safePlace, mainBuilding.attackable.Position);
                    if (dist < grenadeSpell.config.EffectPower)
                    {
                        actualCast[spell] = false;
                    }
                }

                if (actualCast[spell] && allowedCast[spell])
                {
                    grenadeSpell.AimAtRaw(safePlace, 1, false); 
                    if (spell.Cast())
                    {
                        OnCast(spell);
                        // After a successful throw this coroutine pauses 45 s, so the smoke is not
                        // reused at once.
                        yield return new WaitForSeconds(45);
                    }
                }
                continue;
            }

            actualCast[spell] = false;
        }
    }

    //=========================================

    IEnumerator SteamReload(Spell spell)
    {
		// Reloading is only considered when the hero also owns SteamShot.
		var steamShot = monster.SpellContainer.Get(SpellKind.SteamShot);

        while (true)
		{
            yield return Delay2;
            if (!Monster.IsAlive(monster))
            {
                continue;
            }

            // Importance 1000 puts a wanted reload at the top of the ranking.
            importance[spell] = 1000;

            actualCast[spell] = false;

			// Reload is wanted below 70% energy, and only when no other spell currently granted by
			// allowedCast could be cast now.
			if (steamShot != null && enabled && spell.CanCast(false) && attackable.EnergyPercent < 0.7)
			{
                bool allowed = true;
                foreach (var entry in allowedCast)
				{
                    if (entry.Value && entry.Key != spell && entry.Key.CanCast(false))
					{
                        allowed = false;
						break;
					}
				}
			
				actualCast[spell] = allowed;

				if (actualCast[spell] && allowedCast[spell])
				{
					if (spell.Cast())
					{
						OnCast(spell);
					}
				}
			}
		}
	}

	//=========================================

	IEnumerator Follow(Spell spell)
	{
		while (true)
		{
            yield return Delay05;
            if (!Monster.IsAlive(monster))
            {
                continue;
            }

            // Follow is ranked at DefaultMinCost, and it only wants to cast near its own main
            // building, within 15 units.
            importance[spell] = DefaultMinCost;
            actualCast[spell] = false;

            if (enabled && spell.CanCast(false) && attackable.player.Main != null)
			{
				float distance = Vector3.Distance(attackable.player.Main.attackable.Position, attackable.Position);
				if (distance > 15)
					continue;
				bool allowed = true;
				foreach (var entry in allowedCast)
				{
					if (entry.Value && entry.Key != spell && entry.Key.CanCast(false))
					{
						allowed = false; // only one spell at a time
						break;
					}
				}
				if (!allowed)
					continue;
				bool anyTarget = false;;
				// Wanting to cast needs at least one valid target within the front and back
				// ranges.
				foreach (var target in The.Cells.GetAttackablesInRangeFrontBack(attackable.player.player, attackable, spell.config.AttackRange, spell.config.AttackRange2))
				{
					if (spell.CanBeTargeted(target))
					{
						anyTarget = true;
						break;
					}
				}
				actualCast[spell] = anyTarget;
				if (actualCast[spell] && allowedCast[spell])
				{
					if (spell.Cast())
					{
						OnCast(spell);
						// After a successful cast this coroutine waits 45 s before re-evaluating.
						yield return new WaitForSeconds(45);
					}
				}
			}
		}
	}

	//=========================================

	bool IsInRange(Spell spell, Attackable target)
	{
		return spell.IsInRangeAndVision(target);
	}

	//=========================================

	public override void ManualStart(bool isIdle)
	{
		base.ManualStart(isIdle);

		// Dictionary.Add throws on a repeated key, so ManualStart must run only once after each
		// ManualAwake.
		skills.Add(SpellKind.SteamReload, SteamReload);
		skills.Add(SpellKind.SteamShot, SteamShot);
		skills.Add(SpellKind.JetPack, JetPack);
		skills.Add(SpellKind.Grenade, Attack);
		skills.Add(SpellKind.SmokeGrenade, SmokeGrenade);
		skills.Add(SpellKind.FlameThrower, FlameThrower);
		skills.Add(SpellKind.Follow, Follow);
		skills.Add(SpellKind.CallTheBomb, Attack);
		skills.Add(SpellKind.Lightning, EnergySavingAttack);
		skills.Add(SpellKind.ChainLightning, Attack);
		skills.Add(SpellKind.BallLightning, Attack);
		skills.Add(SpellKind.Tornado, Attack);
		skills.Add(SpellKind.Blizzard, Attack);
		skills.Add(SpellKind.VolcanoEruption, Attack);
		skills.Add(SpellKind.Earthquake, Attack);
		skills.Add(SpellKind.AlienShot, EnergySavingAttack);

		if (attackable.player.Enemy != null)
		{
			// Reads the range of the enemy race's tier-1 default attack; if several are default
			// attacks, the last one wins.
			foreach (var spellKind in TiersSetup.GetSpells(attackable.player.Enemy.Race, 1))
			{
				var conf = SpellsSetup.GetSpellConfig(spellKind);

				if (conf.DefaultAttack)
				{
					enemyHeroRange = conf.AttackRange.GetValue(1);
				}
			}
		}

		defaultAttackNeedeShotCalcError = SkirmishSetup.DefaultAttackNeedeShotCalcError.GetIntValue(1);
		
		RunAI();
	}

	//=========================================

	public override void RunAI()
	{
		// AiRunning guards against starting a second AI coroutine; the coroutine is started by
		// name.
		if (!AiRunning)
		{
			AiRunning = true;

			StartCoroutine("AI");
		}
	}

	//=========================================

    bool IsHeroDying()
    {
        // Within 10 units of its own main building the hero is never treated as dying.
        if (attackable.player.Main != null && Vector3.Distance(attackable.Position, attackable.player.Main.transform.position) < 10)
        {
            return false;
        }

        if (!dying.IsEnded())
        {
            return dyingCache;
        }

        // The hero is dying when not in an ongoing hero duel and it is estimated to die within 2 s
        // or its predicted HP is below 25%.
        bool newValue = !IsHeroDuelOnce() && (heroWillDieIn < 2 || attackable.GetPredictedHPPercent() < 0.25f);

        if (dyingCache && !newValue && attackable.GetPredictedHPPercent() < 0.5f && attackable.EnergyPercent < 0.75f)
        {
            // убираться при волшебстве не стоит, чтобы было время ей побаловаться
            newValue = true;
        }

        // Every change restarts the dying timer, so the state holds for ChangeMoveDirectionDelay
        // and the hero does not flip between retreat and attack each tick.
        if (newValue != dyingCache)
        {
            dyingCache = newValue;
            dying = new Timer(ChangeMoveDirectionDelay);
        }

        return dyingCache;
    }

	//=========================================

    bool IsHeroDuelOnce()
    {
        if (duelEnded)
        {
            return false;
        }

        // Returns true until the first time no duel is seen; after that it stays false for the
        // rest of the object's life.
        if (!IsHeroDuelRaw())
        {
            duelEnded = true;
            return false;
        }

		return true;
    }

	//=========================================

    bool IsHeroDuelRaw()
    {
        // A duel means no enemy non-hero monster is within 15 units; with nobody nearby this also
        // returns true.
        foreach (var enemy in The.Cells.GetEnemiesInRange(attackable, 15))
        {
            if (attackable.player.IsEnemy(enemy.player) && enemy.monster!=null && !enemy.IsHero())
            {
                return false;
            }
        }
        return true;
    }

    //=========================================

	void StartSpellMonitoring(Spell spell, KeyValuePair<SpellKind, Func<Spell, IEnumerator>> skill)
	{
		// Every dictionary entry is added before the coroutine starts, because StartCoroutine runs
		// it up to its first yield and it reads the entries with the indexer.
		addedSpells.Add(skill.Key);
		allowedCast.Add(spell, false);
		actualCast.Add(spell, false);
		importance.Add(spell, 0);
		cost.Add(spell, 0);
		targets.Add(spell, null);
        walkTargets.Add(spell, null);
		walkPlace.Add(spell, null);
		StartCoroutine(skill.Value(spell));
	}

    //=========================================

    IEnumerator AI()
	{
		// Waits one frame before looking up the spells.
		yield return null;

		foreach (var skill in skills)
		{
			if (!addedSpells.Contains(skill.Key))
			{
                Spell spell = SpellContainer.Get(skill.Key);
				if (spell != null)
				{
					StartSpellMonitoring(spell, skill);
				}
			}
		}

		float lastTime = Time.time;
        float lastHp = attackable.HpPercent;

		while (IsAlive())
		{
			yield return Delay01;

			if (!Enabled())
			{
				// It iterates a copy so that allowedCast is not changed while being enumerated;
				// while disabled, no spell is granted a cast.
				foreach (var rec in new Dictionary<Spell, bool>(allowedCast))
				{
					allowedCast[rec.Key] = false;
				}

				continue;
			}

            heroDuel = IsHeroDuelRaw();

#pragma warning disable 168
            
			// Spells not monitored yet are picked up once unlocked and once their tier is
			// researched, so newly reachable spells join mid-game.
			foreach (var skill in skills)
			{
				if (!addedSpells.Contains(skill.Key)) 
				{
					if (!attackable.player.IsUnlocked(skill.Key, attackable.player.Race)) 
                    {
                        continue;
                    }

                    int tier = TiersSetup.GetSpellTier(attackable.player.Race, skill.Key);

					if (!attackable.player.IsTierResearched(tier))
					{
						continue;
					}

                    attackable.player.PreResearchSpell(skill.Key);

                    var spell = SpellContainer.Get(skill.Key);
                    if (spell != null)
                    {
                        StartSpellMonitoring(spell, skill);
                    }
                }
			}
#pragma warning restore 168

            if (lastHp < attackable.HpPercent)
            {
                heroWillDieIn = MaxDieTime;
            }
            else
            {
                // Example: HP 0.8 last tick, predicted 0.7 now, 0.1 s apart gives a speed of 1 per
                // second and a dieTime of 0.7 s; from 60 the estimate becomes 30.35.
                var dieSpeed = (lastHp - attackable.GetPredictedHPPercent()) / (Time.time - lastTime);
                var dieTime = attackable.GetPredictedHPPercent() / dieSpeed;
                // A zero loss rate gives an infinite time, and then the estimate grows by 10%
                // instead.
                if (float.IsInfinity(dieTime))
                {
                    dieTime = heroWillDieIn * 1.1f;
                }

                heroWillDieIn = Mathf.Lerp(heroWillDieIn, dieTime, 0.5f);
            }

            lastHp = attackable.HpPercent;
			lastTime = Time.time;

			var ordered = CheckAllowedSpells();

            // A dying hero retreats to the safe place at range 30, else to its main building, else
            // to its spawn. The rest of the tick, automatic spells included, is skipped.
            if (IsHeroDying())
            {
                var safePlace = GetSafePlace(SafeDistanceOnDying);
                if (safePlace != null)
                {
                    monster.StartMove(safePlace.Value);
                }
				else if (attackable.player.Main != null)
				{
					monster.StartMove(attackable.player.Main.graphTraveler.graphPosition);
				}
				else
				{
					monster.StartMove(attackable.player.HeroGraph.Spawn.GetAnyGraphPosition());
				}
                continue;
            }

            if (lastMoveTimer.IsEnded())
            {
                lastMoveTimer = new Timer(ChangeMoveDirectionDelay);

                // Only the top-ranked spell that has a walk place, a walk target, or a castable
                // target decides the move; walk place beats walk target, which beats target.
                foreach (var spell in ordered)
                {
                    if (walkPlace[spell] != null)
                    {
                        monster.StartMove(walkPlace[spell].Value);
						break;
                    }

                    if (walkTargets[spell] != null)
                    {
                        var defaultTargetPosition = walkTargets[spell].graphTraveler.graphPosition;
                        monster.StartMove(defaultTargetPosition);
                        break;
                    }
					if (targets[spell] != null && spell.CanCast(false))
					{
						var defaultTargetPosition = targets[spell].graphTraveler.graphPosition;
						
						// A castable target in range stops the hero so it can fire; otherwise the
						// hero walks to it.
						if (!spell.IsInRange(targets[spell]))
						{
							monster.StartMove(defaultTargetPosition); // remove statement if it too heavy 
						}
						else
						{
							monster.StopMove();
						}
						break;
					}
				}
			}

			foreach (var spell in SpellContainer.allSpells)
			{
				// Every automatic spell except the default attack is cast on every enabled,
				// non-dying tick.
				if (spell != SpellContainer.DefaultSpell && spell.config.Automatic)
				{
					spell.Cast(null, true);
				}
			}
		}
	}

	//=========================================

	List<Spell> CheckAllowedSpells()
	{		
		var ordered = new List<Spell>();

		foreach(var spell in importance.Keys)
		{
			if(actualCast[spell])
			{
				ordered.Add(spell);
			}
		}

		// Sorts by importance from high to low through the sign of the difference.
		ordered.Sort((x, y) => (int) Mathf.Sign(importance[y] - importance[x]));

		foreach (var rec in importance)
		{
			allowedCast[rec.Key] = false;
		}

		int calculateWood = 0;
		int calculateCrystal = 0;

		// The spells are tried in rank order; the first one that is researched, castable apart
		// from cost, above its threshold and affordable is granted, and the search stops.
		foreach (var spell in ordered)
		{
			// Wood and crystal are summed for every spell tried, up to and including the granted
			// one.
			calculateWood += spell.CastCost[ResourceType.Wood];
			calculateCrystal += spell.CastCost[ResourceType.Crystal];

			attackable.player.AllowSkirmishSpell(spell.spellKind);

			if (actualCast[spell])
			{
				if (attackable.player.IsSpellResearched(spell.spellKind))
				{
					if (spell.CanCastIgnoringMoneyCheck() && IsAllowedImportance(spell, importance[spell]))
					{
						allowedCast[spell] = attackable.player.Fits(spell.CastCost);
						if (allowedCast[spell])
						{
							break;
						}
					}
				}
			}
		}

		// Reserves the summed wood and crystal. Example: a top spell needing 100 wood that does
		// not fit, then a granted one costing 50 crystal, reserves 100 wood and 50 crystal.
		if (calculateWood > 0 || calculateCrystal > 0)
		{
			attackable.player.ReserveForSkirmishSpells(new GameResources(calculateWood, calculateCrystal, 0, 0));
		}

		return ordered;
	}

	//============================================================================================================

	bool IsAllowedImportance(Spell spell, float importance)
	{
		float minImportance;
		
		// A per-kind override replaces the default minimum instead of adding to it.
		if (OverrideMinImportance.TryGetValue(spell.spellKind, out minImportance))
		{
			return importance >= minImportance;
		}
		return importance >= DefaultMinImportance;
	}

	//=========================================

	bool Enabled()
	{
		// Other players' heroes always run; the local player's hero pauses while input is blocked,
		// unless the cinematic flag allows it.
		return attackable.player != The.Players.Local || !UI.InputIsBlocked() || The.gameLogic.SkirmishAiInCinematicEnabled;
	}
}
