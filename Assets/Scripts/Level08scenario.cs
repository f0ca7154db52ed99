/*
 * Runs a scripted level in which four coroutines start in the same frame: the intro and goal, the
 * win watcher, the lose watcher and the spawning of three enemy groups. MastaCreeps spawns each
 * group as one leader with three followers that follow it, passing the values 3, 1 and 5. None of
 * these coroutines waits on another.
 */
using System.Collections;
using UnityEngine;

internal class Level08scenario : Tutorial
{
	public Slot NatureMain;
	public Node HeroSpawn;
	public Node SpawnPoint;
	public Node SpawnPoint2;
	public Node SpawnPoint3;
	public Node SpawnPoint4;
	public Node SpawnPoint5;
	public Node MastaSpawn1;
	public Node MastaSpawn2;
	public Node MastaSpawn3;
	public Node MastaSpawn4;
	public Node MastaSpawn5;
	public Node MastaSpawn6;

	public AudioClip helloSound;
	public AudioClip DragonCall;

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		// All four coroutines start together, so the enemy groups exist before the intro dialog
		// has finished.
		StartCoroutine(MainScenario());
		StartCoroutine(WinCondition());
		StartCoroutine(LoseCondition1());
		StartCoroutine(MastaCreeps());
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true, false);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f,
		                                            new DialogConfig(NativeScenario.hero, "hum_mis_08_in_01_vince", 4, null, "start")));
		yield return new WaitForSeconds(0.5f);
		The.ui.SetCinematicMode(false, false);
		The.ui.SetGoal("tut_step_07R_goa_02");
		// Two more archers appear only after the intro ends and control returns to the player.
		Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint4, true);
		Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint5, true);
		yield return new WaitForSeconds(65);
		// After 65 seconds of play, the tier-upgrade tutorial starts.
		StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));
	}

	private IEnumerator LoseCondition1()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		The.ui.SetCinematicMode(true, false);
		The.ui.ClearGoal();
		yield return new WaitForSeconds(3);
		Lose();
	}

	private IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();
		PreWin();
		The.ui.SetCinematicMode(true, false);
		// When the level is won, all resources are collected and the goal is cleared before the
		// closing dialog.
		GameLogic.CollectAllResources();
		The.ui.ClearGoal();
		MoveAllMonstersToRight();
		yield return new WaitForSeconds(1.5f);
		yield return ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_08_ou_01_vince", 3.5f));
		yield return new WaitForSeconds(2);
		Win();
	}

	private IEnumerator MastaCreeps()
	{
		// Three groups, each built from one leader and three followers of mixed kinds.
		Monster Masta1 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MastaSpawn1, true);
		Monster MastaS1 = Spawn(MonsterKind.Eagle, Player.Computer, MastaSpawn2);
		Monster MastaS2 = Spawn(MonsterKind.ElfArcher, Player.Computer, MastaSpawn2);
		Monster MastaS3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MastaSpawn2);
		MastaS1.Follow(Masta1.graphTraveler, 3);
		MastaS2.Follow(Masta1.graphTraveler, 1);
		MastaS3.Follow(Masta1.graphTraveler, 5);
		Monster Masta2 = Spawn(MonsterKind.Scorpion, Player.Computer, MastaSpawn2, true);
		Monster MastaS4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MastaSpawn3);
		Monster MastaS5 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MastaSpawn5);
		Monster MastaS6 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MastaSpawn5);
		MastaS4.Follow(Masta2.graphTraveler, 3);
		MastaS5.Follow(Masta2.graphTraveler, 1);
		MastaS6.Follow(Masta2.graphTraveler, 5);
		Monster Masta3 = Spawn(MonsterKind.EntSmall, Player.Computer, MastaSpawn4, true);
		Monster MastaS7 = Spawn(MonsterKind.MastadontSmall, Player.Computer, MastaSpawn5);
		Monster MastaS8 = Spawn(MonsterKind.MastadontSmall, Player.Computer, MastaSpawn6);
		Monster MastaS9 = Spawn(MonsterKind.MastadontSmall, Player.Computer, MastaSpawn6);
		MastaS7.Follow(Masta3.graphTraveler, 3);
		MastaS8.Follow(Masta3.graphTraveler, 1);
		MastaS9.Follow(Masta3.graphTraveler, 5);
		// Everything is spawned on the first step; the coroutine ends at once.
		yield break;
	}
}
