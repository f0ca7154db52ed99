// A building on a building spawn: built (over its construction time) or placed at once, upgraded
// level by level, producing its side's income, shooting through its spells (towers), and falling;
// a fallen main building ends the match.
using UnityEngine;

/// <summary>
/// Init sets the building up from its kind and level, registers it with the cells and starts it in
/// Construction or Ready. Update then drives the states: it refills health while under
/// construction, applies the next level when an upgrade ends, and pays income every IncomePeriod
/// once construction is over. SetLevel rebuilds the unit stats and the spell container for a level.
/// SetState adds a SimpleMobAI on the owner's peer when a shooting state begins and there are
/// spells. Upgrade pays on this peer and replays StartUpgrade on the others by RPC, and Fall tears
/// everything down once and reports the loss to the game logic.
/// </summary>
public class Building : MonoBehaviour
{
    public enum State
    {
        Construction,
        Ready,
        Upgrading,
        Destroyed,
    }

    internal Attackable attackable;
    internal HealthBar healthBar;
    internal GraphTraveler graphTraveler;
    internal BuildingConfig config;
    internal BuildingLevelConfig levelConfig;
    internal BuildingKind buildingKind;
    internal BuildingRole buildingRole;
    internal BuildingSpawn spawn;
    internal int level;
    internal State state = State.Construction;
    internal IBuildingStateListener listener;

    public SpellContainer SpellContainer { get; private set; }

    private float stateEnd;
    private float stateStart;
    private float nextIncome;
    private bool falling;

    public static bool IsAlive(Building building)
    {
        return building != null && building.IsAlive();
    }

    public bool IsAlive()
    {
        return attackable != null && attackable.IsAlive() && state != State.Destroyed;
    }

    // Made by its spawn; built over the construction time unless immediate (owner false: another
    // peer's building, which that peer plays).
    internal void Init(BuildingKind kind, int buildingLevel, PlayerClass player, BuildingSpawn at, bool immediate, bool owner = true)
    {
        buildingKind = kind;
        buildingRole = BuildingsSetup.GetBuildingRole(kind);
        config = BuildingsSetup.GetBuildingConfig(kind);
        spawn = at;
        attackable = GetComponent<Attackable>();
        healthBar = GetComponent<HealthBar>();
        attackable.ManualAwake();
        SpellContainer = new SpellContainer(gameObject);
        SetLevel(buildingLevel);
        // A building under construction starts at a tenth of its max HP (at least 1), and Update
        // adds the other 90% over ConstructionTime; e.g. MaxHP 500 starts at 50 and gains 45 HP a
        // second over a 10 s build.
        attackable.HP = immediate ? attackable.MaxHP : Mathf.Max(1f, attackable.MaxHP * 0.1f);
        graphTraveler = GetComponent<GraphTraveler>();
        attackable.SetPlayer(player);
        // The traveler is switched off so the building never walks, but it still gets the graph
        // position nearest the spawn, in the player's default direction.
        graphTraveler.enabled = false;
        graphTraveler.SetGraphPosition(graphTraveler.graph.GetNearestPosition(at.transform.position, player.DefaultDirection));
        transform.position = at.transform.position;
        attackable.ManualStart(owner);
        attackable.AutoHealEnabled = true;
        The.Cells.Add(attackable);
        // The main building's level is the player's researched tier; Update keeps the two in step
        // after each upgrade.
        if (buildingRole == BuildingRole.Main)
        {
            player.Main = this;
            player.SetResearchedTier(level);
        }
        // Income is first due one period after Init; Update also skips it while the building is
        // under construction.
        nextIncome = Time.time + IncomePeriod;
        if (immediate)
        {
            SetState(State.Ready);
        }
        else
        {
            SetState(State.Construction);
            stateStart = Time.time;
            stateEnd = Time.time + config.ConstructionTime;
        }
    }

    private float IncomePeriod
    {
        // Falls back to 10 seconds when there is no level config or its period is not positive.
        get { return levelConfig != null && levelConfig.IncomePeriod > 0f ? levelConfig.IncomePeriod : 10f; }
    }

