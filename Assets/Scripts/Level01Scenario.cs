/*
 * Scripts the first mission in two stages: a cinematic prelude where an allied hero fights beside
 * spawned armies, then the player's own hero and a step-by-step tutorial. StartScenario enters
 * cinematic mode and launches PreludePart1. That coroutine seeds units and starts army1, army2,
 * PreludePart2 and ambush1 as parallel coroutines. PreludePart2 ends the prelude once ComputerAlly
 * has no units left, flies the ally hero out and starts MissionStart. SkipCinematic reaches the
 * same MissionStart by stopping every coroutine and destroying every unit that has a monster.
 * MissionStart then runs the lose, win, tutorial and HeroHP coroutines side by side.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Spawn, Wave, ShowDialog, the WaitFor coroutines and the numbered tutorial steps used below are
/// inherited from the base classes.
/// </summary>
internal class Level01Scenario:Tutorial
{
    /// <summary>
    /// Turns on skirmish AI for the cinematic and enters cinematic mode with SkipCinematic as the
    /// skip callback. Experience gain stays off until MissionStart turns it back on.
    /// </summary>
    protected override void StartScenario()
    {
        The.gameLogic.SkirmishAiInCinematicEnabled = true;
        The.ui.SetCinematicMode(true, false, SkipCinematic);
        The.gameLogic.DisableExpGain();

        StartCoroutine(PreludePart1());
    }

    /// <summary>
    /// Skip path. StopAllCoroutines halts every prelude coroutine on this component (the armies,
    /// the ambush and PreludePart2), so none of them spawns or moves units afterwards. Then every
    /// unit with a monster is destroyed, on all sides, including the ally hero.
    /// </summary>
    private void SkipCinematic()
    {
        Debug.Log("SkipCinematic");
        StopAllCoroutines();
        // Iterates over a copy, so the loop does not depend on whether Destroy alters the
        // collection that GetAllUnits returns.
        foreach (Attackable unit in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (unit.monster != null)
            {
                unit.monster.Destroy();
            }
        }

        The.ui.UnlockCamera();

        // Continues into the same mission setup that the normal prelude reaches at the end of
        // PreludePart2.
        StartCoroutine(MissionStart());
    }

    /// <summary>
    /// Clears The.ui.CustomSkipCinematic. PreludePart2 calls this right before starting
    /// MissionStart.
    /// </summary>
    private void DisableCustomSkipCinematic()
    {
        The.ui.CustomSkipCinematic = null;
    }

    /// <summary>
    /// The allied hero for the prelude. It is set in PreludePart1 and destroyed at the end of
    /// PreludePart2.
    /// </summary>
    private Monster allyhero;
    /// <summary>
    /// HeroSpawn serves two roles: it is the point where PreludePart2 fires the second jetpack, and
    /// it is the target given to Tutorial5_HeroMove.
    /// </summary>
    public Node HeroSpawn;
    public BuildingSpawn LumbermillPoint;
    public BuildingSpawn SecondLumbermillPoint;
    public Node ShootTraningPoint;
    public Node ShootTraningSpawnPoint;
    public Node ShootTraningSpawnPoint2;
    public Node girlsStopPoint;
    public Node AntMove;
    public List<Node> IdleAnts;
    public List<Node> IdleArchers;
    /// <summary>
    /// A ComputerAlly archer spawned at girlsStopPoint in PreludePart1. It is told to move left
    /// only after the ally hero reaches GarovPoint.
    /// </summary>
    public Monster LastUnit;
    public Node GarovPoint;
    public Node AmbushPoint1;
    public Node ExtraUnit1;
    public Node ExtraUnit2;
    public Node ExtraUnit3;
    public Node ExtraUnit4;
    public Node ExtraUnit5;
    /// <summary>
    /// Becomes a Camera node only when MissionStart runs, which then rebuilds the camera graph.
    /// </summary>
    public Node AdditionalCameraNode;
    public Node ExtractionNode;
    public Node HeroExtractionNode;


    /// <summary>
    /// Main prelude timeline. It grants the ally hero four spells, shares the local player's vision
    /// and locks the camera on the hero. It then seeds computer units at the ExtraUnit nodes and
    /// starts both armies and PreludePart2 in parallel. Meanwhile it waits on unit positions before
    /// the scripted grenade and flamethrower casts on a Mastadont.
    /// </summary>
    public IEnumerator PreludePart1()
    {
        yield return new WaitForSeconds(1f);
        allyhero = SpawnHero(Player.HumanAlly);
        The.gameLogic.audioFollower.TrackedObject = allyhero.gameObject;
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.SteamShot, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.SteamShot, false);
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.SteamReload, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.SteamReload, false);
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.FlameThrower, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.FlameThrower, false);
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.Grenade, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.Grenade, false);
        The.Players.HumanAlly.Vision = The.Players.Local.Vision;  // Share vision with player
        The.ui.CameraFollowHero(The.Players.HumanAlly.Hero, FlySpeed: 1f, velocityPower: 2f);
        allyhero.graphTraveler.SetSpeed(3f);
        The.ui.CameraFollow(allyhero.transform, 0.15f, 1.3f);

        The.ui.LockCamera();
        Spawn(MonsterKind.GiantAnt, Player.Computer, ExtraUnit1, true);
        Spawn(MonsterKind.Scorpion, Player.Computer, ExtraUnit2, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, ExtraUnit3, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, ExtraUnit4, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, ExtraUnit5, true);

        yield return new WaitForSeconds(0.5f);
        StartCoroutine(army1());

        yield return new WaitForSeconds(2f);
        LastUnit = Spawn(MonsterKind.ElfArcher, Player.ComputerAlly, girlsStopPoint, true);

        StartCoroutine(army2());
        StartCoroutine(PreludePart2());
        yield return StartCoroutine(WaitForUnitAppearsAt(allyhero, ShootTraningPoint, 40f));

        StartCoroutine(ambush1());
        yield return new WaitForSeconds(1f);

        this.Spawn(MonsterKind.SteamTankSmall, Player.Human, null, false, (int?)10);
        // Waits for the first ComputerAlly Mastadont, which can come from army2's wave or from
        // ambush1's single spawn. Any one of them becomes the target.
        yield return StartCoroutine(WaitForUnitAppears(The.Players.ComputerAlly, MonsterKind.Mastadont));
        Monster Masta = The.gameLogic.FindAnyMonster(Player.ComputerAlly, MonsterKind.Mastadont);

        yield return StartCoroutine(WaitForUnitAppearsAt(Masta, ShootTraningPoint, 8f));

        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.Grenade, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.Grenade, false);
        // The grenade is cast on the Mastadont, aimed by passing its graph position as touch
        // input. AllowAction then releases it.
        Spell spell = allyhero.SpellContainer.Get(SpellKind.Grenade);
        spell.Cast(Masta.attackable);
        spell.ProcessGraphTouchInput(Masta.graphTraveler.graphPosition);
        spell.AllowAction();
        yield return new WaitForSeconds(5f);

        Spell spell2 = allyhero.SpellContainer.Get(SpellKind.FlameThrower);
        spell2.Cast(Masta.attackable);
        spell2.AllowAction();

        this.Spawn(MonsterKind.SteamoCopter, Player.Human, null, false, (int?)10);
        yield return new WaitForSeconds(1f);
        this.Spawn(MonsterKind.SteamoCopter, Player.Human, null, false, (int?)10);


        yield return new WaitForSeconds(11f);
        // This runs 11 s after the second SteamoCopter spawns.
        allyhero.SetTargetNode(GarovPoint);

        yield return StartCoroutine(WaitForUnitAppearsAt(allyhero, GarovPoint, 3f));
        LastUnit.StartMove(GraphDirection.Left, true);
    }

    private IEnumerator ambush1()
    {
        // A burst of computer units at AmbushPoint1 spread over 3.7 s (four 0.8 s gaps plus one
        // 0.5 s gap). It ends with a ComputerAlly Mastadont and a computer Eagle.
        Spawn(MonsterKind.GiantAnt, Player.Computer, AmbushPoint1);
        yield return new WaitForSeconds(0.8f);
        Spawn(MonsterKind.GiantAnt, Player.Computer, AmbushPoint1);
        Spawn(MonsterKind.ElfArcher, Player.Computer, AmbushPoint1);
        yield return new WaitForSeconds(0.8f);
        Spawn(MonsterKind.GiantAnt, Player.Computer, AmbushPoint1);
        Spawn(MonsterKind.Scorpion, Player.Computer, AmbushPoint1);
        yield return new WaitForSeconds(0.8f);
        Spawn(MonsterKind.GiantAnt, Player.Computer, AmbushPoint1);
        Spawn(MonsterKind.ElfArcher, Player.Computer, AmbushPoint1);
        yield return new WaitForSeconds(0.8f);
        Spawn(MonsterKind.Scorpion, Player.Computer, AmbushPoint1);
        Spawn(MonsterKind.Mastadont, Player.ComputerAlly, AmbushPoint1);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.Eagle, Player.Computer, AmbushPoint1);
    }

    /// <summary>
    /// Spawns 15 Human units, 10 RevoGirls and 5 Hammers, with 0.3 to 0.5 s gaps between them. No
    /// spawn node is passed.
    /// </summary>
    private IEnumerator army1()
    {


        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.Hammer, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.3f);
        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.Hammer, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.3f);
        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.Hammer, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.Hammer, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.3f);

        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.Hammer, Player.Human);
        yield return new WaitForSeconds(0.5f);

        Spawn(MonsterKind.RevoGirl, Player.Human);
        yield return new WaitForSeconds(0.3f);

        Spawn(MonsterKind.RevoGirl, Player.Human);
    }

    /// <summary>
    /// The Wave calls are not yielded on. Only the fixed delays between them separate their starts,
    /// at 0, 1, 1.5, 2 and 2.5 s after the coroutine begins. The counts are 8 GiantAnts, 5
    /// Scorpions, 4 ElfArchers, 2 Mastadonts and 3 Eagles, each with its own interval.
    /// </summary>
    private IEnumerator army2()
    {
        Wave(MonsterKind.GiantAnt, 8, interval: 0.8f);
        yield return new WaitForSeconds(1f);

        Wave(MonsterKind.Scorpion, 5, interval: 1f);
        yield return new WaitForSeconds(0.5f);

        Wave(MonsterKind.ElfArcher, 4, interval: 1f);
        yield return new WaitForSeconds(0.5f);

        Wave(MonsterKind.Mastadont, 2, interval: 2f);
        yield return new WaitForSeconds(0.5f);

        Wave(MonsterKind.Eagle, 3, interval: 1.5f);
    }

    /// <summary>
    /// Ends the prelude once ComputerAlly has no units. The ally hero becomes invulnerable and
    /// loses its skirmish AI. Its remaining friends are sent to ExtractionNode as Neutral, and the
    /// hero jets to HeroExtractionNode before MissionStart begins.
    /// </summary>
    public IEnumerator PreludePart2()
    {
        ShowDialog(new DialogConfig(allyhero, "hum_mis_01_prelud_01_garoff", 2.5f, session:"prelude"));
        yield return StartCoroutine(WaitForNoUnits(Player.ComputerAlly));

        allyhero.attackable.SetInvul();
        The.gameLogic.RemoveSkirmishHeroAi(The.Players.HumanAlly);
        allyhero.graphTraveler.SetSpeed(4f);
        yield return new WaitForSeconds(1f);

        // Iterates over a copy because each unit's player is changed to Neutral inside the loop.
        // Units in the Invul category are left out.
        foreach (Attackable unit in new List<Attackable>(The.Cells.GetFriends(The.Players.HumanAlly)))
        {
            if (unit.monster != null && !unit.HasCategory(UnitCategory.Invul))
            {
                unit.monster.SetTargetNode(ExtractionNode);
                unit.monster.SetPlayer(The.Players.Neutral);
                unit.monster.SpellContainer.AllowNextSpell = false;
            }
        }
        allyhero.ClearTargetNode();
        yield return new WaitForSeconds(1f);

        // Skirmish AI for the cinematic is turned off before the hero is sent to
        // HeroExtractionNode by script.
        The.gameLogic.SkirmishAiInCinematicEnabled = false;
        allyhero.SetTargetNode(HeroExtractionNode);
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.JetPack, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.JetPack, false);
        Spell jetpackspell = allyhero.SpellContainer.Get(SpellKind.JetPack);
        Spell reloadSpell = allyhero.SpellContainer.Get(SpellKind.SteamReload);

        // The jetpack is cast on the hero twice: here, and again once the hero is within 6 units
        // of HeroSpawn. SteamReload is cast on the hero one second after this first jetpack.
        jetpackspell.Cast(allyhero.attackable);
        jetpackspell.AllowAction();

        ShowDialog(new DialogConfig(allyhero, "hum_mis_01_prelud_02_garoff", 2.5f, session:"prelude"));
        yield return new WaitForSeconds(1f);

        reloadSpell.Cast(allyhero.attackable);
        reloadSpell.AllowAction();

        Debug.Log("WaitForHeroAppearsAt(HeroSpawn, 6)");
        // Polls every frame on world distance. It has no timeout, so it waits until the hero is
        // within 6 units of HeroSpawn.
        while (Vector3.Distance(HeroSpawn.transform.position, allyhero.graphTraveler.WorldPosition) > 6f)
        {
            yield return null;
        }

        ShowDialog(new DialogConfig(allyhero, "hum_mis_01_prelud_03_garoff", 3f, session:"prelude"));
        jetpackspell.Cast(allyhero.attackable);
        jetpackspell.AllowAction();

        Debug.Log("WaitForHeroAppearsAt(ExtractionNode, 3)");
        // Waits frame by frame until the hero is within 1 unit of HeroExtractionNode.
        // Invulnerability is then cleared and the hero destroyed before MissionStart spawns the
        // player's hero.
        while (Vector3.Distance(HeroExtractionNode.transform.position, allyhero.graphTraveler.WorldPosition) > 1f)
        {
            yield return null;
        }
        allyhero.ClearTargetNode();
        allyhero.attackable.ClearInvul();
        allyhero.Destroy();
        The.ui.UnlockCamera();
        DisableCustomSkipCinematic();
        StartCoroutine(MissionStart());
    }

    /// <summary>
    /// Shared continuation for both the skip path and the normal prelude end. It enables the extra
    /// camera node and rebuilds the camera graph, restores experience gain and spawns the player's
    /// hero. It also shortens the Healing cooldown and seeds one computer unit at each node in
    /// IdleAnts and IdleArchers.
    /// </summary>
    private IEnumerator MissionStart()
    {
        AdditionalCameraNode.NodeKind = NodeKind.Camera;
        The.gameLogic.cameraScroller.RebuildGraph();
        The.gameLogic.EnableExpGain();
        SpawnHero(Player.Human);
        SetHealingCooldown(0.3f);

        foreach (Node n in IdleAnts)
        {
            Spawn(MonsterKind.GiantAntSmall, Player.Computer, n, true);

        }
        foreach (Node n in IdleArchers)
        {
            Spawn(MonsterKind.ElfArcher, Player.Computer, n, true);
        }
        Debug.Log("Into finished - spawn hero");
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
        StartCoroutine(Tutorial());

        StartCoroutine(HeroHP());

        // After 25 s, every monster owned by Neutral is destroyed. This includes any allies handed
        // to Neutral in PreludePart2 that are still on the map.
        yield return new WaitForSeconds(25f);

        foreach (Attackable unit in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (unit.monster != null && unit.player.player == Player.Neutral)
            {
                unit.monster.Destroy();
            }
        }
    }

    /// <summary>
    /// Clones OriginalConfig so the shared original stays unchanged. The clone gets the new
    /// cooldown and is applied at level 1, whatever level the spell had before.
    /// </summary>
    private void SetHealingCooldown(float newCooldown)
    {
        Spell sp = NativeScenario.hero.SpellContainer.Get(SpellKind.Healing);
        SpellConfig config = sp.config.OriginalConfig.Clone();
        config.CooldownDelay = newCooldown;
        sp.config = config.MakeLevel(1);
    }

    /// <summary>
    /// Runs until AllowHeroMove becomes true. The camera stays on a lead local non-hero unit, and a
    /// new lead is picked when the current one is null or dead. If there is no such unit, the
    /// camera falls back to the hero.
    /// </summary>
    private IEnumerator FollowCameraByRevogirlsToLumbermill()
    {
        The.ui.AllowHeroMove = false;

        Monster firstGirl = null;
        bool lumbermillDone = false;
        Timer helpTimeout = null;
        while (!The.ui.AllowHeroMove)
        {
            // Find another unit
            if (firstGirl == null || !firstGirl.IsAlive())
            {
                Monster closestFriendlyToBase = null;
                foreach (Attackable unit in The.Cells.GetAllUnitsForPlayer(The.Players.Local))
                {
                    // The unit with the largest Position.x wins. With units at x 3, 7 and 5, the
                    // one at 7 becomes the lead.
                    if (unit.monster != null && !unit.IsHero()
                        && (closestFriendlyToBase == null || unit.Position.x>closestFriendlyToBase.attackable.Position.x))
                    {
                        closestFriendlyToBase = unit.monster;
                    }
                }
                if (closestFriendlyToBase != null)
                {
                    The.ui.CameraFollowHero(closestFriendlyToBase);
                    firstGirl = closestFriendlyToBase;
                }
                else
                {
                    The.ui.CameraFollowHero(NativeScenario.hero);
                }
            }
            if (firstGirl != null)
            {
                // Hands movement to the player when the lead drops below 90% HP, or when the 10 s
                // timer started after its lumbermill has ended. Setting AllowHeroMove ends the
                // while loop after this pass.
                if (firstGirl.attackable.HpPercent < 0.9f || (helpTimeout != null && helpTimeout.IsEnded()))
                {
                    yield return ShowDialog(new DialogConfig(firstGirl, "hum_mis_01_ig_14_revo", 2.0f));
                    The.ui.AllowHeroMove = true;
                    yield return new WaitForSeconds(1f);
                    The.ui.CameraFollowHero(NativeScenario.hero);
                }
                // Fires once, within 4 units of SecondLumbermillPoint. The lead's AI is disabled,
                // and a Blocker on it stops friendly ground units moving right, offset 1 unit to
                // its left. 200 wood is added before the construction step runs.
                if (!lumbermillDone && Vector3.Distance(firstGirl.attackable.Position, SecondLumbermillPoint.transform.position)<4.0f)
                {
                    firstGirl.ai.Disable();
                    firstGirl.StopMove();
                    The.ui.CameraFollow(SecondLumbermillPoint.transform);

                    Blocker blocker = firstGirl.gameObject.AddComponent<Blocker>();
                    blocker.offsetDirection = GraphDirection.Left;
                    blocker.includeCategory = UnitCategory.Ground;
                    blocker.blockDirection = GraphDirection.Right;
                    blocker.blockFriendlies = true;
                    blocker.offsetDistance = 1f;

                    The.Players.Local.Increase(ResourceType.Wood, 200);
                    yield return StartCoroutine(Tutorial1_LumbermillConstruction(firstGirl, SecondLumbermillPoint, "hum_mis_01_ig_13_nica"));
                    helpTimeout = new Timer(10f);
                    lumbermillDone = true;

                    // The Blocker is removed and the AI re-enabled after construction returns. The
                    // goal is shown only if the lead is still alive.
                    Destroy(blocker);

                    firstGirl.ai.Enable();

                    if(firstGirl.IsAlive())
                    {
                        The.ui.CameraFollow(firstGirl.transform);
                        yield return StartCoroutine(ShowGoal(firstGirl));
                        The.ui.CameraFollow(firstGirl.transform);
                    }

                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Ordered tutorial chain: each step is yielded, so it starts only after the previous one
    /// finishes. AllowHeroMove is set to false again between several steps.
    /// </summary>
    private IEnumerator Tutorial()
    {
        The.ui.AllowHeroMove = false;

        yield return StartCoroutine(InitialCinematic());

        The.ui.AllowHeroMove = false;

        yield return StartCoroutine(Tutorial1_LumbermillConstruction(NativeScenario.hero, LumbermillPoint, "hum_mis_01_tut_01"));

        yield return StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_01_tut_02", "tut_step_07R_goa_02"));

        The.ui.AllowHeroMove = false;

        // The RevoGirl research step runs only when automatic unit research is off.
        if (!GlobalSetup.AllowAutoResearchUnits)
        {
            yield return StartCoroutine(Tutorial3_ResearchRevoGirls());
        }

        yield return StartCoroutine(BuildFirstRevogirl(NativeScenario.hero));
        // These two run alongside the camera-follow step and are not waited for.
        StartCoroutine(BuildSecondRevogirl());
        StartCoroutine(StopGirlsUntilHeroMove());

        yield return StartCoroutine(FollowCameraByRevogirlsToLumbermill());
        yield return StartCoroutine(WaitForDialogClose());

        yield return StartCoroutine(Tutorial5_HeroMove(NativeScenario.hero, HeroSpawn));
        yield return StartCoroutine(WaitForHeroAppearsAt(ShootTraningPoint, 8f));

        // Spawns one pair of 20-HP GiantAntSmall per point of the hero's Energy, which is re-read
        // on every check. For example, Energy 3 gives 3 pairs, each taking 1.3 s plus any tutorial
        // time. The shoot tutorial plays after the first pair. The loop stops early once PreWin or
        // game end is flagged.
        for (int i = 0; i < NativeScenario.hero.attackable.Energy; i++)
        {
            if (The.gameLogic.PreWinCalled || The.gameLogic.GameEnded)
            {
                yield break;
            }
            Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, ShootTraningSpawnPoint);
            Ant1.SetTargetNode(AntMove);
            Ant1.attackable.SetMaxHpCinematic(20f);

            yield return new WaitForSeconds(0.5f);
            Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, ShootTraningSpawnPoint2);
            Ant2.SetTargetNode(AntMove);
            Ant2.attackable.SetMaxHpCinematic(20f);

            yield return new WaitForSeconds(0.8f);

            if(i == 0)
            {
                yield return StartCoroutine(Tutorial7_HeroShoot(NativeScenario.hero, NativeScenario.hero));
            }
        }

        yield return StartCoroutine(Tutorial7_Reinforcements());
    }

    /// <summary>
    /// Adds a Blocker to an edge at girlsStopPoint that stops friendly ground units moving right,
    /// while skipCategory lets the hero through. The Blocker is removed only after the hero reaches
    /// the point and casts SteamShot.
    /// </summary>
    private IEnumerator StopGirlsUntilHeroMove()
    {
        Blocker blocker = girlsStopPoint.gameObject.AddComponent<Blocker>();
        blocker.blockDirection = GraphDirection.Right;
        blocker.blockFriendlies = true;
        blocker.includeCategory = UnitCategory.Ground;
        blocker.skipCategory = UnitCategory.Hero;

        Edge edge = girlsStopPoint.GetAnyEdge();
        edge.AddObject(blocker);

        yield return StartCoroutine(WaitForHeroAppearsAt(girlsStopPoint, 4f));

        // Checks every frame. A null hero keeps the loop waiting, and it ends once SteamShot's
        // CastCount reaches 1.
        while (NativeScenario.hero == null || NativeScenario.hero.SpellContainer.Get(SpellKind.SteamShot).CastCount < 1)
        {
            yield return null;
        }

        edge.RemoveObject(blocker);
        Destroy(blocker);
    }

    /// <summary>
    /// Drives the hero right one frame at a time until it is within 5 units of LumbermillPoint. A
    /// 100 s dialog stays open during the walk and is closed 2 s after arrival, and then cinematic
    /// mode ends.
    /// </summary>
    private IEnumerator InitialCinematic()
    {
        BottomPanel.GetInstance().UpdateSpellButtons();

        yield return new WaitForSeconds(0.5f);
        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_01_in_01_vince", 2.0f));

        // Set up move to point

        const float DISTANCE_STOP_THRESHOLD = 5f;

        SimpleDialog dialog = Dialogs.MakeSimple(new DialogConfig(NativeScenario.hero, "hum_mis_01_in_02_vince", 100.0f));
        // If the hero becomes null, the loop ends at once.
        while (NativeScenario.hero != null && Vector3.Distance(NativeScenario.hero.transform.position, LumbermillPoint.transform.position) > DISTANCE_STOP_THRESHOLD)
        {
            // Move hero
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        dialog.Close();

        The.ui.SetCinematicMode(false);
    }

    /// <summary>
    /// Speaks the goal line, then moves and locks the camera on the computer's Main building and
    /// updates Human vision there with 10f. After that it sets the goal text and unlocks the
    /// camera, taking about 7 s in total (2 + 2 + 3).
    /// </summary>
    private IEnumerator ShowGoal(Monster speaker)
    {

        ShowDialog(new DialogConfig(speaker, "hum_mis_01_tut_03", 8.0f));
        yield return new WaitForSeconds(2f);
        Building natureMain = The.gameLogic.FindAnyBuilding(Player.Computer, BuildingRole.Main);
        The.ui.CameraFollow(natureMain.transform, 30.0f, 0f);

        The.ui.LockCamera();
        The.Players.Human.Vision.UpdateVision(natureMain.transform, 10f);

        yield return new WaitForSeconds(2f);
        The.ui.SetGoal("tut_step_07R_goa_02");
        yield return new WaitForSeconds(3f);
        The.ui.UnlockCamera();
    }

    private IEnumerator LoseCondition()
    {
        // After the base lose condition is met, 3 s of cinematic mode precede Lose.
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3.0f);
        Lose();
    }

    private IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        // PreWin is called at once, before the goal text, the march to the right and the 5 s wait
        // that lead to Win.
        PreWin();
        The.ui.SetCinematicMode(true);
        The.ui.SetGoal("win_goa_01");
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(5.0f);
        Win();
    }
}
