/*
 * Runs a scripted mission: the hero is spawned, then three coroutines run side by side: the intro,
 * a win watcher and a lose watcher. None of them waits for the others. The intro locks the camera
 * on the human main building and walks the hero right. It then spawns five human squads one after
 * another, and after each spawn a unit of that squad's kind speaks a line. Control goes back to
 * the player before two in-game lines. Each squad coroutine spawns units that follow the hero's
 * graphTraveler. The win path plays an outro before calling Win, and the lose path waits three
 * seconds before calling Lose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Level11scenario : NativeScenario
{
    public Node HeroSpawn;

    public Node MeetingPoint;

    public Node MeetingPoint1;

    public Node MeetingPoint2;

    public Node MonsterSpawn;

    public Node MonsterSpawn1;

    public Node MonsterSpawn2;

    public AudioClip helloSound;

    /// <summary>
    /// The hero is spawned before any coroutine starts because the intro and every squad coroutine
    /// read hero.
    /// </summary>
    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(WinCondition());
        StartCoroutine(LoseCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
        var HumanMain = The.gameLogic.FindAnyBuilding(Player.Human, BuildingRole.Main);
        // The camera follows the main building's transform and is locked, so the player cannot
        // move it during the opening cinematic.
        The.ui.CameraFollow(HumanMain.transform, 30f, 0f);
        The.ui.LockCamera();
        yield return new WaitForSeconds(1.5f);
        // The coroutine resumes only once what ShowDialog returns has finished, so each line plays
        // after the previous step ends.
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_11_in_01_vince", 3f, null, "start"));
        // Drives the hero right one frame per pass until it is at least 12 units from the main
        // building. For example, a hero starting 5 units away keeps moving until the distance
        // reaches 12. The null check ends the loop if the hero object is destroyed.
        while (hero != null && Vector3.Distance(hero.transform.position, HumanMain.transform.position) < 12)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        // Each squad is started without being yielded on. The 0.5 s wait lets its spawn happen
        // before FindAnyMonster looks for a unit of that kind to act as speaker.
        StartCoroutine(GirlSquad1());
        yield return new WaitForSeconds(0.5f);
        // Any human unit of the just-spawned kind is used as the speaker.
        var SL1 = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.RevoGirl);
        yield return ShowDialog(new DialogConfig(SL1, "hum_mis_11_in_02_squad", 1.5f, null, "start"));
        StartCoroutine(HammerSquad1());
        yield return new WaitForSeconds(0.5f);
        var SL2 = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.Hammer);
        yield return ShowDialog(new DialogConfig(SL2, "hum_mis_11_in_03_squad", 1.5f, null, "start"));
        StartCoroutine(SawSquad1());
        yield return new WaitForSeconds(0.5f);
        var SL3 = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.SawMachine);
        yield return ShowDialog(new DialogConfig(SL3, "hum_mis_11_in_04_squad", 1.5f, null, "start"));
        StartCoroutine(CopterSquad1());
        yield return new WaitForSeconds(0.5f);
        var SL4 = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.SteamoCopter);
        yield return new WaitForSeconds(0.5f);
        yield return ShowDialog(new DialogConfig(SL4, "hum_mis_11_in_05_squad", 1.5f, null, "start"));
        StartCoroutine(TankSquad1());
        yield return new WaitForSeconds(0.5f);
        var SL5 = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.SteamTank);
        // The camera has to be unlocked before it can be retargeted to a tank and locked again.
        The.ui.UnlockCamera();
        The.ui.CameraFollow(SL5.transform, 30f, 0f);
        The.ui.LockCamera();
        yield return ShowDialog(new DialogConfig(SL5, "hum_mis_11_in_06_squad", 1.5f, null, "start"));
        yield return new WaitForSeconds(0.5f);
        // Cinematic mode and the camera lock are released before the last two lines, so these play
        // while the player has control.
        The.ui.SetCinematicMode(false);
        The.ui.UnlockCamera();


        yield return ShowDialog(new DialogConfig(hero, "hum_mis_11_ig_01_vince", 3.5f, null, "start"));
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_11_ig_02_vince", 4f, null, "start"));

    }

    /// <summary>
    /// Spawns eight units. Their second Follow argument alternates 2, 1, 2, 1…, so four units get
    /// each value.
    /// </summary>
    IEnumerator GirlSquad1()
    {
        // A zero-second wait still pushes the spawning to a later frame instead of running it
        // inside the StartCoroutine call.
        yield return new WaitForSeconds(0f);
        var Girl1 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl1.Follow(hero.graphTraveler, 2);
        var Girl2 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl2.Follow(hero.graphTraveler, 1);
        var Girl3 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl3.Follow(hero.graphTraveler, 2);
        var Girl4 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl4.Follow(hero.graphTraveler, 1);
        var Girl5 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl5.Follow(hero.graphTraveler, 2);
        var Girl6 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl6.Follow(hero.graphTraveler, 1);
        var Girl7 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl7.Follow(hero.graphTraveler, 2);
        var Girl8 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl8.Follow(hero.graphTraveler, 1);
    }

    /// <summary>
    /// Spawns five units whose Follow arguments run 2 through 6, one value each.
    /// </summary>
    IEnumerator HammerSquad1()
    {
        yield return new WaitForSeconds(0f);
        var Hammer1 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer1.Follow(hero.graphTraveler, 2);
        var Hammer2 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer2.Follow(hero.graphTraveler, 3);
        var Hammer3 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer3.Follow(hero.graphTraveler, 4);
        var Hammer4 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer4.Follow(hero.graphTraveler, 5);
        var Hammer5 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer5.Follow(hero.graphTraveler, 6);
    }

    /// <summary>
    /// Spawns two units with Follow arguments 2 and 4.
    /// </summary>
    IEnumerator SawSquad1()
    {
        yield return new WaitForSeconds(0f);
        var Saw1 = Spawn(MonsterKind.SawMachine, Player.Human);
        Saw1.Follow(hero.graphTraveler, 2);
        var Saw2 = Spawn(MonsterKind.SawMachine, Player.Human);
        Saw2.Follow(hero.graphTraveler, 4);
    }

    /// <summary>
    /// Spawns two units with Follow arguments 6 and 3.
    /// </summary>
    IEnumerator CopterSquad1()
    {
        yield return new WaitForSeconds(0f);
        var Copter1 = Spawn(MonsterKind.SteamoCopter, Player.Human);
        Copter1.Follow(hero.graphTraveler, 6);
        var Copter2 = Spawn(MonsterKind.SteamoCopter, Player.Human);
        Copter2.Follow(hero.graphTraveler, 3);
    }


    /// <summary>
    /// Spawns two units with Follow arguments 3 and 6.
    /// </summary>
    IEnumerator TankSquad1()
    {
        yield return new WaitForSeconds(0f);
        var Tank1 = Spawn(MonsterKind.SteamTank, Player.Human);
        Tank1.Follow(hero.graphTraveler, 3);
        var Tank2 = Spawn(MonsterKind.SteamTank, Player.Human);
        Tank2.Follow(hero.graphTraveler, 6);
    }
    /// <summary>
    /// Waits for the default lose check to finish, then shows the cinematic frame for 3 s before
    /// Lose.
    /// </summary>
    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    /// <summary>
    /// Runs once the default win check completes. PreWin comes first, then resources are collected
    /// and all monsters are moved right before the outro lines. The goal text is cleared just
    /// before Win.
    /// </summary>
    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();
        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_11_ou_01_vince", 2f, null, "end"),
            new DialogConfig(hero, "hum_mis_11_ou_02_vince", 2.5f, null, "end")));
        The.ui.ClearGoal();
        Win();
    }
}
