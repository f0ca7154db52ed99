/*
 * Runs a short mission: the hero spawns, then the intro, a creep placement step, and the lose and
 * win watchers all start at once. The intro plays one line in cinematic mode, then releases
 * control and sets the goal text. Creep1 places two computer-owned large eagles and eight small
 * ones at ten fixed nodes, all in the first frame. When the default win condition completes,
 * PreWin runs, monsters are moved right and two outro lines play before Win. When the default lose
 * condition completes, Lose follows after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Level14scenario : NativeScenario
{
    public Node HeroSpawn;


    public Node MeetingPoint;

    public Node MeetingPoint1;

    public Node MeetingPoint2;

    public Node MonsterSpawn;

    public Node MonsterSpawn1;

    public Node MonsterSpawn2;

    /// <summary>
    /// The eagle nodes form two groups: EagleBig1 with three small nodes and EagleBig2 with five.
    /// Creep1 reads each of them once.
    /// </summary>
    public Node EagleBig1;
    public Node EagleSmall1;
    public Node EagleSmall2;
    public Node EagleSmall3;


    public Node EagleBig2;
    public Node EagleSmall4;
    public Node EagleSmall5;
    public Node EagleSmall6;
    public Node EagleSmall7;
    public Node EagleSmall8;


    public AudioClip helloSound;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(Creep1());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_14_in_01_vince", 3.5f, null, "start")));
        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        // Yields on the default check directly. The steps below run only after it completes.
        yield return DefaultWinCondition();
        PreWin();
        The.ui.SetCinematicMode(true);
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_14_ou_01_vince", 1.5f, null, "end"),
            new DialogConfig(hero, "hum_mis_14_ou_02_vince", 2.5f, null, "end")));
        yield return new WaitForSeconds(1.5f);
        Win();
    }

    /// <summary>
    /// The spawns run inside the StartCoroutine call because nothing is yielded before yield break.
    /// The order is one large eagle, then its small ones, for each group.
    /// </summary>
    IEnumerator Creep1()
    {
        Spawn(MonsterKind.Eagle, Player.Computer, EagleBig1);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall1);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall2);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall3);
        Spawn(MonsterKind.Eagle, Player.Computer, EagleBig2);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall4);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall5);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall6);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall7);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall8);
        yield break;
    }
}
