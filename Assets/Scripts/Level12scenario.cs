/*
 * Runs a mission with two routes to victory: surviving a countdown or meeting the default win
 * condition. Whichever finishes first starts one shared outro. At start the hero spawns, archer
 * units are placed at each Archers node, and the intro, lose and win coroutines begin in parallel.
 * The intro stages an invulnerable, AI-less neutral soldier that faces a hidden neutral unit, and
 * walks the hero up to it. After dialog, it sends the soldier off and starts the countdown. The
 * soldier field links the intro to the outro, where the soldier follows the hero and drops
 * crystals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Level12scenario : NativeScenario
{
    public Node HeroSpawn;

    public Node MeetingPoint;

    public Node SoldierSpawn;

    public Node Soldierlooking;

    public Node MeetingPoint1;

    public Node MeetingPoint2;

    public List<Node> Archers;

    public Node MonsterSpawn;

    public Node MonsterSpawn1;

    public Node MonsterSpawn2;

    public Node MonsterSpawn3;

    public Node MonsterSpawn4;

    public Node MonsterSpawn5;

    public Node MonsterSpawn6;

    public Node MonsterSpawn7;

    public Node MonsterSpawn8;

    public Node MonsterSpawn9;

    public Node MonsterSpawn10;

    public Node MonsterSpawn11;

    public Node MonsterSpawn12;

    public Node MonsterSpawn13;

    public Node MonsterSpawn14;

    public AudioClip helloSound;

    /// <summary>
    /// Set by MainScenario and used again by WinCondition2, so the outro relies on the intro having
    /// spawned it.
    /// </summary>
    Monster soldier;

    /// <summary>
    /// Win1 is set when the countdown ends and Win2 when the default win condition is met. Each
    /// path checks the other's flag so that WinCondition2 starts only once.
    /// </summary>
    bool Win1;
    bool Win2;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        ArcherTowers();
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
        // The soldier gets a 100000 max HP, invulnerability, a hidden health bar, no AI and no
        // movement, so it stays a scene actor that fighting cannot remove.
        soldier = Spawn(MonsterKind.Hammer, Player.Neutral, SoldierSpawn);
        soldier.attackable.SetMaxHpCinematic(100000);
        soldier.ai.Disable();
        soldier.healthBar.visible = false;
        soldier.attackable.SetInvul();
        soldier.StopMove();
        var SoldierLookingAt = Spawn(MonsterKind.RevoGirl, Player.Neutral, Soldierlooking);
        SoldierLookingAt.attackable.SetMaxHpCinematic(100000);
        SoldierLookingAt.ai.Disable();
        SoldierLookingAt.healthBar.visible = false;
        SoldierLookingAt.attackable.SetInvul();
        // This unit is hidden and only gives the soldier something to face until the hero arrives.
        SoldierLookingAt.attackable.HideForced();
        soldier.StartLookAtTarget(SoldierLookingAt.attackable);
        yield return new WaitForSeconds(1.5f);
        // Walks the hero right one frame at a time until it is within 4 units of the soldier, or
        // until the hero is destroyed.
        while (hero != null && Vector3.Distance(hero.transform.position, soldier.transform.position) > 4)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        yield return StartCoroutine(WaitForHeroAppearsAt(MonsterSpawn, 6));
        yield return new WaitForSeconds(1);
        hero.StartLookAtTarget(soldier.attackable);
        soldier.StartLookAtTarget(hero.attackable);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_12_in_01_vince", 2f, null, "start"),
            new DialogConfig(soldier, "hum_mis_12_in_02_since", 1.5f, null, "start")));
        // After the first exchange the soldier is sent toward the Soldierlooking node.
        soldier.SetTargetNode(Soldierlooking);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_12_in_03_vince", 2.5f, null, "start")));
        yield return new WaitForSeconds(1);
        The.ui.SetCinematicMode(false);
        // Started by name so that WinCondition can stop it with StopCoroutine("Timer"). In Unity,
        // a string stop only reaches coroutines started with the string overload.
        StartCoroutine("Timer");
        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.MastadontBoss, 8));
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_12_ig_01_vince", 4f, null, "mid"));
        yield return ShowDialog(new DialogConfig(soldier, "hum_mis_12_ig_02_since", 3f, null, "mid"));        
    }

    IEnumerator Timer()
    {
        // The Timer is built from 275 + 4 = 279. The goal text refreshes once per loop pass, which
        // is once a second.
        var timer = new Timer(275 + 4);
        while (!timer.IsEnded())
        {
            The.ui.SetInstantGoal("hum_mis_12_goa_01", timer.LeftString());
            yield return new WaitForSeconds(1f);
        }
        // Countdown ended. The outro starts only if the default win path has not already started
        // it.
        PreWin();
        Win1 = true;
        if (!Win2)
        {
            StartCoroutine(WinCondition2());
        }
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();
        Win2 = true;
        // If the default win comes first, it starts the outro and stops the countdown, so Timer
        // never reaches its own win branch.
        if (!Win1)
        {
            StartCoroutine(WinCondition2());
            StopCoroutine("Timer");
        }
    }

    IEnumerator WinCondition2()
    {
        The.ui.ClearGoal();
        // The outro is skipped if the hero or the local player's main building is no longer alive.
        if (!Monster.IsAlive(hero) || !Building.IsAlive(The.Players.Local.Main)) yield break;
        The.ui.SetCinematicMode(true);
        // The two loops leave the hero about 28 units from HeroSpawn. The first moves it left
        // while it is farther than 28 away, and the second moves it right while it is nearer than
        // 28.
        while (hero != null && Vector3.Distance(hero.transform.position, HeroSpawn.transform.position) > 28)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
            yield return null;
        }
        The.ui.CameraFollow(soldier.transform, 6, 0f);
        The.ui.LockCamera();
        while (hero != null && Vector3.Distance(hero.transform.position, HeroSpawn.transform.position) < 28)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        soldier.Follow(hero.graphTraveler, 3f);
        MoveAllMonstersToLeft();
        yield return ShowDialog(new DialogConfig(soldier, "hum_mis_12_ou_01_since", 3.5f, null, "time"));        
        // Drops 20 * 100 = 2000 crystal resource at the soldier's graph position.
        The.gameLogic.DropResource(ResourceType.Crystal, 20 * 100, soldier.graphTraveler.graphPosition, 8);
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_12_ou_02_vince", 3f, null, "time"));
        yield return new WaitForSeconds(1.5f);
        Win();
    }
    /// <summary>
    /// Spawns two ElfArchers for the computer ally at each node in Archers. For example, three
    /// nodes give six archers, and an empty list gives none. Each is set to fly, scaled to 0.8, and
    /// given simple AI with movement disallowed before that AI is enabled.
    /// </summary>
    void ArcherTowers()
    {
        foreach (var archer in Archers)
        {
            for (int i = 0; i < 2; i++)
            {
                var archer1 = Spawn(MonsterKind.ElfArcher, Player.ComputerAlly, archer);
                archer1.attackable.SetFlying();
                archer1.SetScale(0.8f);
                archer1.SetSimpleAi();
                archer1.ai.AllowMove = false;                
                archer1.ai.Enable();
            }
        }
    }

}
