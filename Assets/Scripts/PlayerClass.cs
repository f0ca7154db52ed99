// One side of a match: who plays it, its race and progress (what it has unlocked, what it has
// researched in this match, its tier), its purse, vision, hero and main building, and its graphs.
using System.Collections.Generic;
using UnityEngine;

public class PlayerClass
{
    public readonly Player player;
    public PlayerControl Control = PlayerControl.Computer;
    public Race Race = Race.None;
    public string Name = string.Empty;
    public MonsterKind HeroKind = MonsterKind.None;
    public DifficultyLevel DifficultyLevel = DifficultyLevel.Normal;
    internal SessionPlayer sessionPlayer;
    public GameInfo gameInfo = new GameInfo();
    public ProtectedResources Resources = new ProtectedResources(0, 0);
    public Vision Vision;

    public Monster Hero;
    public Building Main;
    public PlayerGraph MobGraph;
    public PlayerGraph HeroGraph;
    public GraphDirection DefaultDirection = GraphDirection.Right;
    public Transform DefaultSpawn;
    public SpellContainer UnitBuildContainer;
    public List<MonsterGroup> Groups = new List<MonsterGroup>();

    public NetworkPlayer NetworkPlayer;
    public bool NetworkPlayerSet;
    public bool Ready;
    public float LoadingProgress;

    // Levels this side may use in the match: from its profile or its scenario's initial progress.
    private readonly Dictionary<MonsterKind, int> monsterLevels = new Dictionary<MonsterKind, int>();
    private readonly Dictionary<BuildingKind, int> buildingLevels = new Dictionary<BuildingKind, int>();
    private readonly Dictionary<SpellKind, int> spellLevels = new Dictionary<SpellKind, int>();
    private readonly HashSet<MonsterKind> researchedMonsters = new HashSet<MonsterKind>();
    private readonly HashSet<SpellKind> researchedSpells = new HashSet<SpellKind>();
    private readonly HashSet<SpellKind> skirmishSpells = new HashSet<SpellKind>();
    private GameResources reserved = new GameResources();
    private int researchedTier = 1;

    public PlayerClass(Player player)
    {
        this.player = player;
        Vision = new Vision(this);
        if (player == Player.Computer || player == Player.ComputerAlly)
            DefaultDirection = GraphDirection.Left;
    }

    public override string ToString()
    {
        return player.ToString();
    }

    // The side this one fights against.
    public PlayerClass Enemy
    {
        get
        {
            switch (player)
            {
                case Player.Human:
                case Player.HumanAlly:
                    return The.Players.GetPlayer(Player.Computer);
                case Player.Computer:
                case Player.ComputerAlly:
                    return The.Players.GetPlayer(Player.Human);
                default:
                    return null;
            }
        }
    }

    private int Team
    {
        get
        {
            switch (player)
            {
                case Player.Human:
                case Player.HumanAlly:
                    return 1;
                case Player.Computer:
                case Player.ComputerAlly:
                    return 2;
                default:
                    return 0;
            }
        }
    }

    // The neutral side fights no one; the side against all fights everyone.
    public bool IsEnemy(PlayerClass other)
    {
        if (other == null || other == this || player == Player.Neutral || other.player == Player.Neutral)
            return false;
        if (player == Player.AgainstAll || other.player == Player.AgainstAll)
            return true;
        return Team != other.Team;
    }

    public bool IsFriend(PlayerClass other)
    {
        return other != null && other != this && Team != 0 && Team == other.Team;
    }

    public void SetSessionPlayer(SessionPlayer profile)
    {
        sessionPlayer = profile;
        profile.player = this;
        profile.gameInfo = gameInfo;
        Race = profile.Race;
        HeroKind = profile.HeroMonster;
        DifficultyLevel = profile.DifficultyLevel;
        UpdateUnlocked();
    }

    // Takes the side's progress from a scenario's initial progress (a side without a profile): a
    // profile of its own with that progress merged in, as a campaign's first profile is made.
    public void SetProgress(InitialProgress progress)
    {
        if (progress == null)
            return;
        SessionPlayer profile = new SessionPlayer();
        profile.CheckHero();
        profile.Merge(progress);
        profile.ApplySkills();
        SetSessionPlayer(profile);
    }

