// Runs a match. One sits in every level scene: it finds the level's graph, building spawns, scenario
// and interface, makes the sides, puts up the starting buildings, starts the match (at once, or when
// both network peers are ready), spawns units and heroes, keeps the pause stack and the game time
// scale, drops and collects resources, runs the computer's AI, and ends the match with a win or a
// loss through Session.FinishLevel.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLogic : Script
{
    internal GameGUI gui;
    public GUIStyle style = new GUIStyle();
    public GUISkin DefaultSkin;
    public List<PrefabConfig> prefabConfig = new List<PrefabConfig>();
    public PrefabConfigList prefabConfigList;
    public GameDimenstion Dimension = GameDimenstion._3D;
    public bool AllowRessurect = true;

    internal InputManager inputManager;
    internal FPS fps;
    internal CameraScroller cameraScroller;
    internal AudioFollower audioFollower;
    internal BackgroundCamera BackgroundCamera;
    internal Dialogs dialog;
    internal List<BuildingSpawn> buildingSpawns = new List<BuildingSpawn>();
    internal List<Slot> Slots = new List<Slot>();
    internal ExpProgressListener SkirmishListener;

    public bool GameStarted { get; private set; }
    public bool GameEnded { get; set; }
    // Whether the match's start took a life, so that only a taken life is given back.
    public bool LifeTaken { get; private set; }
    public bool PreWinCalled { get; private set; }
    public bool WinLevelCalled { get; set; }
    public bool ResurrectWindowCalled { get; private set; }
    public bool SkirmishAiInCinematicEnabled { get; set; }

    public static bool UseCampaignProgress
    {
        get { return Session.GameType == GameType.Campaign; }
    }

    // The tool console is drawn when the log is on.
    public static bool NeedConsole
    {
        get { return GlobalSetup.ShowLog; }
    }

    // One flag for a tampered save and a tampered match value.
    public static bool WasHacked
    {
        get { return JsonHelper.WasHacked; }
        set { JsonHelper.WasHacked = value; }
    }

    private Graph graph;
    private UI ui;
    private NetworkLogic networkLogic;
    private NativeScenario scenario;
    private readonly Dictionary<PlayerClass, SkirmishAI> computerAIs = new Dictionary<PlayerClass, SkirmishAI>();
    private bool expGain = true;
    private int pauseDepth;
    private float gameTimeScale = 1f;
    internal float EndTime = -1f;
    private float nextRegroup;
    private float heroDiedAt = -1f;
    private Color dayLight;

    public float GameTimeScale
    {
        get
        {
            return gameTimeScale;
        }
        set
        {
            gameTimeScale = value;
            if (pauseDepth == 0)
                Time.timeScale = value;
        }
    }

    // ---- setting the match up

    private void Awake()
    {
        inputManager = Need<InputManager>();
        fps = Need<FPS>();
        cameraScroller = Need<CameraScroller>();
        audioFollower = Need<AudioFollower>();
        BackgroundCamera = Need<BackgroundCamera>();
        dialog = Need<Dialogs>();
        Need<ScreenManager>();
        if (audio == null)
            gameObject.AddComponent<AudioSource>();
        gui = (GameGUI)FindObjectOfType(typeof(GameGUI));
        ui = (UI)FindObjectOfType(typeof(UI));
        networkLogic = (NetworkLogic)FindObjectOfType(typeof(NetworkLogic));
        scenario = (NativeScenario)FindObjectOfType(typeof(NativeScenario));
        graph = (Graph)FindObjectOfType(typeof(Graph)) ?? Need<Graph>();
        graph.Build();
        dayLight = RenderSettings.ambientLight;

        The.Set(this, networkLogic, prefabConfigList, prefabConfig, graph, new PlayerGraph(graph, null), ui);
        if (The.Players == null)
            The.CreatePlayers();
        if (networkLogic != null)
            networkLogic.logic = this;

        buildingSpawns = new List<BuildingSpawn>((BuildingSpawn[])FindObjectsOfType(typeof(BuildingSpawn)));
        buildingSpawns.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
        Slots.Clear();
        foreach (BuildingSpawn spawn in buildingSpawns)
        {
            if (spawn.slot != null)
                Slots.Add(spawn.slot);
        }
        SetUpPlayers();
        cameraScroller.RebuildGraph();
        if (ui != null)
            ui.ManualAwake();
    }

    private T Need<T>() where T : Component
    {
        T c = GetComponent<T>();
        return c != null ? c : gameObject.AddComponent<T>();
    }

    private void SetUpPlayers()
    {
        LevelConfig level = Session.CurrentLevel ?? new LevelConfig();
        PlayerClass human = The.Players.Human;
        PlayerClass computer = The.Players.Computer;
        if (scenario != null && human.sessionPlayer == null)
            human.SetProgress(scenario.HumanPlayer);
        if (scenario != null && computer.sessionPlayer == null)
            computer.SetProgress(scenario.ComputerPlayer);
        // A side with no race of its own takes that of its starting main building; allies that of their lead.
        foreach (BuildingSpawn spawn in buildingSpawns)
        {
            PlayerClass owner = The.Players.GetPlayer(spawn.InitialPlayer);
            if (owner != null && owner.Race == Race.None && spawn.InitialBuilding != BuildingKind.None)
                owner.Race = BuildingsSetup.GetBuildingConfig(spawn.InitialBuilding).UnitConfig.Race;
        }
        if (computer.HeroKind == MonsterKind.None && level.EnemyHero != MonsterKind.None)
            computer.HeroKind = level.EnemyHero;
        // The computer plays at the difficulty chosen for the mission (skirmish chose its own).
        if (Session.GameType == GameType.Campaign && human.sessionPlayer != null)
            computer.DifficultyLevel = human.sessionPlayer.DifficultyLevel;
        foreach (PlayerClass p in The.Players.players.Values)
        {
            if (p.Race == Race.None)
                p.Race = p.player == Player.HumanAlly ? human.Race : computer.Race;
            // A side without a profile (a scenario's progress makes one) plays what skirmish allows its race.
            if (p.sessionPlayer == null && p.Race != Race.None)
            {
                SessionPlayer profile = new SessionPlayer();
                profile.CheckHero();
                MonsterKind hero = p.HeroKind;
                DifficultyLevel difficulty = p.DifficultyLevel;
                profile.SetSkirmishOrMultiplayerRace(p.Race, p == The.Players.Local);
                p.SetSessionPlayer(profile);
                p.DifficultyLevel = difficulty;
                if (hero != MonsterKind.None)
                    p.HeroKind = hero;
            }
            if (p.HeroKind == MonsterKind.None && p.Race != Race.None)
                p.HeroKind = MonstersSetup.GetHeroKind(p.Race, p != The.Players.Local);
            p.Resources = new ProtectedResources(level.InitialWood, level.InitialCrystal);
            p.MobGraph = new PlayerGraph(graph, p.DefaultDirection);
            p.HeroGraph = p.MobGraph;
            if (p.MobGraph.Spawn != null)
                p.DefaultSpawn = p.MobGraph.Spawn.transform;
            GameObject holder = new GameObject("UnitBuild " + p.player);
            holder.transform.parent = transform;
            p.SetUnitBuildContainer(new SpellContainer(holder));
        }
    }

    private void Start()
    {
        if (ui != null)
            ui.ManualStart();
        if (gui != null)
            gui.ManualStart();
        ObjectPool.ManualStart();
        QualityDetection.ManualStart();
        foreach (BuildingSpawn spawn in buildingSpawns)
        {
            PlayerClass owner = The.Players.GetPlayer(spawn.InitialPlayer);
            if (spawn.InitialBuilding != BuildingKind.None && owner != null)
                spawn.ImmediateBuild(KindFor(owner, spawn.InitialBuilding), owner);
            else if (gui != null && owner == The.Players.Local)
                spawn.slotListener = gui.CreateBuildingSlotButton(spawn);
            if (gui != null && owner == The.Players.Local)
                gui.CreateBuildingSpawnListener(spawn);
        }
        // The computer runs its economy, but in a tutorial its side is played by the script.
        foreach (PlayerClass p in The.Players.players.Values)
        {
            if (p.Control == PlayerControl.Computer && Building.IsAlive(p.Main) && !(scenario is Tutorial))
                AddComputerAI(p, null);
        }
        if (NetworkLogic.IsNetworkGame() && networkLogic != null)
            networkLogic.TryStartGame();
        else
            StartGame();
    }

    // A side that chose its race (skirmish, network) gets that race's building of the scene's role.
    private static BuildingKind KindFor(PlayerClass owner, BuildingKind kind)
    {
        if (owner.Race == Race.None)
            return kind;
        BuildingKind own = BuildingsSetup.GetBuildingKind(owner.Race, BuildingsSetup.GetBuildingRole(kind));
        return own != BuildingKind.None ? own : kind;
    }

    public void StartGame()
    {
        if (GameStarted)
            return;
        GameStarted = true;
        if (NetworkLogic.IsNetworkGame() && Ping.PingSingleton != null && networkLogic != null)
            Ping.PingSingleton.StartSendRequiests(networkLogic.OnPlayerTimeout);
        GameTimeScale = gameTimeScale;
        if (UseCampaignProgress && The.Players.Local.sessionPlayer != null)
            The.Players.Local.sessionPlayer.OnGameStart();
        if (Session.PaymentServiceExists())
            Session.IntegrationService.PaymentService.OnEnteredMission();
        // A campaign mission or a ranked game takes a life; a win gives it back (Session.FinishLevel).
        if ((Session.GameType == GameType.Campaign || (NetworkLogic.IsNetworkGame() && Session.UseLobby)) && Session.IntegrationServiceExists() && !Session.IntegrationService.IsPremiumAccount())
            LifeTaken = Session.IntegrationService.Consume(WealthType.LIVES, 1, TransactionType.SpendLife);
        ShowOnBottomPanel(The.Players.Local.UnitBuildContainer);
        if (The.Players.Local.Hero != null)
            ShowOnBottomPanel(The.Players.Local.Hero.SpellContainer);
    }

    // The local side's unit building and hero spells are the bottom panel's buttons.
    private void ShowOnBottomPanel(SpellContainer container)
    {
        BottomPanel panel = BottomPanel.GetInstance();
        if (panel == null || container == null)
            return;
        container.listener = panel;
        foreach (Spell spell in container.allSpells)
            panel.SpellAdded(spell);
    }

    // ---- every frame

    private void Update()
    {
        if (!GameStarted)
            return;
        if (ui != null)
            ui.ManualUpdate();
        // A unit the player queued (short of resources, or in the cooldown) is trained once it can be.
        Spell queued = The.Players.Local.UnitBuildContainer.Dequeue();
        if (queued != null)
            queued.Cast();
        QualityDetection.ManualUpdate();
        if (Time.time >= nextRegroup)
        {
            nextRegroup = Time.time + 0.5f;
            Regroup();
        }
        WatchLocalHero();
    }

    // Bands each side's units: monsters of one side within a few units of each other walk as one group.
    private void Regroup()
    {
        foreach (PlayerClass p in The.Players.players.Values)
        {
            List<Monster> monsters = new List<Monster>();
            foreach (Attackable a in The.Cells.GetAllUnitsForPlayer(p))
            {
                if (a.monster != null && !a.IsHero() && a.IsAlive())
                    monsters.Add(a.monster);
            }
            monsters.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
            p.Groups.Clear();
            MonsterGroup group = null;
            float lastX = float.NegativeInfinity;
            foreach (Monster m in monsters)
            {
                if (group == null || m.transform.position.x - lastX > 3f)
                {
                    group = new MonsterGroup();
                    p.Groups.Add(group);
                }
                group.Add(m);
                lastX = m.transform.position.x;
            }
        }
    }

    // The local hero has fallen in a campaign: the resurrect window, unless a script brings a hero back first.
    private void WatchLocalHero()
    {
        if (GameEnded || PreWinCalled || Session.GameType != GameType.Campaign)
            return;
        PlayerClass local = The.Players.Local;
        if (ResurrectWindowCalled)
        {
            switch (Session.RessurectMode)
            {
                case DefeatMode.Resurrect:
                    ResurrectWindowCalled = false;
                    Session.RessurectMode = DefeatMode.None;
                    heroDiedAt = -1f;
                    SpawnHero(local, null);
                    break;
                case DefeatMode.HeroDeath:
                    ResurrectWindowCalled = false;
                    Lose(local);
                    break;
            }
            return;
        }
        if (Monster.IsAlive(local.Hero))
        {
            heroDiedAt = -1f;
            return;
        }
        if (local.HeroKind == MonsterKind.None || (object)NativeScenario.hero == null)
            return;
        if (heroDiedAt < 0f)
            heroDiedAt = Time.time;
        else if (Time.time - heroDiedAt > 2f && AllowRessurect && gui != null)
        {
            ResurrectWindowCalled = true;
            gui.ShowRessurectScreen();
        }
    }

    // ---- units and buildings

    public Monster SpawnMonster(MonsterKind kind, PlayerClass player, Node node, bool idle, int? level, bool usePool)
    {
        if (player == null || GameEnded)
            return null;
        MonsterConfig config = MonstersSetup.GetMonsterConfig(kind);
        return Spawn(kind, config.MakeLevel(level ?? player.GetLevel(kind)), player, node, idle, usePool, false);
    }

    public Monster SpawnHero(PlayerClass player, Node node)
    {
        if (player == null || player.HeroKind == MonsterKind.None)
            return null;
        if (Monster.IsAlive(player.Hero))
            player.Hero.Destroy();
        MonsterLevelConfig config = player.sessionPlayer != null
            ? player.sessionPlayer.GetHeroConfigRaw()
            : MonstersSetup.GetMonsterConfig(player.HeroKind).MakeLevel(player.GetLevel(player.HeroKind));
        // The hero's own attack counts as researched (the hero AI uses researched spells only).
        foreach (SpellConfig spell in config.SpellConfig)
        {
            if (spell.DefaultAttack && !player.IsSpellResearched(spell.SpellKind))
                player.ResearchDefaultAttack(spell.SpellKind);
        }
        Monster hero = Spawn(player.HeroKind, config, player, node, false, NetworkLogic.IsNetworkGame(), true);
        player.Hero = hero;
        if (player == The.Players.Local)
        {
            if (GameStarted)
                ShowOnBottomPanel(hero.SpellContainer);
            audioFollower.TrackedObject = hero.gameObject;
            if (gui != null && gui.hpListener != null)
                gui.hpListener.setHero();
            if (gui != null && gui.energyListener != null)
                gui.energyListener.setHero();
        }
        return hero;
    }

    private Monster Spawn(MonsterKind kind, MonsterLevelConfig config, PlayerClass player, Node node, bool idle, bool usePool, bool hero)
    {
        UnitPrefabConfig prefab = PrefabLibrary.GetMonsterPrefabConfig(kind);
        GraphPosition at = node != null
            ? player.MobGraph.GetNearestPosition(node.position, player.DefaultDirection)
            : player.MobGraph.Spawn.GetAnyGraphPosition();
        Vector3 position = at.GetRealPosition();
        Transform t = usePool
            ? ObjectPool.NetworkInstantiate(prefab.transform, position, Quaternion.identity)
            : (Transform)Object.Instantiate(prefab.transform, position, Quaternion.identity);
        t.name = kind + " " + player.player;
        Monster monster = t.GetComponent<Monster>();
        monster.Init(kind, config, player, hero, at, idle);
        if (usePool && NetworkLogic.IsNetworkGame())
            monster.networkView.RPC("InitRemoteRPC", RPCMode.Others, (int)kind, config.Level, player.NetworkPlayer, hero ? 1 : 0);
        if (hero && player == The.Players.Local)
            SetLocalHeroAi(monster, false);
        return monster;
    }

    public Building CreateBuilding(BuildingKind kind, int level, PlayerClass player, BuildingSpawn spawn, bool immediate)
    {
        BuildingPrefabConfig prefab = PrefabLibrary.GetBuildingPrefabConfig(kind);
        // A network game: what a side builds during the match reaches the other peer (the starting
        // buildings are made on each peer).
        bool network = GameStarted && NetworkLogic.IsNetworkGame();
        Transform t = network
            ? NetworkLogic.NetworkInstantiate(prefab.transform, spawn.transform.position, Quaternion.identity)
            : (Transform)Object.Instantiate(prefab.transform, spawn.transform.position, Quaternion.identity);
        Building building = t.GetComponent<Building>();
        SetUpBuilding(building, kind, level, player, spawn, immediate, true);
        if (network)
            building.networkView.RPC("InitRemoteRPC", RPCMode.Others, (int)kind, level, player.NetworkPlayer);
        return building;
    }

    // Puts a building on its spawn: one made here, or (owner false) another peer's.
    internal void SetUpBuilding(Building building, BuildingKind kind, int level, PlayerClass player, BuildingSpawn spawn, bool immediate, bool owner)
    {
        building.name = kind + " " + player.player;
        if (spawn.slotListener != null && gui != null)
        {
            gui.RemoveBuildingSlotButton((SmallUpgradeButton)spawn.slotListener);
            spawn.slotListener = null;
        }
        building.Init(kind, level, player, spawn, immediate, owner);
        if (gui != null && player == The.Players.Local)
            building.listener = gui.CreateBuildingButtonListener(kind, spawn, building);
    }

    // A unit has died: its killer's hero learns from it.
    internal void OnUnitDied(Attackable unit)
    {
        PlayerClass killer = unit.killer;
        if (!expGain || killer == null || killer != The.Players.Local || killer.sessionPlayer == null || !UseCampaignProgress)
            return;
        lfloat reward;
        bool found = unit.monster != null
            ? ExpSetup.RewardForKillMonster.TryGetValue(unit.monster.MonsterKind, out reward)
            : ExpSetup.RewardForKillBuilding.TryGetValue(unit.building.buildingKind, out reward);
        if (!found)
            return;
        int exp = Mathf.RoundToInt(reward.GetValue(unit.monster != null ? unit.monster.level : unit.building.level));
        if (exp > 0)
            killer.sessionPlayer.AddExpUsingWisdom(exp, true);
    }

    // A building has fallen (or been pulled down): its button, now an empty slot's, stays the slot's;
    // a fallen main building ends the match for its side.
    internal void OnBuildingDestroyed(Building building, PlayerClass owner)
    {
        if (gui != null && owner == The.Players.Local && building.spawn != null && building.buildingRole != BuildingRole.Main)
            building.spawn.slotListener = building.listener != null ? building.listener : gui.CreateBuildingSlotButton(building.spawn);
        if (building.buildingRole == BuildingRole.Main && owner != null && owner.Main == building && !GameEnded)
            StartCoroutine(EndAfterMainFell(owner));
    }

    // The level's script gets a few seconds to end the match its own way (longer once it has begun
    // its win outro); then the side whose main building fell has lost.
    private IEnumerator EndAfterMainFell(PlayerClass loser)
    {
        float fell = Time.time;
        while (Time.time < fell + (PreWinCalled ? OutroGrace : MainFallGrace))
        {
            if (GameEnded)
                yield break;
            yield return null;
        }
        Lose(loser);
    }

    private const float MainFallGrace = 8f;
    private const float OutroGrace = 30f;

    public Monster FindAnyMonster(Player side, MonsterKind kind)
    {
        PlayerClass p = The.Players.GetPlayer(side);
        foreach (Attackable a in The.Cells.GetAllUnitsForPlayer(p))
        {
            if (a.monster != null && a.monster.MonsterKind == kind && a.IsAlive())
                return a.monster;
        }
        return null;
    }

    public Building FindAnyBuilding(Player side, BuildingRole role)
    {
        PlayerClass p = The.Players.GetPlayer(side);
        foreach (Attackable a in The.Cells.GetAllUnitsForPlayer(p))
        {
            if (a.building != null && a.building.buildingRole == role && a.IsAlive())
                return a.building;
        }
        return null;
    }

    // The building roles the local side may put on the free slots.
    public List<BuildingRole> GetAllowedBuildingsFromSlots()
    {
        List<BuildingRole> roles = new List<BuildingRole>();
        foreach (BuildingSpawn spawn in buildingSpawns)
        {
            if (spawn.building != null || !spawn.IsAllowedToBuid(The.Players.Local))
                continue;
            foreach (BuildingRole role in System.Enum.GetValues(typeof(BuildingRole)))
            {
                BuildingKind kind = BuildingsSetup.GetBuildingKind(The.Players.Local.Race, role);
                if (spawn.slot.Allows(role) && kind != BuildingKind.None && The.Players.Local.IsUnlocked(kind) && !roles.Contains(role))
                    roles.Add(role);
            }
        }
        return roles;
    }

    // Stops a side's own unit building (scripted spawns still come).
    public void DisallowSpawn(Player side)
    {
        PlayerClass p = The.Players.GetPlayer(side);
        if (p != null && p.UnitBuildContainer != null)
            p.UnitBuildContainer.AllowNextSpell = false;
    }

    // ---- resources

    public void DropResource(ResourceType type, int amount, GraphPosition position, int index)
    {
        GameObject go = new GameObject("Dropped " + type);
        DroppedResource drop = go.AddComponent<DroppedResource>();
        drop.resourceType = type;
        drop.amount = amount;
        drop.ManualStart(position, index);
    }

    // A fallen enemy of the local side may leave an item, by its kind's drop chances, of a kind the
    // profile owns none of; the hero who walks over it (or the match's end) collects it.
    public void TryDropArtifact(Monster monster)
    {
        SessionPlayer profile = The.Players.Local.sessionPlayer;
        ArtifactsDropConfig drops;
        if (!UseCampaignProgress || profile == null || !The.Players.Local.IsEnemy(monster.attackable.player) || !ArtifactsSetup.MonsterDrop.TryGetValue(monster.MonsterKind, out drops))
            return;
        int index = 0;
        foreach (KeyValuePair<ArtifactKind, lfloat> drop in drops)
        {
            if (profile.CanDropArtifact(drop.Key) && Random.Range(0f, 1f) < drop.Value.GetValue(monster.level) * profile.GetDropMultiplier())
            {
                GameObject go = new GameObject("Dropped " + drop.Key);
                go.AddComponent<ArtifactObject>().ManualStart(profile.CreateArtifact(drop.Key, 1), monster.graphTraveler.graphPosition, index++);
            }
        }
    }

    // Everything still lying on the lane goes to the local side.
    public static void CollectAllResources()
    {
        if (The.Players == null)
            return;
        foreach (AbstractDroppedResource drop in AbstractDroppedResource.lying.ToArray())
        {
            if (drop != null)
                drop.Collect(The.Players.Local);
        }
    }

    // ---- the computer's AI and the player's helper AI

    public void AddComputerAI(PlayerClass player, SkirmishConfig config)
    {
        RemoveSkimishAI(player);
        SkirmishAI ai = gameObject.AddComponent<SkirmishAI>();
        ai.Init(player, config);
        computerAIs[player] = ai;
    }

    public void RemoveSkimishAI(PlayerClass player)
    {
        SkirmishAI ai;
        if (computerAIs.TryGetValue(player, out ai))
        {
            computerAIs.Remove(player);
            if (ai != null)
                Destroy(ai);
        }
    }

    // Leaves a hero to the scripts: its AI is taken off.
    public void RemoveSkirmishHeroAi(PlayerClass player)
    {
        if (player.Hero != null)
            player.Hero.RemoveAi();
    }

    public bool IsSkirmishAiEnabled()
    {
        PlayerClass local = The.Players.Local;
        return local.Hero != null && local.Hero.ai is SkirmishHeroAI;
    }

    // The helper AI plays the local side (its hero and its economy) until the player takes over.
    public void TogleSkirmishAI()
    {
        bool on = !IsSkirmishAiEnabled();
        PlayerClass local = The.Players.Local;
        if (local.Hero != null)
            SetLocalHeroAi(local.Hero, on);
        if (on)
            AddComputerAI(local, null);
        else
            RemoveSkimishAI(local);
        if (SkirmishListener != null)
            SkirmishListener.NotifySkirmishChange(on);
    }

    public void DisableSkirmishAi()
    {
        if (IsSkirmishAiEnabled())
            TogleSkirmishAI();
    }

    // The local hero shoots by itself at what comes in reach and walks where the player says;
    // with the helper on, it plays on its own.
    private void SetLocalHeroAi(Monster hero, bool helper)
    {
        hero.RemoveAi();
        if (helper)
        {
            hero.SetAi(hero.gameObject.AddComponent<SkirmishHeroAI>(), false, true);
        }
        else
        {
            hero.SetAi(hero.gameObject.AddComponent<SimpleMobAI>(), false, false);
        }
    }

    public void DisableExpGain()
    {
        expGain = false;
    }

    public void EnableExpGain()
    {
        expGain = true;
    }

    // ---- pause and time

    // spam: the pause is told on screen; forceSpam: told even when already paused.
    public void PushPause(bool spam, bool forceSpam)
    {
        pauseDepth++;
        Time.timeScale = 0f;
        if (pauseDepth == 1 && gui != null)
            gui.OnPause();
        if (ui != null && ui.messages != null && (forceSpam || (spam && pauseDepth == 1)))
            ui.messages.Add(Localization.Get("Pause"), MessageKind.Centred, "Pause", 1f);
    }

    public void PopPause()
    {
        if (pauseDepth == 0)
            return;
        pauseDepth--;
        if (pauseDepth == 0)
        {
            Time.timeScale = gameTimeScale;
            if (gui != null)
                gui.OnUnpause();
        }
    }

    public void ResetPause()
    {
        pauseDepth = 0;
        Time.timeScale = gameTimeScale;
        if (gui != null)
            gui.OnUnpause();
    }

    public bool IsPausedManual()
    {
        return pauseDepth > 0;
    }

    // Marks when the match ended, for its statistics.
    public void SetEndGameTime()
    {
        if (EndTime < 0f)
            EndTime = Time.time;
    }

    // Back to daylight: the night's lights go out.
    public void RemoveNight()
    {
        RenderSettings.ambientLight = dayLight;
        foreach (NightLight light in (NightLight[])FindObjectsOfType(typeof(NightLight)))
            light.gameObject.SetActive(false);
    }

    // ---- cheats (only with GlobalSetup.Cheats)

    public void Cheats()
    {
        if (!GlobalSetup.Cheats || NetworkLogic.IsNetworkGame())
            return;
        CheatKeys();
    }

    public void NetworkCheats()
    {
        if (!GlobalSetup.Cheats || !NetworkLogic.IsNetworkGame())
            return;
        CheatKeys();
    }

    private void CheatKeys()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            The.Players.Local.Increase(ResourceType.Wood, 1000);
            The.Players.Local.Increase(ResourceType.Crystal, 1000);
        }
        if (Input.GetKeyDown(KeyCode.F6))
            Lose(The.Players.Local.Enemy);
        if (Input.GetKeyDown(KeyCode.F7))
            Lose(The.Players.Local);
    }

    // ---- the end

    public void PreWin()
    {
        if (PreWinCalled || GameEnded)
            return;
        PreWinCalled = true;
        SetEndGameTime();
        CollectAllResources();
    }

    public void Win()
    {
        if (GameEnded)
            return;
        SetEndGameTime();
        CollectAllResources();
        Session.FinishLevel(FinishState.Win);
    }

    // A side has lost: the local side's loss, or the other side's, which is the local side's win.
    public void Lose(PlayerClass loser)
    {
        if (GameEnded || loser == null)
            return;
        SetEndGameTime();
        if (NetworkLogic.IsNetworkGame() && networkLogic != null)
        {
            networkLogic.SetLoser(loser);
            return;
        }
        bool localLost = loser == The.Players.Local || loser.IsFriend(The.Players.Local);
        if (localLost)
            Session.FinishLevel(FinishState.Lose);
        else
            Win();
    }

    private void OnDestroy()
    {
        if (The.gameLogic == this)
        {
            Time.timeScale = 1f;
            The.OnGameEnd();
        }
    }
}
