// A unit of a match (heroes too): made from its kind's prefab and config at a level, it walks its
// side's graph (to a target node, behind a leader, or towards the enemy), fights through its
// spells under its AI, and dies, dropping resources, back into the object pool.
using System.Collections;
using UnityEngine;

public class Monster : MonoBehaviour
{
    internal Attackable attackable;
    internal GraphTraveler graphTraveler;
    internal HealthBar healthBar;
    internal MobAnimator animator;
    internal AbstractAI ai;
    internal MonsterLevelConfig config;
    internal MonsterGroup Group;
    internal Attackable CurrentTarget;
    internal MonsterState state = MonsterState.Idle;

    public MonsterKind MonsterKind { get; private set; }
    public bool IsHero { get; private set; }
    public SpellContainer SpellContainer { get; private set; }

    private Node targetNode;
    private GraphTraveler leader;
    private float leaderDistance;
    private bool deathLocked;
    private bool dying;
    private Vector3? lookAt;

    public UnitPrefabConfig InternalPrefabConfig
    {
        get { return GetComponent<UnitPrefabConfig>(); }
    }

    public static bool IsAlive(Monster monster)
    {
        return monster != null && monster.attackable != null && monster.attackable.IsAlive() && !monster.dying;
    }

    // A new unit (a pooled one too) waits, its parts still, until it is spawned (Init).
    private void Awake()
    {
        attackable = GetComponent<Attackable>();
        graphTraveler = GetComponent<GraphTraveler>();
        healthBar = GetComponent<HealthBar>();
        animator = GetComponent<MobAnimator>();
        attackable.ManualAwake();
        attackable.enabled = false;
        graphTraveler.enabled = false;
        enabled = false;
    }

    // Makes the unit ready to live: called by GameLogic.SpawnMonster on a new or pooled object
    // (owner false: another peer's unit, which that peer plays).
    internal void Init(MonsterKind kind, MonsterLevelConfig levelConfig, PlayerClass player, bool hero, GraphPosition at, bool idle, bool owner = true)
    {
        MonsterKind = kind;
        IsHero = hero;
        dying = false;
        deathLocked = false;
        targetNode = null;
        leader = null;
        lookAt = null;
        CurrentTarget = null;
        Group = null;
        state = MonsterState.Idle;
        gameObject.SetActive(true);
        enabled = true;

        attackable.ManualAwake();
        attackable.enabled = true;
        Animator look = GetComponent<Animator>();
        if (look != null)
            look.enabled = true;
        if (healthBar != null)
            healthBar.SetVisible(true);

        if (SpellContainer != null)
        {
            foreach (Spell old in new System.Collections.Generic.List<Spell>(SpellContainer.allSpells))
                SpellContainer.RemoveSpell(old);
        }
        SpellContainer = new SpellContainer(gameObject);
        SetConfig(levelConfig);
        attackable.HP = attackable.MaxHP;
        foreach (SpellConfig spell in config.SpellConfig)
            SpellContainer.AddSpell(spell.MakeLevel(level), PrefabLibrary.GetSpellPrefabConfig(spell.SpellKind, true));
        if (hero)
        {
            foreach (SpellKind kind2 in player.ResearchedSpells())
            {
                if (SpellContainer.Get(kind2) == null)
                    AddSpell(kind2, player.GetLevel(kind2));
            }
        }
        SpellContainer.SetCaster(attackable, animator);
        SetPlayer(player);
        graphTraveler.enabled = owner;
        graphTraveler.Stop();
        graphTraveler.SetGraphPosition(at);
        transform.forward = player.DefaultDirection == GraphDirection.Left ? Vector3.left : Vector3.right;
        attackable.ManualStart(owner);
        attackable.AutoHealEnabled = true;

        AbstractAI oldAi = GetComponent<AbstractAI>();
        if (oldAi != null)
            Destroy(oldAi);
        ai = null;
        if (owner && !hero)
            ai = gameObject.AddComponent<SimpleMobAI>();
        else if (owner && player != The.Players.Local)
            ai = gameObject.AddComponent<SkirmishHeroAI>();
        if (ai != null)
            SetAi(ai, idle, true);
        The.Cells.Add(attackable);
    }

    internal int level;

    // A network game: the copy of a unit another peer made (NetworkLogic.NetworkInstantiateRPC)
    // goes live for that peer's side, which plays it; its place comes with the network.
    [RPC]
    private void InitRemoteRPC(int kind, int monsterLevel, NetworkPlayer owner, int hero)
    {
        PlayerClass player = The.Players.GetPlayer(owner);
        MonsterKind monsterKind = (MonsterKind)kind;
        MonsterLevelConfig levelConfig = hero != 0 && player.sessionPlayer != null
            ? player.sessionPlayer.GetHeroConfigRaw()
            : MonstersSetup.GetMonsterConfig(monsterKind).MakeLevel(monsterLevel);
        PlayerGraph graph = hero != 0 ? player.HeroGraph : player.MobGraph;
        name = monsterKind + " " + player.player;
        Init(monsterKind, levelConfig, player, hero != 0, graph.GetNearestPosition(transform.position, player.DefaultDirection), true, false);
        if (hero != 0)
            player.Hero = this;
    }