    // Reads again what the profile has unlocked (after a research in the match's menus).
    public void UpdateUnlocked()
    {
        if (sessionPlayer == null)
            return;
        // In a campaign the computer's units grow with what the player has spent and won.
        int addLevel = 0;
        PlayerClass local = The.Players != null ? The.Players.Local : null;
        if (Session.GameType == GameType.Campaign && local != null && local != this && local.sessionPlayer != null && local.IsEnemy(this))
            addLevel = local.sessionPlayer.GetMonsterAddLevel();
        foreach (MonsterKind k in System.Enum.GetValues(typeof(MonsterKind)))
        {
            if (sessionPlayer.IsUnlocked(k))
                monsterLevels[k] = sessionPlayer.GetMonsterLevel(k) + addLevel;
        }
        foreach (BuildingKind k in System.Enum.GetValues(typeof(BuildingKind)))
        {
            if (sessionPlayer.IsUnlocked(k))
                buildingLevels[k] = sessionPlayer.GetBuildingUnlockedLevel(k);
        }
        foreach (SpellKind k in System.Enum.GetValues(typeof(SpellKind)))
        {
            if (sessionPlayer.IsUnlocked(k))
                spellLevels[k] = Mathf.Max(1, sessionPlayer.GetSpellLevel(k));
        }
        AutoResearch();
    }

    // With auto research (campaign), every unlocked unit of a researched tier can be built at once.
    private void AutoResearch()
    {
        if (!GlobalSetup.AllowAutoResearchUnits || Session.GameType != GameType.Campaign)
            return;
        foreach (MonsterKind k in new List<MonsterKind>(monsterLevels.Keys))
        {
            if (IsUnlocked(k) && IsInResearchedTier(k) && IsCanUnlock(k))
                AddUnitBuildSpell(k);
        }
    }

    // The container of the side's unit building spells (one per researched unit kind).
    public void SetUnitBuildContainer(SpellContainer container)
    {
        UnitBuildContainer = container;
        container.SetPlayer(this);
        foreach (MonsterKind k in researchedMonsters)
            container.AddUnitBuildSpell(k);
    }

    public bool IsUnlocked(MonsterKind kind)
    {
        return monsterLevels.ContainsKey(kind) && monsterLevels[kind] > 0;
    }

    public bool IsUnlocked(BuildingKind kind)
    {
        return buildingLevels.ContainsKey(kind) && buildingLevels[kind] > 0;
    }

    public bool IsUnlocked(SpellKind kind)
    {
        return spellLevels.ContainsKey(kind) && spellLevels[kind] > 0;
    }

    // Whether a spell of that race is open to this side (a spell of another race never is).
    public bool IsUnlocked(SpellKind kind, Race race)
    {
        return race == Race && IsUnlocked(kind);
    }

    public int GetLevel(MonsterKind kind)
    {
        int level;
        return monsterLevels.TryGetValue(kind, out level) && level > 0 ? level : 1;
    }

    public int GetLevel(BuildingKind kind)
    {
        int level;
        return buildingLevels.TryGetValue(kind, out level) && level > 0 ? level : 1;
    }

    public int GetLevel(SpellKind kind)
    {
        int level;
        return spellLevels.TryGetValue(kind, out level) && level > 0 ? level : 1;
    }

    // Opens a spell for this match only, at a level.
    public void UnlockSpellForScene(SpellKind kind, int level)
    {
        spellLevels[kind] = level;
    }

    // Opens everything of the side's race.
    public void UnlockAll()
    {
        foreach (KeyValuePair<int, List<MonsterKind>> tier in TiersSetup.Monsters[Race])
        {
            foreach (MonsterKind k in tier.Value)
            {
                if (!IsUnlocked(k))
                    monsterLevels[k] = 1;
            }
        }
        foreach (KeyValuePair<int, List<SpellKind>> tier in TiersSetup.Spells[Race])
        {
            foreach (SpellKind k in tier.Value)
            {
                if (!IsUnlocked(k))
                    spellLevels[k] = 1;
            }
        }
        foreach (BuildingRole role in System.Enum.GetValues(typeof(BuildingRole)))
        {
            BuildingKind k = BuildingsSetup.GetBuildingKind(Race, role);
            if (k != BuildingKind.None && !IsUnlocked(k))
                buildingLevels[k] = 1;
        }
    }

    public bool IsTierResearched(int tier)
    {
        return tier <= researchedTier;
    }

    public void SetResearchedTier(int tier)
    {
        researchedTier = tier;
        AutoResearch();
        if (this == The.Players.Local && The.gameLogic != null && The.gameLogic.gui != null)
            The.gameLogic.gui.NotifyResearchedTier();
    }

    public bool IsInResearchedTier(MonsterKind kind)
    {
        return IsTierResearched(GetTier(kind));
    }

