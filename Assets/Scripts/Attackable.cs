/*
 * Tracks a unit's health, energy, category flags and buffs, and keeps other network peers in step
 * through RPCs. Incoming hits are buffered in negativeAccumulator and flushed from Update by
 * ApplyHit once a time, frame or size threshold trips; ApplyHit broadcasts the batch total and
 * ApplyHitRaw applies the HP loss, effects and sounds. Heals and energy gains apply locally at
 * once and are summed in accumulators that the network owner sends in batches. PredictHit and
 * UnpredictHit let attackers estimate remaining HP before damage lands. ManualAwake clears config,
 * so it must be assigned, as SetConfig does, before ManualStart reads InitialEnergy from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Attackable : LivingCreature
{
	public GameObject AutohealIndicator;
	
	public Vector3 damageZoneOffset
	{
		get;
		private set;
	}
	
	public GameObject hitTarget
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Buffered damage is flushed 0.4 seconds after the first hit of a batch.
	/// </summary>
	private const float MaxAccumulateTime = 0.4f;
	
	/// <summary>
	/// Also flushed when more than two frames pass without a new hit.
	/// </summary>
	private const int MaxAccumulateFrames = 2;
	
	/// <summary>
	/// Also flushed once the buffer reaches 10% of MaxHP.
	/// </summary>
	private const float MaxAccumulateHP = 0.1f;
	
	/// <summary>
	/// Absolute HP amount, not a fraction, above which the owner sends buffered healing.
	/// </summary>
	private const float MaxPositiveAccumulateHP = 0.025f;
	
	/// <summary>
	/// Resets state to defaults, then caches sibling components; hitTarget stays this object unless
	/// ManualStart finds a tagged child.
	/// </summary>
	public void ManualAwake()
	{
		base.ManualAwake();
		this.cinematicHp = false;
		this.Category = UnitCategory.None;
		this.damageZoneOffset = default(Vector3);
		this.hitTarget = null;
		this.AutohealIndicator = null;
		this.HP = null;
		this.Energy = null;
		this.MaxHP = 0f;
		this.config = null;
		this.ai = null;
		this.monster = null;
		this.building = null;
		this.BuildingPrefabConfig = null;
		this.UnitPrefabConfig = null;
		this.isNetworkOwner = false;
		this.AutoHealEnabled = false;
		this.lastHitTime = float.NegativeInfinity;
		this.lastEnergyUseTime = float.NegativeInfinity;
		this.energyExpStart = float.NegativeInfinity;
		this.AutoHealSpeed = 0f;
		this.predictHits = 0f;
		this.negativeAccumulator = 0f;
		this.positiveNetworkAccumulator = 0f;
		this.firstAccumulateTime = null;
		this.firstAccumulateEffect = DamageEffect.None;
		this.MaxEnergyAccumulate = 0f;
		this.spawnDamageText = null;
		this.predictionErrorReported = false;
		// int.MaxValue means no hit is buffered; Update checks it before subtracting frame counts.
		this.lastAccumulateFrame = int.MaxValue;
		this.networkEnergyAccumulator = 0f;
		this.killer = null;
		this.armor = null;
		this.lastPredictHitTime = 0f;
		this.isDeadForced = false;
		this.AutoMedPackEnabled = false;
		this.buffs = new BuffContainer();
		this.monster = base.GetComponent<Monster>();
		this.building = base.GetComponent<Building>();
		this.BuildingPrefabConfig = base.GetComponent<BuildingPrefabConfig>();
		this.UnitPrefabConfig = base.GetComponent<UnitPrefabConfig>();
		this.healthBar = base.GetComponent<HealthBar>();
		this.hitTarget = this.gameObject;
		this.isAlive = true;
		// Energy gains are broadcast once they exceed 5% of MaxEnergy; ManualStart lowers this
		// when ShowBullets is set.
		this.MaxEnergyAccumulate = 0.05f;
		this.predictionErrorReported = false;
		this.predictions = new Dictionary<Attackable, float>();
		this.predictTargetCount = 0;
	}
	
	public void ManualStart(bool isOwner)
	{
		this.ManualStart();
		The.Cells.Add(this);
		this.IsNetworkOwner = isOwner;
		// Monsters offset the damage zone by their prefab setting, other units use zero; a child
		// tagged hitTarget overrides both.
		this.damageZoneOffset = ((!(this.monster != null)) ? Vector3.zero : new Vector3(0f, this.monster.InternalPrefabConfig.DamageZoneOffset));
		// GetComponentsInChildren includes this object itself; with several tagged transforms the
		// last one visited wins.
		foreach (Transform child in base.GetComponentsInChildren<Transform>())
		{
			if (child.tag == "hitTarget")
			{
				this.damageZoneOffset = Vector3.zero;
				this.hitTarget = child.gameObject;
			}
		}
		this.Energy = this.config.InitialEnergy;
		this.Category = this.config.Category;
		this.AutoHealSpeed = this.config.HpRegenSpeed;
		// Starts the clock that the energy regen multiplier in Update grows from.
		this.energyExpStart = Time.time;
		this.isAlive = true;
		if (this.ShowBullets)
		{
			// Makes nearly every energy change get broadcast.
			this.MaxEnergyAccumulate = 0.0001f;
		}
	}
	
	internal UnitCategory Category
	{
		get;
		private set;
	}
	
	public override bool IsNetworkOwner
	{
		get
		{
			return this.isNetworkOwner && NetworkLogic.IsNetworkGame();
		}
		set
		{
			this.isNetworkOwner = value;
		}
	}
	
	/// <summary>
	/// One spawned effect instance per effect kind, created on first use and reused for later hits.
	/// </summary>
	private Dictionary<DamageEffect, DamageEffectPrefab> damageEffects = new Dictionary<DamageEffect, DamageEffectPrefab>();
	
	private float lastHitTime = float.NegativeInfinity;
	
	private float lastEnergyUseTime = float.NegativeInfinity;
	
	private float energyExpStart = float.NegativeInfinity;
	
	private int lastAccumulateFrame = int.MaxValue;
	
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so this is only called after TryGetValue misses,
	/// as ApplyHitRaw does.
	/// </summary>
	private DamageEffectPrefab CreateDamageEffect(DamageEffect damageEffect)
	{
		Transform effectTransform = UnityEngine.Object.Instantiate(PrefabLibrary.GetDamageEffectPrefab(damageEffect).transform, this.hitTarget.transform.position, Quaternion.identity) as Transform;
		effectTransform.position = this.hitTarget.transform.position;
		effectTransform.parent = base.transform;
		DamageEffectPrefab effectPrefab = effectTransform.GetComponent<DamageEffectPrefab>();
		this.damageEffects.Add(damageEffect, effectPrefab);
		return effectPrefab;
	}
	
	/// <summary>
	/// Returns the first enum value, in Enum.GetValues order, that shares a bit with both masks;
	/// None is 0 and so never matches. With A=1, B=2, C=4, first A|B and second B|C leave common 2
	/// and return B.
	/// </summary>
	public static DamageEffect CrossDamageEffect(DamageEffect first, DamageEffect second)
	{
		DamageEffect commonEffects = first & second;
		foreach (DamageEffect candidate in Enum.GetValues(typeof(DamageEffect)))
		{
			if ((commonEffects & candidate) != DamageEffect.None)
			{
				return candidate;
			}
		}
		return DamageEffect.None;
	}
	
	public float HpPercent
	{
		get
		{
			return Mathf.Clamp01(this.HP / this.MaxHP);
		}
	}
	
	public float EnergyPercent
	{
		get
		{
			return Mathf.Clamp01(this.Energy / this.config.MaxEnergy);
		}
	}
	
	/// <summary>
	/// Removing from The.Cells and clearing isAlive stops the per-frame logic in Update and makes
	/// ApplyHit return 0.
	/// </summary>
	internal void Die()
	{
		The.Cells.Remove(this);
		this.isAlive = false;
	}
	
	public void AddBuff(Buff value)
	{
		this.buffs.Add(value);
	}
	
	public void RemoveBuff(Buff value)
	{
		this.buffs.RemoveBuff(value);
	}
	
	public override bool IsAlive()
	{
		return this.isAlive;
	}
	
	public static bool IsAlive(Attackable target)
	{
		return target != null && target.IsAlive();
	}
	
	/// <summary>
	/// Also true when another peer forced death through DieClientRPC, even while HP is still above
	/// zero.
	/// </summary>
	public bool IsAlmostDead()
	{
		return this.HP <= 0f || this.isDeadForced;
	}
	
	internal BuffContainer buffs;
	
	internal float MaxHP;
	
	internal pfloat HP;
	
	internal pfloat Energy;
	
	internal UnitLevelConfig config;
	
	internal AbstractAI ai;
	
	internal Monster monster;
	
	internal Building building;
	
	internal BuildingPrefabConfig BuildingPrefabConfig;
	
	internal UnitPrefabConfig UnitPrefabConfig;
	
	internal bool isNetworkOwner;
	
	private bool isAlive;
	
	internal bool AutoHealEnabled;
	
	internal float AutoHealSpeed;
	
	/// <summary>
	/// Sum of damage announced through PredictHit and not yet retracted.
	/// </summary>
	private float predictHits;
	
	/// <summary>
	/// Damage received since the last flush.
	/// </summary>
	private float negativeAccumulator;
	
	/// <summary>
	/// Healing applied locally but not yet sent to other peers.
	/// </summary>
	private float positiveNetworkAccumulator;
	
	/// <summary>
	/// Null while the buffer is empty; otherwise the time of the batch's first hit.
	/// </summary>
	private float? firstAccumulateTime;
	
	/// <summary>
	/// The first hit's effects, not later ones', are used when the batch is flushed.
	/// </summary>
	private DamageEffect firstAccumulateEffect;
	
	private float MaxEnergyAccumulate;
	
	/// <summary>
	/// Set by SetMaxHpCinematic; blocks AddHP, SetMaxHP and config-driven MaxHP changes.
	/// </summary>
	private bool cinematicHp;
	
	internal void HitWithConfig(SpellLevelConfig config, PlayerClass aggressor)
	{
		this.Hit(config.GetDamage(this), config.DamageEffects, null, aggressor);
	}
	
	/// <summary>
	/// Buffs adjust damage first; only the owner, or any instance offline, informs the AI and
	/// building. Negative damage returns before killer is recorded, so Hit never heals; zero damage
	/// still records the killer and starts the batch clock.
	/// </summary>
	internal void Hit(float damage, DamageEffect hitEffects, Attackable caster = null, PlayerClass aggressor = null)
	{
		damage = this.buffs.OnAttacked(damage);
		if (this.IsNetworkOwner || !NetworkLogic.IsNetworkGame())
		{
			if (this.ai != null)
			{
				this.ai.OnHit(damage);
			}
			if (this.building != null)
			{
				this.building.OnHit(damage);
			}
		}
		if (caster != null)
		{
			caster.buffs.OnAttack();
		}
		if (damage < 0f)
		{
			return;
		}
		this.killer = aggressor;
		this.AccumulateNegative(damage, hitEffects);
	}
	
	private void AccumulateNegative(float damage, DamageEffect lastHitEffects)
	{
		this.negativeAccumulator += damage;
		if (this.firstAccumulateTime == null)
		{
			this.firstAccumulateTime = new float?(Time.time);
			this.firstAccumulateEffect = lastHitEffects;
		}
		this.lastAccumulateFrame = Time.frameCount;
	}
	
	/// <summary>
	/// Returns 0 without clearing the buffer when dead. The buffer is reset before sending, and
	/// amounts up to 0.0001 are applied locally without a broadcast. Hits of 3 and 5 in consecutive
	/// frames go out as one RPC carrying 8.
	/// </summary>
	public float ApplyHit()
	{
		if (!this.IsAlive())
		{
			return 0f;
		}
		float damage = this.negativeAccumulator;
		this.negativeAccumulator = 0f;
		this.firstAccumulateTime = null;
		this.lastAccumulateFrame = int.MaxValue;
		if (NetworkLogic.IsNetworkGame() && damage > 0.0001f)
		{
			base.networkView.RPC("ApplyHitRPC", RPCMode.Others, new object[]
			{
				damage,
				(int)this.firstAccumulateEffect
			});
		}
		this.ApplyHitRaw(damage, this.firstAccumulateEffect);
		return damage;
	}
	
	[RPC]
	private void ApplyHitRPC(float damage, int hitEffects)
	{
		this.ApplyHitRaw(damage, (DamageEffect)hitEffects);
		this.SpawnDamageText(damage);
	}
	
	/// <summary>
	/// A live AccumulatedNumber is reused, so quick successive batches add into one number; a new
	/// one is spawned when none exists or it expired.
	/// </summary>
	private void SpawnDamageText(float damage)
	{
		Vector3 position = base.transform.position + this.config.HealthBarOffset;
		if (this.spawnDamageText == null || this.spawnDamageText.IsExpired())
		{
			TextAnimation textAnimation = GuiBase.SpawnDamageText(position);
			if (textAnimation != null)
			{
				this.spawnDamageText = textAnimation.GetComponent<AccumulatedNumber>();
				this.spawnDamageText.Add(damage);
			}
		}
		else
		{
			this.spawnDamageText.Add(damage);
			this.spawnDamageText.UpdatePosition(position);
		}
	}
	
	/// <summary>
	/// Damage is capped at current HP, so effects and player.OnHit get only the HP actually lost:
	/// HP 20 hit by 50 passes on 20.
	/// </summary>
	private void ApplyHitRaw(float damage, DamageEffect hitEffects)
	{
		this.lastHitTime = Time.time;
		if (damage > this.HP)
		{
			damage = this.HP;
		}
		this.HP = Mathf.Clamp(this.HP - damage, 0f, this.MaxHP);
		// Below 15% HP with the med pack enabled, the monster's Healing spell is cast on itself.
		if (this.HpPercent < 0.15f && this.AutoMedPackEnabled)
		{
			Spell spell = this.monster.SpellContainer.Get(SpellKind.Healing);
			if (spell != null)
			{
				spell.Cast(this, true, false);
			}
		}
		DamageEffect damageEffect = Attackable.CrossDamageEffect(this.config.DamageEffects, hitEffects);
		if (damageEffect != DamageEffect.None)
		{
			DamageEffectPrefab damageEffectPrefab;
			if (!this.damageEffects.TryGetValue(damageEffect, out damageEffectPrefab))
			{
				damageEffectPrefab = this.CreateDamageEffect(damageEffect);
			}
			damageEffectPrefab.Make(this.hitTarget.transform, damage);
		}
		this.player.OnHit(damage);
		if (this.UnitPrefabConfig != null)
		{
			this.UnitPrefabConfig.HitSound.Play(base.transform.position);
		}
		else if (this.BuildingPrefabConfig != null)
		{
			this.BuildingPrefabConfig.HitSound.Play(base.transform.position);
		}
		// Tells other peers to treat this unit as dead.
		if (this.IsAlmostDead() && !this.IsOwner)
		{
			base.networkView.RPC("DieClientRPC", RPCMode.Others, new object[0]);
		}
	}
	
	[RPC]
	private void DieClientRPC()
	{
		this.isDeadForced = true;
	}
	
	internal bool IsDamaged()
	{
		return this.HP < this.MaxHP;
	}
	
	/// <summary>
	/// Healing past MaxHP is trimmed, e.g. HP 95 of 100 plus 10 adds 5, and nothing happens at full
	/// HP. Update sends the sum only from the network owner.
	/// </summary>
	internal void AddHP(float amount)
	{
		if (this.cinematicHp)
		{
			return;
		}
		if (this.HP + amount > this.MaxHP)
		{
			amount = this.MaxHP - this.HP;
		}
		if (amount <= 0f)
		{
			return;
		}
		this.positiveNetworkAccumulator += amount;
		this.AddHpRaw(amount);
	}
	
	[RPC]
	private void AddHpRPC(float amount)
	{
		this.AddHpRaw(amount);
	}
	
	private void AddHpRaw(float amount)
	{
		this.HP = Mathf.Clamp(this.HP + amount, 0f, this.MaxHP);
	}
	
	/// <summary>
	/// Per frame: buffs, then while alive the cell update, prediction check, damage flush, network
	/// batches and regeneration; the heal indicator is refreshed even when dead.
	/// </summary>
	private void Update()
	{
		base.Update();
		this.buffs.Update();
		bool autoHealing = false;
		if (this.IsAlive())
		{
			The.Cells.Update(this);
			// Warns once when predicted damage has lingered over 30 seconds since the last
			// PredictHit, listing what each sender still has predicted.
			if (this.predictHits > 0.0001f && this.lastPredictHitTime + 30f < Time.time && !this.predictionErrorReported)
			{
				this.predictionErrorReported = true;
				Debug.LogWarning(">>>>>>>>>>>>>>>>>> Prediction failed for " + base.name);
				foreach (KeyValuePair<Attackable, float> prediction in this.predictions)
				{
					if (prediction.Key != null)
					{
						Debug.LogWarning(prediction.Key + " = " + prediction.Value);
					}
				}
			}
			// Flushes when any holds: 0.4 seconds since the first hit, over two frames since the
			// last, the buffer is lethal, or it reaches 10% of MaxHP. With MaxHP 200 a buffered 20
			// flushes at once.
			if (this.negativeAccumulator > 0f && (this.firstAccumulateTime != null && this.firstAccumulateTime.Value + MaxAccumulateTime < Time.time || (this.lastAccumulateFrame != int.MaxValue && Time.frameCount - this.lastAccumulateFrame > MaxAccumulateFrames) || this.negativeAccumulator >= this.HP || this.negativeAccumulator >= this.MaxHP * MaxAccumulateHP))
			{
				// Grouped monsters leave the flush to the group entry for their kind.
				if (this.monster == null || this.monster.Group == null)
				{
					float damage = this.ApplyHit();
					if (damage > 0.5f)
					{
						this.SpawnDamageText(damage);
					}
				}
				else
				{
					this.monster.Group[this.monster.MonsterKind].ApplyHit();
				}
			}
			// With MaxEnergy 100 and threshold 0.05, gains are sent once above 5 points.
			if (this.IsNetworkOwner && this.networkEnergyAccumulator / this.config.MaxEnergy > this.MaxEnergyAccumulate)
			{
				base.networkView.RPC("AddEnergyRPC", RPCMode.Others, new object[]
				{
					this.networkEnergyAccumulator
				});
				this.networkEnergyAccumulator = 0f;
			}
			if (this.IsNetworkOwner)
			{
				// Sends healing above 0.025 HP, or any remainder once HP is full so the last bit
				// still reaches peers.
				if (this.positiveNetworkAccumulator > MaxPositiveAccumulateHP || (this.positiveNetworkAccumulator > 0f && this.HpPercent > 0.9999f))
				{
					base.networkView.RPC("AddHpRPC", RPCMode.Others, new object[]
					{
						this.positiveNetworkAccumulator
					});
					this.positiveNetworkAccumulator = 0f;
				}
			}
			if (!this.IsAlmostDead() && this.IsOwner && this.AutoHealEnabled)
			{
				// Healing starts AutoHealDelay seconds after the last hit; AutoHealSpeed is per
				// second, so it is scaled by deltaTime.
				if (this.lastHitTime + this.config.AutoHealDelay < Time.time && this.HpPercent < 1f)
				{
					this.AddHP(this.AutoHealSpeed * Time.deltaTime);
					autoHealing = true;
				}
				if (this.lastEnergyUseTime + this.config.EnergyRegenDelay < Time.time)
				{
					// The multiplier grows linearly with time since energyExpStart, clamped to [1,
					// EnergyMaxMult]: EnergyMult 0.5 after 6 seconds gives 3, unless capped lower.
					// A start in the future gives a negative span, which clamps to 1.
					float energyMultiplier = Mathf.Clamp(this.config.EnergyMult * (Time.time - this.energyExpStart), 1f, this.config.EnergyMaxMult);
					float energyPoints = energyMultiplier * this.GetEnergyRegenSpeed() * Time.deltaTime;
					this.AddEnergy(energyPoints);
				}
			}
		}
		// Buildings under construction leave the indicator untouched.
		if (this.AutohealIndicator != null && (this.building == null || this.building.state != Building.State.Construction))
		{
			this.AutohealIndicator.SetActive(autoHealing);
		}
	}
	
	/// <summary>
	/// With the HP flag set, regen scales with health: half HP gives half speed.
	/// </summary>
	private float GetEnergyRegenSpeed()
	{
		if (this.config.EnergyRegenDependOnHp)
		{
			return this.config.EnergyRegenSpeed * this.HpPercent;
		}
		return this.config.EnergyRegenSpeed;
	}
	
	public void AddEnergy(float energyPoints)
	{
		this.AddEnergyRaw(energyPoints);
		this.networkEnergyAccumulator += energyPoints;
	}
	
	/// <summary>
	/// Turns the target into a delta so it follows the AddEnergy path: Energy 30 set to 50 adds 20.
	/// </summary>
	public void SetEnergy(float energy)
	{
		float delta = energy - this.Energy;
		this.AddEnergyRaw(delta);
		this.networkEnergyAccumulator += delta;
	}
	
	[RPC]
	private void AddEnergyRPC(float energyPoints)
	{
		this.AddEnergyRaw(energyPoints);
	}
	
	/// <summary>
	/// Notifies only on a real change; at full energy the multiplier clock restarts, so regen after
	/// the next spend starts at multiplier 1.
	/// </summary>
	private void AddEnergyRaw(float addedEnergyPoints)
	{
		float previousEnergy = this.Energy;
		this.Energy = Mathf.Clamp(this.Energy + addedEnergyPoints, 0f, this.config.MaxEnergy);
		if (Math.Abs(previousEnergy - this.Energy) > 0.0001f)
		{
			this.NotifyEnergyChange();
		}
		if (this.EnergyPercent > 0.9999f)
		{
			this.energyExpStart = Time.time;
		}
	}
	
	/// <summary>
	/// Only the local player's hero raises the resource notification.
	/// </summary>
	private void NotifyEnergyChange()
	{
		if (this.monster != null && this.monster.IsHero && this.player == The.Players.Local)
		{
			The.gameLogic.gui.NotifyResourcesGathered();
		}
	}
	
	/// <summary>
	/// Adds FollowTarget if missing, parents and registers the instance, and destroys it after
	/// duration seconds.
	/// </summary>
	public Transform InstatiateAndPin(Transform prefab, float duration)
	{
		Transform instance = UnityEngine.Object.Instantiate(prefab) as Transform;
		FollowTarget followTarget = instance.GetComponent<FollowTarget>();
		if (followTarget == null)
		{
			followTarget = instance.gameObject.AddComponent<FollowTarget>();
		}
		followTarget.target = base.transform;
		instance.parent = base.transform;
		this.AddRenderer(instance);
		UnityEngine.Object.Destroy(instance.gameObject, duration);
		return instance;
	}
	
	/// <summary>
	/// Spawns locally through the RPC body, then asks other peers to do the same; returns null, not
	/// the instance.
	/// </summary>
	public Transform NetworkInstatiateAndPin(string prefabName, float duration)
	{
		this.InstatiateAndPinRPC(prefabName, duration);
		if (NetworkLogic.IsNetworkGame())
		{
			base.networkView.RPC("InstatiateAndPinRPC", RPCMode.Others, new object[]
			{
				prefabName,
				duration
			});
		}
		return null;
	}
	
	[RPC]
	private void InstatiateAndPinRPC(string prefabName, float duration)
	{
		// The loaded resource must be a GameObject.
		Transform prefab = (UnityEngine.Resources.Load(prefabName) as GameObject).transform;
		this.InstatiateAndPin(prefab, duration);
	}
	
	public void ChangeUnitCategory(UnitCategory oldCategory, UnitCategory newCategory)
	{
		this.ChangeUnitCategoryRaw(oldCategory, newCategory);
		if (this.IsNetworkOwner)
		{
			base.networkView.RPC("ChangeUnitCategoryRPC", RPCMode.Others, new object[]
			{
				(int)oldCategory,
				(int)newCategory
			});
		}
	}
	
	[RPC]
	private void ChangeUnitCategoryRPC(int oldCategory, int newCategory)
	{
		this.ChangeUnitCategoryRaw((UnitCategory)oldCategory, (UnitCategory)newCategory);
	}
	
	/// <summary>
	/// Clears the old bits, then sets the new ones; SetInvul passes None as old, so nothing is
	/// cleared.
	/// </summary>
	private void ChangeUnitCategoryRaw(UnitCategory oldCategory, UnitCategory newCategory)
	{
		this.Category &= ~oldCategory;
		this.Category |= newCategory;
	}
	
	/// <summary>
	/// Locks health against later MaxHP and healing changes.
	/// </summary>
	public void SetMaxHpCinematic(float hp)
	{
		this.cinematicHp = true;
		this.MaxHP = hp;
		this.HP = hp;
	}
	
	/// <summary>
	/// HP is left unchanged; HpPercent clamps if HP now exceeds the new maximum.
	/// </summary>
	public void SetMaxHP(float hp)
	{
		if (this.cinematicHp)
		{
			return;
		}
		this.MaxHP = hp;
		if (this.isNetworkOwner)
		{
			base.networkView.RPC("SetMaxHpRPC", RPCMode.Others, new object[]
			{
				hp
			});
		}
	}
	
	[RPC]
	public void SetMaxHpRPC(float hp)
	{
		this.MaxHP = hp;
	}
	
	public bool IsPredictedAlive()
	{
		return this.IsAlive() && this.GetPredictedHP() > 0f;
	}
	
	/// <summary>
	/// Counts 95% of predicted damage: HP 100 with 50 predicted gives 52.5.
	/// </summary>
	public float GetPredictedHP()
	{
		return this.HP - this.predictHits * 0.95f;
	}
	
	public float GetPredictedHPPercent()
	{
		return Mathf.Clamp01(this.GetPredictedHP() / this.MaxHP);
	}
	
	public bool IsPredictedAsTarget()
	{
		return this.predictTargetCount >= 1;
	}
	
	/// <summary>
	/// HP once the buffered damage is applied.
	/// </summary>
	public float HpWithAccumulator
	{
		get
		{
			return this.HP - this.negativeAccumulator;
		}
	}
	
	/// <summary>
	/// Buildings never track predictions; per-sender totals feed only the warning in Update.
	/// </summary>
	public void PredictHit(float hp, Attackable sender)
	{
		if (sender != null && this.AllowPrediction())
		{
			this.lastPredictHitTime = Time.time;
			this.predictHits += hp;
			if (!this.predictions.ContainsKey(sender))
			{
				this.predictions.Add(sender, 0f);
			}
			this.predictions[sender] += hp;
		}
	}
	
	/// <summary>
	/// The total is floored at zero and a sender's entry is dropped once below 0.0001; this != null
	/// uses Unity's destroyed-object check.
	/// </summary>
	public void UnpredictHit(float hp, Attackable sender)
	{
		if (sender != null && this != null && this.AllowPrediction())
		{
			this.predictHits = Mathf.Max(0f, this.predictHits - hp);
			if (this.predictions.ContainsKey(sender))
			{
				this.predictions[sender] -= hp;
				if (this.predictions[sender] < 0.0001f)
				{
					this.predictions.Remove(sender);
				}
			}
		}
	}
	
	private bool AllowPrediction()
	{
		return this.building == null;
	}
	
	public void ConsumeEnergy(int energyPoints)
	{
		this.WithdrawEnergyRaw(energyPoints);
		if (this.IsNetworkOwner)
		{
			base.networkView.RPC("WithdrawEnergyRPC", RPCMode.Others, new object[]
			{
				energyPoints
			});
		}
	}
	
	/// <summary>
	/// The owner takes the normal path; otherwise energy is withdrawn locally and broadcast in any
	/// network game.
	/// </summary>
	public void StealEnergyRemoteMonster(int energyPoints)
	{
		if (this.IsNetworkOwner)
		{
			this.ConsumeEnergy(energyPoints);
			return;
		}
		this.WithdrawEnergyRaw(energyPoints);
		if (NetworkLogic.IsNetworkGame())
		{
			base.networkView.RPC("StealEnergyRPC", RPCMode.Others, new object[]
			{
				energyPoints
			});
		}
	}
	
	[RPC]
	public void StealEnergyRPC(int energyPoints)
	{
		this.WithdrawEnergyRaw(energyPoints);
	}
	
	[RPC]
	public void WithdrawEnergyRPC(int energyPoints)
	{
		this.WithdrawEnergyRaw(energyPoints);
	}
	
	/// <summary>
	/// Stamping lastEnergyUseTime pauses regen for EnergyRegenDelay, and energyExpStart is moved to
	/// when regen resumes so the multiplier restarts at 1.
	/// </summary>
	public void WithdrawEnergyRaw(int energyPoints)
	{
		float previousEnergy = this.Energy;
		this.Energy = Mathf.Clamp(this.Energy - (float)energyPoints, 0f, this.config.MaxEnergy);
		this.lastEnergyUseTime = Time.time;
		this.energyExpStart = Time.time + this.config.EnergyRegenDelay;
		if (Math.Abs(previousEnergy - this.Energy) > 0.0001f)
		{
			this.NotifyEnergyChange();
		}
	}
	
	public void UnpredictTarget(Attackable attackable)
	{
		this.predictTargetCount--;
	}
	
	/// <summary>
	/// Counts attackers that chose this unit; IsPredictedAsTarget tests for at least one.
	/// </summary>
	public void PredictTarget(Attackable attackable)
	{
		this.predictTargetCount++;
	}
	
	/// <summary>
	/// HP is not changed here, only the maximum and regen speed.
	/// </summary>
	public void SetConfig(UnitLevelConfig unitConfig)
	{
		this.config = unitConfig;
		this.AutoHealSpeed = this.config.HpRegenSpeed;
		if (!this.cinematicHp)
		{
			this.MaxHP = this.config.MaxHP;
		}
	}
	
	/// <summary>
	/// First child tagged shotEmitter, otherwise this unit's own transform.
	/// </summary>
	public Transform GetShotEmitter()
	{
		foreach (Transform child in base.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.tag == "shotEmitter")
			{
				return child;
			}
		}
		return base.transform;
	}
	
	public void SetArmor(float newArmor)
	{
		this.armor = new float?(newArmor);
	}
	
	/// <summary>
	/// A value from SetArmor overrides the config armor.
	/// </summary>
	public float GetArmor()
	{
		return (this.armor == null) ? this.config.Armor : this.armor.Value;
	}
	
	public bool IsFlying()
	{
		return this.HasCategory(UnitCategory.Flying);
	}
	
	public override string ToString()
	{
		// Unity reports destroyed objects as equal to null, so the name is not read.
		if (this == null)
		{
			return "(destroyed)";
		}
		return base.name;
	}
	
	public void RestoreCategory()
	{
		this.Category = this.config.Category;
		if (this.IsNetworkOwner)
		{
			base.networkView.RPC("RestoreCategoryRPC", RPCMode.Others, new object[0]);
		}
	}
	
	[RPC]
	public void RestoreCategoryRPC()
	{
		this.RestoreCategory();
	}
	
	public override bool HasCategory(UnitCategory unitCategory)
	{
		// Requires every requested bit; asking for None is always true.
		return (this.Category & unitCategory) == unitCategory;
	}
	
	/// <summary>
	/// Only in the campaign, outside cinematics, for enemies of the local player. Each resource
	/// rolls independently, chance scaled by the drop multiplier.
	/// </summary>
	public void TryDropResources(GameResources buyCost)
	{
		if (Session.GameType != GameType.Campaign || The.ui.CinematicMode)
		{
			return;
		}
		if (The.Players.Local.IsEnemy(this.player) && this.config.DropChance != null)
		{
			int dropIndex = 0;
			foreach (KeyValuePair<ResourceType, float> dropChance in this.config.DropChance)
			{
				float dropMultiplier = The.Players.Local.sessionPlayer.GetDropMultiplier();
				if (UnityEngine.Random.Range(0f, 1f) < dropChance.Value * dropMultiplier)
				{
					int costAmount = 0;
					if (buyCost.ContainsKey(dropChance.Key))
					{
						costAmount = buyCost[dropChance.Key];
					}
					// Cost 40, percent 0.25 and absolute 5 give 15, truncated; DropPercent and
					// DropAbsolute need an entry for every DropChance key.
					int amount = (int)((float)costAmount * this.config.DropPercent[dropChance.Key] + this.config.DropAbsolute[dropChance.Key]);
					if (amount > 0)
					{
						The.gameLogic.DropResource(dropChance.Key, amount, this.graphTraveler.graphPosition, dropIndex);
						// Counts only drops that happened.
						dropIndex++;
					}
				}
			}
		}
	}
	
	public void EnableAutoMedPack()
	{
		this.AutoMedPackEnabled = true;
	}
	
	public void SetInvul()
	{
		this.ChangeUnitCategory(UnitCategory.None, UnitCategory.Invul);
	}
	
	public void ClearInvul()
	{
		this.ChangeUnitCategory(UnitCategory.Invul, UnitCategory.None);
	}
	
	public void SetFlying()
	{
		// Clears Ground while setting Flying.
		this.ChangeUnitCategory(UnitCategory.Ground, UnitCategory.Flying);
	}
	
	/// <summary>
	/// Passes the new owner to spell containers and the graph traveler, which also switches to that
	/// player's graph.
	/// </summary>
	public void SetPlayer(PlayerClass newPlayer)
	{
		this.player = newPlayer;
		if (this.monster != null && this.monster.SpellContainer != null)
		{
			this.monster.SpellContainer.SetPlayer(this.player);
		}
		if (this.building != null && this.building.SpellContainer != null)
		{
			this.building.SpellContainer.SetPlayer(this.player);
			this.building.SpellContainer.SetCaster(this, base.GetComponent<MobAnimator>());
		}
		if (this.graphTraveler != null)
		{
			this.graphTraveler.player = this.player;
			this.graphTraveler.graph = this.player.MobGraph;
		}
	}
	
	public bool ShowBullets
	{
		get
		{
			return this.monster != null && this.monster.ShowBullets();
		}
	}
	
	private AccumulatedNumber spawnDamageText;
	
	private bool predictionErrorReported;
	
	private float networkEnergyAccumulator;
	
	internal PlayerClass killer;
	
	private Dictionary<Attackable, float> predictions;
	
	private int predictTargetCount;
	
	public bool FitsEnergy(int neededEnergy)
	{
		// The 0.0001 tolerance lets energy 9.99995 afford a cost of 10.
		return this.Energy + 0.0001f >= (float)neededEnergy;
	}
	
	public bool IsHero()
	{
		return this.monster != null && this.monster.IsHero;
	}
	
	public bool IsCurrentPlayerHero()
	{
		return this.IsHero() && The.Players != null && this.player == The.Players.Local;
	}
	
	private float? armor;
	
	private float lastPredictHitTime;
	
	private bool isDeadForced;
	
	private bool AutoMedPackEnabled;
}
