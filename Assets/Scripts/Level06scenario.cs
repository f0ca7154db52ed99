/*
 * Runs one level as a set of coroutines that all start together once the hero has been spawned at
 * HeroSpawn. One coroutine plays the intro dialog and sets goals, one handles night lighting, and
 * two wait on the default lose and win checks. The fourth drives the encounter: an invulnerable
 * Atara waits until the hero reaches MeetingPoint, then releases four scorpion waves. After it
 * walks off and is removed, reaching MeetingPoint1 releases four more waves. Every scorpion walks
 * toward HeroSpawn, and the Node fields set which spawn node and checkpoint each wave uses.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Communication;
class Level06scenario : Tutorial
{
    /// <summary>
    /// Where the hero is spawned, and also the node every scorpion in all eight waves is sent
    /// toward.
    /// </summary>
    public Node HeroSpawn;
    /// <summary>
    /// Where the Atara is spawned at the start of MotherScenario.
    /// </summary>
    public Node SpawnPoint;
    /// <summary>
    /// Spawn node for AntWave; SpawnPoint2 to SpawnPoint4 feed AntWave2 to AntWave4 in the same
    /// way.
    /// </summary>
    public Node SpawnPoint1;
    public Node SpawnPoint2;
    public Node SpawnPoint3;
    public Node SpawnPoint4;
    public Node TrapPoint;
    public Node TrapPoint2;
    /// <summary>
    /// Node the Atara walks to after facing the hero; it is destroyed once it arrives.
    /// </summary>
    public Node WaitPoint;
    public Node WaitPoint1;
    public Node WaitPoint2;
    public Node LastPoint;
    /// <summary>
    /// Reaching this node stops the Atara and starts the first four waves.
    /// </summary>
    public Node MeetingPoint;
    /// <summary>
    /// Checked only after the Atara has been destroyed; reaching it starts waves five to eight.
    /// </summary>
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MeetingPoint3;
    /// <summary>
    /// Spawn node for AntWave5; AntSpawn1 to AntSpawn3 feed AntWave6 to AntWave8.
    /// </summary>
    public Node AntSpawn;
    public Node AntSpawn1;
    public Node AntSpawn2;
    public Node AntSpawn3;
    /// <summary>
    /// Checkpoint for AntWave5: a scorpion loses invulnerability here, and its arrival lets the
    /// next one spawn. AntWait1 to AntWait3 do the same for waves six to eight.
    /// </summary>
    public Node AntWait;
    public Node AntWait1;
    public Node AntWait2;
    public Node AntWait3;
    /// <summary>
    /// Checkpoint for AntWave, with Antpoint1 to Antpoint3 for AntWave2 to AntWave4; arriving here
    /// clears invulnerability and triggers the next spawn.
    /// </summary>
    public Node Antpoint;
    public Node Antpoint1;
    public Node Antpoint2;
    public Node Antpoint3;
    public Slot NatureMain;
    public AudioClip helloSound;

    protected override void StartScenario()
    {
        // The hero is spawned before any coroutine starts, because MainScenario and MotherScenario
        // use hero as soon as they need it.
        SpawnHero(Player.Human, HeroSpawn);
        
        // None of these coroutines is awaited, so all four run side by side from this frame
        // onward.
        StartCoroutine(MainScenario());
        StartCoroutine(MotherScenario());
        StartCoroutine(LoseCondition1());
        StartCoroutine(WinCondition());

        // The tint is an 8-bit RGB value scaled into 0..1, so 66, 71 and 99 become about 0.259,
        // 0.278 and 0.388.
        StartCoroutine(SetNight(5.0f, new Color(66/255.0f, 71/255.0f, 99/255.0f)));
    }

    /// <summary>
    /// Plays the opening in cinematic mode, shows the first goal, then starts the tier upgrade
    /// tutorial and, depending on a static flag, the hero HP helper.
    /// </summary>
    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);

        yield return new WaitForSeconds(1.5f);
        
        // Waits until both "start" session lines have been shown. Cinematic mode is switched off
        // only after that.
        yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig[] {
            new DialogConfig(hero, text: "hum_mis_06_in_01_vince", timeout: 4.5f, session: "start"),
            new DialogConfig(hero, text: "hum_mis_06_in_02_vince", timeout: 3.0f, session: "start") })
        );

        The.ui.SetCinematicMode(false);


        yield return new WaitForSeconds(0.5f);
        // The goal appears about 1.5 s plus the dialog time plus 0.5 s after the scenario starts.
        The.ui.SetGoal("tut_step_07R_goa_02");
        yield return new WaitForSeconds(7.0f);
        // Started without waiting, and it receives the same goal key that was just set, so the
        // check below runs in the same frame.
        StartCoroutine(Tutorial2_UpgradeTier(hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));
        // Healing.wereUsed is read only once, 7.5 s after the dialog; if it changes later, HeroHP
        // is not started.
        if (!Healing.wereUsed)
        {
            StartCoroutine(HeroHP(true, true));
        }
    }
    /// <summary>
    /// Keeps the Atara invulnerable and gated on the hero's position: first a standoff that
    /// releases waves one to four, then its exit, then waves five to eight.
    /// </summary>
    IEnumerator MotherScenario()
    {
        Monster Mother = Spawn(MonsterKind.Atara, Player.Computer, SpawnPoint);
        Mother.attackable.SetInvul();
        yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint));
        // The AI is disabled before the movement stop and look-at, so the Atara stays in place
        // facing the hero during the 10 s standoff.
        Mother.ai.Disable();
        Mother.StopMove();
        Mother.StartLookAtTarget(hero.attackable);
        // The four waves run in parallel, one per spawn node. This coroutine continues at once and
        // is not held up by them.
        StartCoroutine(AntWave());
        StartCoroutine(AntWave2());
        StartCoroutine(AntWave3());
        StartCoroutine(AntWave4());
        yield return new WaitForSeconds(10f);
        Mother.StopLookAt();
        // After the 10 s the Atara stops facing the hero and is given WaitPoint as its
        // destination.
        Mother.SetTargetNode(WaitPoint);
        yield return StartCoroutine(WaitForUnitAppearsAt(Mother, WaitPoint));
        // Removed only after it reaches WaitPoint. The MeetingPoint1 check below does not begin
        // until then.
        Mother.Destroy();

        yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint1));
        StartCoroutine(AntWave5());
        StartCoroutine(AntWave6());
        StartCoroutine(AntWave7());
        StartCoroutine(AntWave8());
    }

    /// <summary>
    /// Waits for the default defeat check, then holds the screen in cinematic mode for 3 s before
    /// calling Lose.
    /// </summary>
    IEnumerator LoseCondition1()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3.0f);
        Lose();
    }

    /// <summary>
    /// Waits for the default victory check, may award a one-time gift, then plays an outro before
    /// calling Win.
    /// </summary>
    IEnumerator WinCondition()
    {
        // The IEnumerator is yielded directly, so Unity runs it as a nested coroutine until it
        // ends.
        yield return DefaultWinCondition();
        // The gift is given only if this level is not yet marked completed and the partner config
        // allows real-money purchases. The check runs before Win in this method.
        if (!Session.sessionPlayer.IsLevelCompleted(Session.GetCurrentLevelName()) && !PartnerSetup.CurrentPartnerConfig.RealMoneyPurchaseDisabled)
        {
            // A single UltimateRuby that expires one day after DateTime.Now, which is local time.
            Artifact gift = Session.sessionPlayer.CreateArtifact(ArtifactKind.UltimateRuby, 1, DateTime.Now + TimeSpan.FromDays(1));
            Session.sessionPlayer.CollectArtifact(gift, ArtifactCollectType.Found, true);
        }
        // Before the outro: the view is locked in cinematic mode, all resources are collected, the
        // goal is cleared, and every monster is moved to the right.
        PreWin();
        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();
        The.ui.ClearGoal();
        MoveAllMonstersToRight();

        yield return new WaitForSeconds(2.0f);

        // The outro line, followed by a 0.5 s pause, plays before Win is called.
        yield return ShowDialog(new DialogConfig(hero, text: "hum_mis_06_ou_01_vince", timeout: 4.5f));
        yield return new WaitForSeconds(0.5f);

        Win();
    }
    /// <summary>
    /// Sends four scorpions in a row from SpawnPoint1. Each one starts only after the one before it
    /// has reached Antpoint.
    /// </summary>
    IEnumerator AntWave()
    {
        Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1, false);
                    // Sizes and cinematic HP rise together across the wave: 0.55/50, 0.6/65,
                    // 0.65/85, 0.7/100. The third and fourth scorpions are in reverse order of
                    // size.
                    Ant.SetScale(0.55f);
                    // Invulnerable while walking in, so it cannot be harmed before reaching
                    // Antpoint, and the spawn chain keeps moving.
                    Ant.attackable.SetInvul();
                    Ant.attackable.SetMaxHpCinematic(50);
                    Ant.SetTargetNode(HeroSpawn);
                    // This wait is what spaces out the spawns; the next scorpion appears only
                    // after this one reaches Antpoint.
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint));
                     // From Antpoint onward the scorpion can be damaged while it keeps heading for
                     // HeroSpawn.
                     Ant.attackable.ClearInvul();
        
        // Second scorpion, from the same node and with the same setup, except for 0.6 scale and 65
        // HP.
        Monster Ant1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1, false);
                    Ant1.SetScale(0.6f);
                    Ant1.attackable.SetInvul();
                    Ant1.attackable.SetMaxHpCinematic(65);
                    Ant1.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint));
                     Ant1.attackable.ClearInvul();
        
        // Third scorpion: the largest one, at 0.7 scale with 100 HP.
        Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1, false);
                    Ant2.SetScale(0.7f);
                    Ant2.attackable.SetInvul();
                    Ant2.attackable.SetMaxHpCinematic(100);
                    Ant2.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint));
                     Ant2.attackable.ClearInvul();
        
        // The last scorpion of the wave. Once it has cleared invulnerability at Antpoint, the
        // coroutine ends.
        Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1, false);
                    Ant3.SetScale(0.65f);
                    Ant3.attackable.SetInvul();
                    Ant3.attackable.SetMaxHpCinematic(85);
                    Ant3.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint));
                     Ant3.attackable.ClearInvul();
    }
    /// <summary>
    /// Same four-scorpion chain as AntWave, but from SpawnPoint2, with Antpoint1 as the checkpoint.
    /// </summary>
    IEnumerator AntWave2()
    {
        Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2, false);
                    Ant.SetScale(0.55f);
                    Ant.attackable.SetInvul();
                    Ant.attackable.SetMaxHpCinematic(50);
                    Ant.SetTargetNode(HeroSpawn);
                    // The Antpoint1 arrival gates the next spawn, and invulnerability is lifted
                    // right after.
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint1));
                     Ant.attackable.ClearInvul();
        
        Monster Ant1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2, false);
                    Ant1.SetScale(0.6f);
                    Ant1.attackable.SetInvul();
                    Ant1.attackable.SetMaxHpCinematic(65);
                    Ant1.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint1));
                     Ant1.attackable.ClearInvul();
        
        Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2, false);
                    Ant2.SetScale(0.7f);
                    Ant2.attackable.SetInvul();
                    Ant2.attackable.SetMaxHpCinematic(100);
                    Ant2.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint1));
                     Ant2.attackable.ClearInvul();
        
        Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2, false);
                    Ant3.SetScale(0.65f);
                    Ant3.attackable.SetInvul();
                    Ant3.attackable.SetMaxHpCinematic(85);
                    Ant3.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint1));
                     Ant3.attackable.ClearInvul();
    }
    /// <summary>
    /// Same four-scorpion chain, here from SpawnPoint3 with Antpoint2 as the checkpoint.
    /// </summary>
    IEnumerator AntWave3()
    {
        Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3, false);
                    Ant.SetScale(0.55f);
                    Ant.attackable.SetInvul();
                    Ant.attackable.SetMaxHpCinematic(50);
                    Ant.SetTargetNode(HeroSpawn);
                    // Nothing comes from SpawnPoint3 again until this scorpion reaches Antpoint2.
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint2));
                     Ant.attackable.ClearInvul();
        
        Monster Ant1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3, false);
                    Ant1.SetScale(0.6f);
                    Ant1.attackable.SetInvul();
                    Ant1.attackable.SetMaxHpCinematic(65);
                    Ant1.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint2));
                     Ant1.attackable.ClearInvul();
        
        Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3, false);
                    Ant2.SetScale(0.7f);
                    Ant2.attackable.SetInvul();
                    Ant2.attackable.SetMaxHpCinematic(100);
                    Ant2.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint2));
                     Ant2.attackable.ClearInvul();
        
        Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3, false);
                    Ant3.SetScale(0.65f);
                    Ant3.attackable.SetInvul();
                    Ant3.attackable.SetMaxHpCinematic(85);
                    Ant3.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint2));
                     Ant3.attackable.ClearInvul();
    }
    /// <summary>
    /// Same chain from SpawnPoint4 through Antpoint3, the last of the four waves released at
    /// MeetingPoint.
    /// </summary>
    IEnumerator AntWave4()
    {
        Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4, false);
                    Ant.SetScale(0.55f);
                    Ant.attackable.SetInvul();
                    Ant.attackable.SetMaxHpCinematic(50);
                    Ant.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint3));
                     Ant.attackable.ClearInvul();
        
        Monster Ant1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4, false);
                    Ant1.SetScale(0.6f);
                    Ant1.attackable.SetInvul();
                    Ant1.attackable.SetMaxHpCinematic(65);
                    Ant1.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint3));
                     Ant1.attackable.ClearInvul();
        
        Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4, false);
                    Ant2.SetScale(0.7f);
                    Ant2.attackable.SetInvul();
                    Ant2.attackable.SetMaxHpCinematic(100);
                    Ant2.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint3));
                     Ant2.attackable.ClearInvul();
        
        Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4, false);
                    Ant3.SetScale(0.65f);
                    Ant3.attackable.SetInvul();
                    Ant3.attackable.SetMaxHpCinematic(85);
                    Ant3.SetTargetNode(HeroSpawn);
                    // Once this last scorpion arrives and becomes damageable, no more scorpions
                    // come from SpawnPoint4.
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint3));
                     Ant3.attackable.ClearInvul();
    }

    /// <summary>
    /// First of the waves released at MeetingPoint1: four scorpions from AntSpawn, each gated on
    /// reaching AntWait.
    /// </summary>
    IEnumerator AntWave5()
    {
        Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn, false);
                    Ant.SetScale(0.55f);
                    Ant.attackable.SetInvul();
                    Ant.attackable.SetMaxHpCinematic(50);
                    Ant.SetTargetNode(HeroSpawn);
                    // Each scorpion in this wave is still sent toward HeroSpawn, not toward
                    // MeetingPoint1, and AntWait only marks where invulnerability ends.
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant, AntWait));
                     Ant.attackable.ClearInvul();
        
        Monster Ant1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn, false);
                    Ant1.SetScale(0.6f);
                    Ant1.attackable.SetInvul();
                    Ant1.attackable.SetMaxHpCinematic(65);
                    Ant1.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, AntWait));
                     Ant1.attackable.ClearInvul();
        
        Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn, false);
                    Ant2.SetScale(0.7f);
                    Ant2.attackable.SetInvul();
                    Ant2.attackable.SetMaxHpCinematic(100);
                    Ant2.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, AntWait));
                     Ant2.attackable.ClearInvul();
        
        Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn, false);
                    Ant3.SetScale(0.65f);
                    Ant3.attackable.SetInvul();
                    Ant3.attackable.SetMaxHpCinematic(85);
                    Ant3.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, AntWait));
                     Ant3.attackable.ClearInvul();
    }
    /// <summary>
    /// Same chain from AntSpawn1 through AntWait1.
    /// </summary>
    IEnumerator AntWave6()
    {
        Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn1, false);
                    Ant.SetScale(0.55f);
                    Ant.attackable.SetInvul();
                    Ant.attackable.SetMaxHpCinematic(50);
                    Ant.SetTargetNode(HeroSpawn);
                    // The next scorpion from AntSpawn1 waits for this one to reach AntWait1.
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant, AntWait1));
                     Ant.attackable.ClearInvul();
        
        
        Monster Ant1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn1, false);
                    Ant1.SetScale(0.6f);
                    Ant1.attackable.SetInvul();
                    Ant1.attackable.SetMaxHpCinematic(65);
                    Ant1.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, AntWait1));
                     Ant1.attackable.ClearInvul();
        
        
        Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn1, false);
                    Ant2.SetScale(0.7f);
                    Ant2.attackable.SetInvul();
                    Ant2.attackable.SetMaxHpCinematic(100);
                    Ant2.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, AntWait1));
                     Ant2.attackable.ClearInvul();
        
        
        Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn1, false);
                    Ant3.SetScale(0.65f);
                    Ant3.attackable.SetInvul();
                    Ant3.attackable.SetMaxHpCinematic(85);
                    Ant3.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, AntWait1));
                     Ant3.attackable.ClearInvul();
    }
    /// <summary>
    /// Same chain from AntSpawn2 through AntWait2.
    /// </summary>
    IEnumerator AntWave7()
    {
        Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn2, false);
                    Ant.SetScale(0.55f);
                    Ant.attackable.SetInvul();
                    Ant.attackable.SetMaxHpCinematic(50);
                    Ant.SetTargetNode(HeroSpawn);
                    // Invulnerability lasts until AntWait2 is reached, and this arrival also
                    // releases the next spawn.
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant, AntWait2));
                     Ant.attackable.ClearInvul();
        
        
        Monster Ant1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn2, false);
                    Ant1.SetScale(0.6f);
                    Ant1.attackable.SetInvul();
                    Ant1.attackable.SetMaxHpCinematic(65);
                    Ant1.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, AntWait2));
                     Ant1.attackable.ClearInvul();
        
        
        Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn2, false);
                    Ant2.SetScale(0.7f);
                    Ant2.attackable.SetInvul();
                    Ant2.attackable.SetMaxHpCinematic(100);
                    Ant2.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, AntWait2));
                     Ant2.attackable.ClearInvul();
        
        
        Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn2, false);
                    Ant3.SetScale(0.65f);
                    Ant3.attackable.SetInvul();
                    Ant3.attackable.SetMaxHpCinematic(85);
                    Ant3.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, AntWait2));
                     Ant3.attackable.ClearInvul();
    }
    /// <summary>
    /// Same chain from AntSpawn3 through AntWait3, the last wave this scenario starts.
    /// </summary>
    IEnumerator AntWave8()
    {
        Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn3, false);
                    Ant.SetScale(0.55f);
                    Ant.attackable.SetInvul();
                    Ant.attackable.SetMaxHpCinematic(50);
                    Ant.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant, AntWait3));
                     Ant.attackable.ClearInvul();
        
        
        Monster Ant1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn3, false);
                    Ant1.SetScale(0.6f);
                    Ant1.attackable.SetInvul();
                    Ant1.attackable.SetMaxHpCinematic(65);
                    Ant1.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, AntWait3));
                     Ant1.attackable.ClearInvul();
        
        
        Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn3, false);
                    Ant2.SetScale(0.7f);
                    Ant2.attackable.SetInvul();
                    Ant2.attackable.SetMaxHpCinematic(100);
                    Ant2.SetTargetNode(HeroSpawn);
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, AntWait3));
                     Ant2.attackable.ClearInvul();
        
        
        Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn3, false);
                    Ant3.SetScale(0.65f);
                    Ant3.attackable.SetInvul();
                    Ant3.attackable.SetMaxHpCinematic(85);
                    Ant3.SetTargetNode(HeroSpawn);
                    // When this last scorpion reaches AntWait3 and loses invulnerability, no
                    // scenario coroutine here spawns anything else.
                    yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, AntWait3));
                     Ant3.attackable.ClearInvul();
    }
}