    public int GetTier(MonsterKind kind)
    {
        Dictionary<int, List<MonsterKind>> tiers;
        if (TiersSetup.Monsters.TryGetValue(Race, out tiers))
        {
            foreach (KeyValuePair<int, List<MonsterKind>> tier in tiers)
            {
                if (tier.Value.Contains(kind))
                    return tier.Key;
            }
        }
        return 1;
    }

    // Whether the kind belongs to this side's race at all.
    public bool IsCanUnlock(MonsterKind kind)
    {
        return TiersSetup.GetMonsters(Race, int.MaxValue).Contains(kind);
    }

    public bool IsCanUnlock(SpellKind kind)
    {
        return TiersSetup.GetSpellTier(Race, kind) > 0;
    }

    // A hero spell the side may research now: unlocked, in a researched tier, not yet researched.
    public bool IsAvailableForResearch(SpellKind kind)
    {
        return IsUnlocked(kind) && IsTierResearched(TiersSetup.GetSpellTier(Race, kind)) && !researchedSpells.Contains(kind);
    }

    // The hero has gained a level in the match: it takes its new values and spells.
    public void OnHeroLevelUp()
    {
        ApplySkillsNoCalculate();
        ApplySpellConfigs();
        if (this == The.Players.Local && The.gameLogic != null && The.gameLogic.gui != null)
            The.gameLogic.gui.ShowLevelUpParticles();
    }

    public bool IsSpellResearched(SpellKind kind)
    {
        return researchedSpells.Contains(kind);
    }

    public IEnumerable<SpellKind> ResearchedSpells()
    {
        return researchedSpells;
    }

    public bool IsResearched(MonsterKind kind)
    {
        return researchedMonsters.Contains(kind);
    }

    // Researches a unit kind in the match: pays its research cost, then the side may build it.
    public bool ResearchMonster(MonsterKind kind)
    {
        if (researchedMonsters.Contains(kind) || !IsUnlocked(kind) || !IsInResearchedTier(kind))
            return false;
        GameResources cost = GlobalSetup.AllowAutoResearchUnits && Session.GameType == GameType.Campaign
            ? new GameResources() : MonstersSetup.GetMonsterConfig(kind, true).ResearchCost;
        if (!Withdraw(cost, null))
            return false;
        AddUnitBuildSpell(kind);
        return true;
    }

    private void AddUnitBuildSpell(MonsterKind kind)
    {
        if (researchedMonsters.Contains(kind))
            return;
        researchedMonsters.Add(kind);
        if (UnitBuildContainer != null)
            UnitBuildContainer.AddUnitBuildSpell(kind);
    }

    // Researches a hero spell (paying its research cost when asked): the hero gets it.
    public bool ResearchSpell(SpellKind kind, bool pay = true)
    {
        if (researchedSpells.Contains(kind))
            return false;
        if (pay && !Withdraw(SpellsSetup.GetSpellConfig(kind).ResearchCost, null))
            return false;
        researchedSpells.Add(kind);
        if (!spellLevels.ContainsKey(kind))
            spellLevels[kind] = 1;
        if (Hero != null)
            Hero.AddSpell(kind, GetLevel(kind));
        return true;
    }

    // A spell the hero's AI is about to use: researched without paying.
    public void PreResearchSpell(SpellKind kind)
    {
        ResearchSpell(kind, false);
    }

    public void ResearchDefaultAttack(SpellKind kind)
    {
        UnlockSpellForScene(kind, GetLevel(kind));
        ResearchSpell(kind, false);
    }

    // The hero's AI marks the spells it saves for.
    public void AllowSkirmishSpell(SpellKind kind)
    {
        skirmishSpells.Add(kind);
    }

    // Keeps resources back for the hero's spells: the unit building of the computer leaves them.
    public void ReserveForSkirmishSpells(GameResources cost)
    {
        reserved = cost;
    }

    public GameResources Reserved
    {
        get { return reserved; }
    }

    // Goes with the hero's level: its spells take the levels the profile gives them now.
    public void ApplySpellConfigs()
    {
        UpdateUnlocked();
        if (Hero == null)
            return;
        foreach (Spell spell in new List<Spell>(Hero.SpellContainer.allSpells))
            Hero.AddSpell(spell.spellKind, GetLevel(spell.spellKind));
    }

    // Puts the profile's skills (already calculated) on the live hero.
    public void ApplySkillsNoCalculate()
    {
        if (Hero == null || sessionPlayer == null)
            return;
        Hero.SetConfig(sessionPlayer.GetHeroConfigRaw());
    }

