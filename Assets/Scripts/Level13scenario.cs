/*
 * Runs a short mission: the hero spawns, then the intro, the creep placement, the lose watcher and
 * the win watcher all start at once. The intro shows one line in cinematic mode, then hands
 * control back and sets the goal text. Creep1 places one large and four small computer-owned Ents
 * at fixed nodes. Win plays an outro line after moving monsters right. Lose follows three seconds
 * after the default lose condition completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Level13scenario : NativeScenario
{
    public Node HeroSpawn;

    public Node CreepP1;

    public Node CreepP2;

    public Node CreepP3;

    public Node CreepP4;

    public Node CreepP5;

    public Node MeetingPoint;
    public Node MeetingPoint1;

    public Node MeetingPoint2;

    public Node MonsterSpawn;

    public Node MonsterSpawn1;

    public Node MonsterSpawn2;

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
            new DialogConfig(hero, "hum_mis_13_in_01_vince", 2.5f, null, "start")));
        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    /// <summary>
    /// Unlike the win path, this waits 3 s without switching to cinematic mode before Lose.
    /// </summary>
    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();
        The.ui.SetCinematicMode(true);
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_13_ou_01_vince", 1.5f, null, "end")));
        yield return new WaitForSeconds(2f);
        Win();
    }

    /// <summary>
    /// Has no yield before its yield break, so every spawn happens inside the StartCoroutine call.
    /// Two of the small Ents are set to look at the large one.
    /// </summary>
    IEnumerator Creep1()
    {
        Spawn(MonsterKind.EntSmall, Player.Computer, CreepP1);
        Spawn(MonsterKind.EntSmall, Player.Computer, CreepP2);
        var CR = Spawn(MonsterKind.Ent, Player.Computer, CreepP4);
        var CR1 = Spawn(MonsterKind.EntSmall, Player.Computer, CreepP3);
        var CR2 = Spawn(MonsterKind.EntSmall, Player.Computer, CreepP5);
        CR1.StartLookAtTarget(CR.attackable);
        CR2.StartLookAtTarget(CR.attackable);
        yield break;
    }
}
