/*
 * Runs level 17 with three parallel coroutines: an intro dialog that sets the goal, a default lose
 * check that calls Lose 3 s after it triggers, and a default win check that ends with a closing
 * dialog.
 */
using System.Collections;
using UnityEngine;

class Level17scenario : NativeScenario
{
	public Node HeroSpawn;

	public Node MeetingPoint;

	public Node MeetingPoint1;

	public Node MeetingPoint2;

	public Node MonsterSpawn;

	public Node MonsterSpawn1;

	public Node MonsterSpawn2;

	public AudioClip helloSound;

	private Monster MegaCannon;

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(start: true);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_17_in_01_vince", 2f, null, "start"), new DialogConfig(hero, "hum_mis_17_in_02_vince", 1.5f, null, "start")));
		yield return new WaitForSeconds(1.5f);
		The.ui.SetCinematicMode(start: false);
		The.ui.SetGoal("tut_step_07R_goa_02");
	}

	private IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		yield return new WaitForSeconds(3f);
		Lose();
	}

	private IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();
		PreWin();
		MoveAllMonstersToRight();
		The.ui.SetCinematicMode(start: true);
		// Resources are collected and the monsters are sent right before the closing dialog, which
		// starts 1.5 s later. The goal is cleared just before Win is called.
		GameLogic.CollectAllResources();
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_17_ou_01_vince", 2.5f, null, "end")));
		yield return new WaitForSeconds(1.5f);
		The.ui.ClearGoal();
		Win();
	}
}