    public void Increase(ResourceType type, int amount)
    {
        Resources[type] = Resources[type] + amount;
        gameInfo.TotalResourcesGenerated[type] += amount;
        if (type == ResourceType.Gold)
        {
            gameInfo.CollectedGold += amount;
            if (sessionPlayer != null)
                sessionPlayer.AddGold(amount);
        }
        NotifyResources();
    }

    // Whether the side (and the caster, for energy) can pay a cost; the resources it lacks are
    // put in lacking.
    public bool Fits(GameResources cost, Attackable caster = null, HashSet<ResourceType> lacking = null)
    {
        bool fits = true;
        foreach (KeyValuePair<ResourceType, int> c in cost)
        {
            if (c.Value <= 0)
                continue;
            bool ok = c.Key == ResourceType.Energy
                ? caster == null || caster.FitsEnergy(c.Value)
                : Resources[c.Key] >= c.Value;
            if (!ok)
            {
                fits = false;
                if (lacking != null)
                    lacking.Add(c.Key);
            }
        }
        return fits;
    }

    // Takes a cost, all of it or nothing.
    public bool Withdraw(GameResources cost, Attackable caster)
    {
        if (!Fits(cost, caster))
            return false;
        foreach (KeyValuePair<ResourceType, int> c in cost)
        {
            if (c.Value <= 0)
                continue;
            if (c.Key == ResourceType.Energy)
            {
                if (caster != null)
                    caster.ConsumeEnergy(c.Value);
            }
            else
            {
                Resources[c.Key] = Resources[c.Key] - c.Value;
            }
        }
        NotifyResources();
        return true;
    }

    public void Refund(GameResources cost, Attackable caster)
    {
        foreach (KeyValuePair<ResourceType, int> c in cost)
        {
            if (c.Value <= 0)
                continue;
            if (c.Key == ResourceType.Energy)
            {
                if (caster != null)
                    caster.AddEnergy(c.Value);
            }
            else
            {
                Resources[c.Key] = Resources[c.Key] + c.Value;
            }
        }
        NotifyResources();
    }

    private void NotifyResources()
    {
        if (this == The.Players.Local && The.gameLogic != null && The.gameLogic.gui != null)
            The.gameLogic.gui.NotifyResourcesGathered();
    }

    // A cost as one number: crystal counts twice as much as wood.
    public static float NormResource(GameResources cost)
    {
        return cost[ResourceType.Wood] + 2f * cost[ResourceType.Crystal] + cost[ResourceType.Gold] + 0.1f * cost[ResourceType.Energy] + 1f;
    }

    // Damage this side has taken, for the match statistics.
    public void OnHit(float damage)
    {
        DamageTaken += damage;
    }

    public float DamageTaken { get; private set; }

    // What the side has on the field is worth: its units, hero and buildings.
    public float AverageArmyPower
    {
        get
        {
            float power = 0f;
            foreach (Attackable a in The.Cells.GetAllUnitsForPlayer(this))
            {
                if (a.monster != null)
                    power += NormResource(a.monster.config.BuyCost) * a.HpPercent;
                else if (a.building != null)
                    power += NormResource(a.building.config.ConstructionCost) * a.HpPercent;
            }
            return power;
        }
    }

    // The local hero steps one frame's walk in a direction (the player's move input).
    public void MoveHeroOneFrame(GraphDirection direction)
    {
        if (Hero == null || !Hero.IsAlive())
            return;
        Hero.MoveOneFrame(direction);
    }

    // The local hero shoots at the best target it can reach.
    public void ShootHero()
    {
        if (Hero == null || !Hero.IsAlive() || Hero.ai == null)
            return;
        Spell spell = Hero.SpellContainer.DefaultSpell;
        if (spell == null || spell.IsCasting() || !spell.CanCast())
            return;
        Attackable target = Hero.ai.SearchTarget(spell, false);
        if (target != null)
        {
            Hero.StartLookAtTarget(target);
            spell.Cast(target, true);
        }
    }

    // The keyboard's hero controls.
    public void ProcessInput()
    {
        if (Hero == null)
            return;
        if (cInput.GetKey("Left"))
            MoveHeroOneFrame(GraphDirection.Left);
        else if (cInput.GetKey("Right"))
            MoveHeroOneFrame(GraphDirection.Right);
        if (cInput.GetKey("Shoot"))
            ShootHero();
    }

    public void SetNetworkPlayer(NetworkPlayer networkPlayer)
    {
        NetworkPlayer = networkPlayer;
        NetworkPlayerSet = true;
    }

    public void SetNetworkRace(Race race)
    {
        Race = race;
    }

    // The peer's name (its rank and photo are shown by the lobby, not kept in the match).
    public void SetInfo(string name, int rank, string photo)
    {
        Name = name;
    }
}