    // Wires an AI to the unit and starts it; without allowMove it only fights from where it stands.
    internal void SetAi(AbstractAI newAi, bool idle, bool allowMove)
    {
        newAi.ManualAwake();
        newAi.monster = this;
        newAi.attackable = attackable;
        newAi.SpellContainer = SpellContainer;
        newAi.AllowMove = allowMove;
        ai = newAi;
        attackable.ai = newAi;
        newAi.ManualStart(idle);
    }

    // Gives the unit the simple unit AI (replacing its own), not yet started.
    public void SetSimpleAi()
    {
        if (ai != null)
        {
            ai.StopAI();
            Destroy(ai);
        }
        ai = gameObject.AddComponent<SimpleMobAI>();
        ai.ManualAwake();
        ai.monster = this;
        ai.attackable = attackable;
        ai.SpellContainer = SpellContainer;
        attackable.ai = ai;
    }

    // Takes the hero's AI off (the player takes over, or a script does).
    internal void RemoveAi()
    {
        if (ai == null)
            return;
        ai.StopAI();
        Destroy(ai);
        ai = null;
        attackable.ai = null;
    }

    internal void SetConfig(MonsterLevelConfig levelConfig)
    {
        config = levelConfig;
        level = levelConfig.Level;
        attackable.SetConfig(levelConfig.UnitLevelConfig);
        graphTraveler.SetSpeed(levelConfig.UnitLevelConfig.Speed);
        if ((object)attackable.HP != null && attackable.HP > attackable.MaxHP)
            attackable.HP = attackable.MaxHP;
    }

    // Gives the unit a spell at a level (or sets the level of the one it has).
    internal void AddSpell(SpellKind kind, int spellLevel)
    {
        Spell old = SpellContainer.Get(kind);
        if (old != null)
        {
            if (old.config.Level == spellLevel)
                return;
            SpellContainer.RemoveSpell(old);
        }
        SpellConfig spellConfig = SpellsSetup.GetSpellConfig(kind);
        if (spellConfig != null)
            SpellContainer.AddSpell(spellConfig.MakeLevel(spellLevel), PrefabLibrary.GetSpellPrefabConfig(kind, true));
    }

    public void SetPlayer(PlayerClass newPlayer)
    {
        if (attackable.player != null && attackable.player.Hero == this && newPlayer != attackable.player)
            attackable.player.Hero = null;
        attackable.SetPlayer(newPlayer);
        graphTraveler.graph = IsHero ? newPlayer.HeroGraph : newPlayer.MobGraph;
        Group = null;
    }

    public void SetScale(float value)
    {
        transform.localScale = new Vector3(value, value, value);
    }

    public bool ShowBullets()
    {
        return IsHero && attackable.config != null && attackable.config.MaxEnergy > 0f;
    }

    // ---- walking

    // Walks towards the end of the graph in a direction; forced, it leaves its target node and
    // leader behind.
    public void StartMove(GraphDirection direction, bool forced = false)
    {
        if (forced)
        {
            targetNode = null;
            leader = null;
        }
        graphTraveler.MoveInDirection(direction);
        SetWalking(true);
    }

    public void StartMove(GraphPosition position, bool forced = false)
    {
        if (forced)
        {
            targetNode = null;
            leader = null;
        }
        graphTraveler.MoveTo(position);
        SetWalking(true);
    }

    public void StopMove()
    {
        graphTraveler.Stop();
        SetWalking(false);
    }

    // Carries on the unit's own walk: to its target node, behind its leader, or to the enemy.
    public void ResumeWalk()
    {
        if (targetNode != null)
        {
            if (Vector3.Distance(graphTraveler.WorldPosition, targetNode.position) < 0.05f)
            {
                StopMove();
                return;
            }
            graphTraveler.MoveTo(targetNode);
        }
        else if (leader != null && leader.attackable != null && leader.attackable.IsAlive())
        {
            graphTraveler.Follow(leader, leaderDistance);
        }
        else
        {
            graphTraveler.MoveInDirection(attackable.player.DefaultDirection);
        }
        SetWalking(true);
    }

    public void SetTargetNode(Node node)
    {
        targetNode = node;
        leader = null;
        graphTraveler.MoveTo(node);
        SetWalking(true);
    }

    public void ClearTargetNode()
    {
        targetNode = null;
        StopMove();
    }

    public void Follow(GraphTraveler target, float distance = 2f)
    {
        leader = target;
        leaderDistance = distance;
        targetNode = null;
        graphTraveler.Follow(target, distance);
        SetWalking(true);
    }