    private void SetLevel(int newLevel)
    {
        level = newLevel;
        levelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, level);
        // The health share is kept across the level change: e.g. 120 of 200 HP (0.6) becomes 180
        // of 300 when SetConfig raises MaxHP to 300.
        float hpPercent = (object)attackable.HP != null && attackable.MaxHP > 0f ? attackable.HpPercent : 1f;
        attackable.SetConfig(levelConfig.UnitLevelConfig);
        if ((object)attackable.HP != null)
            attackable.HP = attackable.MaxHP * hpPercent;
        // Loops over a copy because RemoveSpell changes allSpells; every old spell is dropped and
        // the level's spells are added anew, scaled by MakeLevel(level).
        foreach (Spell old in new System.Collections.Generic.List<Spell>(SpellContainer.allSpells))
            SpellContainer.RemoveSpell(old);
        foreach (SpellConfig spell in levelConfig.SpellConfig)
            SpellContainer.AddSpell(spell.MakeLevel(level), PrefabLibrary.GetSpellPrefabConfig(spell.SpellKind, true));
        SpellContainer.SetPlayer(attackable.player);
        SpellContainer.SetCaster(attackable, GetComponent<MobAnimator>());
    }

    private void SetState(State newState)
    {
        state = newState;
        if (listener != null)
            listener.OnBuildingStateChanged(newState);
        // Only Ready and Upgrading buildings shoot. The AI is added only on the owner's peer, only
        // when the level has spells and only if none is there yet; leaving those states disables
        // it but keeps the component, so a later shooting state adds no second one.
        bool shoots = newState == State.Ready || newState == State.Upgrading;
        AbstractAI ai = GetComponent<AbstractAI>();
        if (shoots && SpellContainer.allSpells.Count > 0 && ai == null && attackable.IsOwner)
        {
            ai = gameObject.AddComponent<SimpleMobAI>();
            ai.ManualAwake();
            ai.attackable = attackable;
            ai.SpellContainer = SpellContainer;
            attackable.ai = ai;
            ai.ManualStart(false);
        }
        else if (!shoots && ai != null)
        {
            ai.Disable();
        }
    }

    public bool IsUpgrading()
    {
        return state == State.Upgrading;
    }

    public bool IsAllowedToUpgrade()
    {
        if (state != State.Ready || attackable.player == null)
            return false;
        // The main building is capped only by its kind's max level; other kinds also by the
        // player's level for that kind, e.g. with max 3 and player level 2 only level 1 can
        // upgrade.
        if (buildingRole == BuildingRole.Main)
            return level < BuildingsSetup.GetMaxLevel(buildingKind);
        return level < Mathf.Min(BuildingsSetup.GetMaxLevel(buildingKind), attackable.player.GetLevel(buildingKind));
    }

    public GameResources GetUpgradeCost()
    {
        // The price of the next level, not of the current one.
        return config.UpgradeIngameCost.MakeLevel(level + 1);
    }

    // Pays and starts the upgrade to the next level; false when not allowed or not affordable.
    public bool Upgrade()
    {
        // The short-circuit means Withdraw is called only for an allowed upgrade.
        if (!IsAllowedToUpgrade() || !attackable.player.Withdraw(GetUpgradeCost(), null))
            return false;
        StartUpgrade();
        // Other peers only run the timer; the cost is withdrawn on this peer alone.
        if (NetworkLogic.IsNetworkGame())
            networkView.RPC("StartUpgrade", RPCMode.Others);
        return true;
    }

    // The upgrade runs over its time (on each peer in a network game).
    [RPC]
    private void StartUpgrade()
    {
        SetState(State.Upgrading);
        stateStart = Time.time;
        stateEnd = Time.time + config.UpgradeTime;
        if (listener != null)
            listener.OnUpgradeStart();
    }

    // A network game: the copy of a building another peer built during the match goes live for
    // that peer's side on the spawn it stands on.
    [RPC]
    private void InitRemoteRPC(int kind, int buildingLevel, NetworkPlayer owner)
    {
        // Takes the slot whose building spawn is nearest to this object.
        BuildingSpawn at = null;
        foreach (Slot slot in The.gameLogic.Slots)
        {
            if (at == null || Vector3.Distance(slot.buildingSpawn.transform.position, transform.position) < Vector3.Distance(at.transform.position, transform.position))
                at = slot.buildingSpawn;
        }
        at.building = this;
        The.gameLogic.SetUpBuilding(this, (BuildingKind)kind, buildingLevel, The.Players.GetPlayer(owner), at, false, false);
    }

    public void OnHit(float damage)
    {
        if (listener != null)
        {
            listener.OnHit(buildingKind, damage);
            listener.UpdateHealthPercent(attackable.HpPercent);
        }
    }

    // The owner pulls its own building down (to build another there).
    public void DestroyOwnBuilding()
    {
        Fall(true);
    }

    private void Update()
    {
        // Nothing runs once destroyed or before Init has set the attackable up.
        if (state == State.Destroyed || attackable == null || (object)attackable.HP == null)
            return;
        // Only the owner's peer starts the fall from low health.
        if (attackable.IsAlmostDead() && attackable.IsOwner)
        {
            Fall(false);
            return;
        }
        switch (state)
        {
            case State.Construction:
                attackable.AddHP(attackable.MaxHP * 0.9f * Time.deltaTime / Mathf.Max(0.01f, config.ConstructionTime));
                UpdateCooldown();
                if (Time.time >= stateEnd)
                {
                    // Ending construction tops HP up to max, since the per-frame gains can fall
                    // short of the 90%.
                    attackable.HP = attackable.MaxHP;
                    SetState(State.Ready);
                    StatisticCollector.BuildingBuilt(buildingKind, level, transform.position.x, this);
                    if (listener != null)
                        listener.OnBuildingReady(false);
                }
                break;
            case State.Upgrading:
                UpdateCooldown();
                if (Time.time >= stateEnd)
                {
                    // The new level applies only when the upgrade time ends, so stats, spells and
                    // income stay at the old level meanwhile.
                    SetLevel(level + 1);
                    if (buildingRole == BuildingRole.Main)
                        attackable.player.SetResearchedTier(level);
                    SetState(State.Ready);
                    if (listener != null)
                        listener.OnUpgradeFinish();
                }
                break;
        }
        if (state != State.Construction && Time.time >= nextIncome)
        {
            // The next due time counts from now, so a late frame delays later payments instead of
            // paying twice.
            nextIncome = Time.time + IncomePeriod;
            foreach (System.Collections.Generic.KeyValuePair<ResourceType, int> r in levelConfig.Income)
            {
                // Income only adds; zero or negative amounts are skipped.
                if (r.Value > 0)
                    attackable.player.Increase(r.Key, r.Value);
            }
        }
    }

    private void UpdateCooldown()
    {
        if (listener != null)
            listener.UpdateCooldownPercent(Mathf.Clamp01((Time.time - stateStart) / Mathf.Max(0.01f, stateEnd - stateStart)));
    }

    private void Fall(bool sold)
    {
        // The flag keeps the teardown to one run even if both Update and DestroyOwnBuilding reach
        // it.
        if (falling)
            return;
        falling = true;
        state = State.Destroyed;
        AbstractAI ai = GetComponent<AbstractAI>();
        if (ai != null)
            ai.Disable();
        SpellContainer.TryCancelSpells();
        PlayerClass owner = attackable.player;
        attackable.Die();
        // Frees the spawn only if it still points at this building.
        if (spawn != null && spawn.building == this)
            spawn.building = null;
        NetworkLogic.NetworkDestroy(gameObject);
        if (listener != null)
            listener.OnDestroyBuilding(sold);
        The.gameLogic.OnBuildingDestroyed(this, owner);
        // Only a building that fell in battle drops resources from its construction cost and
        // counts as a unit death; a sold one does neither.
        if (!sold)
        {
            attackable.TryDropResources(config.ConstructionCost);
            The.gameLogic.OnUnitDied(attackable);
        }
    }
}