    // One frame of the player's walk input: the hero steps in that direction.
    internal void MoveOneFrame(GraphDirection direction)
    {
        bool reachedEnd;
        float step = graphTraveler.GetSpeed() * Time.deltaTime;
        graphTraveler.Stop();
        graphTraveler.SetGraphPosition(graphTraveler.graph.GetShiftedPosition(graphTraveler.graphPosition, direction, step, null, true, graphTraveler, out reachedEnd));
        transform.forward = direction == GraphDirection.Left ? Vector3.left : Vector3.right;
        SetWalking(true);
        walkedThisFrame = true;
    }

    private bool walkedThisFrame;

    private void SetWalking(bool walking)
    {
        state = walking ? MonsterState.Walk : MonsterState.Idle;
        if (animator != null && animator.Walking != walking)
            animator.Walking = walking;
        if (walking)
            lookAt = null;
    }

    public void StartLookAtTarget(Attackable target)
    {
        if (target != null)
            StartLookAt(target.Position);
    }

    public void StartLookAt(Vector3 position)
    {
        lookAt = position;
        float dx = position.x - transform.position.x;
        if (Mathf.Abs(dx) > 0.0001f)
            transform.forward = dx < 0 ? Vector3.left : Vector3.right;
    }

    public void StopLookAt()
    {
        lookAt = null;
    }

    private void Update()
    {
        if (!IsAlive(this))
            return;
        if (!attackable.IsOwner)
        {
            // Another peer's unit: it stays on the graph where the network puts it.
            graphTraveler.SetGraphPosition(graphTraveler.graph.GetNearestPosition(transform.position, attackable.player.DefaultDirection));
            return;
        }
        if (attackable.IsAlmostDead() && attackable.IsOwner && !deathLocked)
        {
            Die(1f, true);
            return;
        }
        if (graphTraveler.IsMoving)
        {
            float vx = graphTraveler.GetVelocityX();
            if (Mathf.Abs(vx) > 0.0001f)
                transform.forward = vx < 0 ? Vector3.left : Vector3.right;
        }
        else if (state == MonsterState.Walk && !walkedThisFrame)
        {
            SetWalking(false);
        }
        walkedThisFrame = false;
    }

    // Put down from above at a place (a unit dropped in by a script), then back on the graph;
    // it takes damage on landing.
    public void Drop(Vector3 position, float damage, DamageEffect effect)
    {
        graphTraveler.Detach();
        StartCoroutine(Fall(position, damage, effect));
    }

    private IEnumerator Fall(Vector3 position, float damage, DamageEffect effect)
    {
        Vector3 from = transform.position;
        const float duration = 0.5f;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(from, position, t / duration);
            yield return null;
        }
        graphTraveler.SetGraphPosition(graphTraveler.graph.GetNearestPosition(position, attackable.player.DefaultDirection));
        if (damage > 0f)
            attackable.Hit(damage, effect);
    }

    // ---- dying

    // A locked unit cannot die (a script keeps it until it is done with it).
    public bool IsLocked()
    {
        return deathLocked;
    }

    public void UnlockDeath()
    {
        deathLocked = false;
    }

    // Dies after a delay; with drop, it leaves its resources for its killer.
    public void Die(float delay, bool drop)
    {
        if (dying || deathLocked)
            return;
        dying = true;
        attackable.Die();
        The.DeadCells.Add(attackable);
        StopMove();
        if (ai != null)
            ai.Disable();
        SpellContainer.TryCancelSpells();
        if (animator != null)
            animator.Death = true;
        StartCoroutine(DieLater(delay));
        if (drop && config != null)
        {
            attackable.TryDropResources(config.BuyCost);
            The.gameLogic.TryDropArtifact(this);
        }
        The.gameLogic.OnUnitDied(attackable);
    }

    private IEnumerator DieLater(float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        Destroy();
    }

    // Takes the unit out of the match at once, into the pool.
    public void Destroy()
    {
        if (deathLocked)
            return;
        if (attackable.IsAlive())
        {
            attackable.Die();
            The.gameLogic.OnUnitDied(attackable);
        }
        ObjectPool.NetworkDestroy(gameObject);
    }

    // Hidden into the pool: it leaves the match's lists and stops.
    public void DestroyForPool()
    {
        StopAllCoroutines();
        if (ai != null)
        {
            ai.StopAI();
            Destroy(ai);
            ai = null;
        }
        if (SpellContainer != null)
            SpellContainer.TryCancelSpells();
        if (The.Cells != null)
            The.Cells.Remove(attackable);
        if (The.DeadCells != null)
            The.DeadCells.Remove(attackable);
        graphTraveler.Detach();
        graphTraveler.enabled = false;
        attackable.enabled = false;
        dying = true;
        enabled = false;
    }
}
