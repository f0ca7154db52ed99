/*
 * Runs mission 23: Atara appears briefly, talks, walks off and is destroyed. Then the enemy group
 * spawns and a slow allied saw-machine crystal travels to MeetingPoint1. SawCrystalDeath adds a
 * second defeat path beside LoseCondition: the mission is lost if the crystal's HP drops below 3%.
 * WinCondition pushes monsters right, walks the hero to MeetingPoint and closes with one hero
 * line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class Level23scenario : NativeScenario
{
	public AudioClip helloSound;

	public Node HeroSpawn;

	public Node MeetingPoint;

	public Node MeetingPoint1;

	public Node MeetingPoint2;

	public Node MonsterSpawn;

	public Node MonsterSpawn1;

	public Node MonsterSpawn2;

	public Node MonsterSpawn3;

	public Node Spawn1;

	public Node Spawn2;

	public Node Spawn3;

	private Monster Atara1;

	/// <summary>
	/// Shared by SawCrystal and SawCrystalDeath. It must be assigned before SawCrystalDeath starts,
	/// because that coroutine reads it on its first step.
	/// </summary>
	private Monster SawCrystal1;

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);

		StartCoroutine(MainScenario());

		StartCoroutine(LoseCondition());

		StartCoroutine(WinCondition());
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true, false);

		// This Atara exists only for the intro. She is destroyed after the hero's two lines.
		Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, MeetingPoint2, true);
		Atara1.attackable.SetMaxHpCinematic(2500f);
		Atara1.attackable.AutoHealSpeed = 50f;
		Atara1.graphTraveler.SetSpeed(3.5f);

		yield return new WaitForSeconds(1f);

		Atara1.StartLookAtTarget(hero.attackable);
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new[]
		{
			new DialogConfig(Atara1, "hum_mis_23_in_01_atara", 2.5f, null, "start")
		}));

		Atara1.SetTargetNode(MeetingPoint1);

		yield return StartCoroutine(ShowDialogsList(0.5f, new[]
		{
			new DialogConfig(hero, "hum_mis_23_in_02_vince", 2f, null, "start"),
			new DialogConfig(hero, "hum_mis_23_in_03_vince", 3.5f, null, "start")
		}));

		Atara1.Destroy();

		yield return new WaitForSeconds(1f);

		The.ui.SetCinematicMode(false, false);
		The.ui.SetGoal("hum_mis_23_ig_01_goa");
		
		StartCoroutine(Creep1());

		StartCoroutine(SawCrystal());
	}

	private IEnumerator SawCrystal()
	{
		SawCrystal1 = Spawn(MonsterKind.SawMachineCrystal, Player.HumanAlly, null, false);
		SawCrystal1.SpellContainer.AllowNextSpell = false;
		SawCrystal1.graphTraveler.SetSpeed(.5f);
		SawCrystal1.SetTargetNode(MeetingPoint1);
		// The watcher starts before the travel wait, so the crystal is guarded both on the way and
		// after it arrives.
		StartCoroutine(SawCrystalDeath());

		yield return StartCoroutine(WaitForUnitAppearsAt(SawCrystal1, MeetingPoint1));

		// On arrival the crystal is parked: invulnerable, self-healing, health bar hidden, stopped
		// and with AI off. The goal is cleared while the hero comments.
		SawCrystal1.attackable.SetInvul();
		SawCrystal1.attackable.AutoHealSpeed = 50f;
		SawCrystal1.healthBar.visible = false;
		SawCrystal1.StopMove();
		SawCrystal1.ai.Disable();
		The.ui.SetGoal(string.Empty);

		yield return ShowDialog(new DialogConfig(hero, "hum_mis_23_ig_01_vince", 2.5f, null, "crystal"), false);
		yield return ShowDialog(new DialogConfig(hero, "hum_mis_23_ig_02_vince", 3.5f, null, "crystal"), false);
		yield return new WaitForSeconds(0.5f);

		The.ui.SetGoal("tut_step_07R_goa_02");
	}

	private IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		yield return new WaitForSeconds(3f);
		Lose();
	}

	private IEnumerator SawCrystalDeath()
	{
		// The threshold is 3% of the crystal's maximum HP. SawCrystalDeath then plays a short
		// camera and death sequence before calling Lose, independent of LoseCondition.
		yield return StartCoroutine(WaitForUnitHpLessPercent(SawCrystal1.attackable, 0.03f));

		The.ui.SetCinematicMode(true, false);
		SawCrystal1.StopMove();
		SawCrystal1.ai.Disable();
		The.ui.CameraFollow(SawCrystal1.transform, 30f);

		yield return new WaitForSeconds(1.5f);

		SawCrystal1.animator.Death = true;

		The.ui.SetGoal("los_goa_01");

		yield return new WaitForSeconds(2f);

		Lose();
	}

	private IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();

		PreWin();

		// Unlike missions 21 and 22, monsters are pushed right here.
		MoveAllMonstersToRight();

		The.ui.SetCinematicMode(true, false);

		GameLogic.CollectAllResources();

		yield return new WaitForSeconds(1.5f);

		// Moves the hero right one frame at a time until within 5 units of MeetingPoint, stopping
		// if hero is null.
		while (hero != null && Vector3.Distance(hero.transform.position, MeetingPoint.transform.position) > 5f)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		yield return StartCoroutine(ShowDialogsList(0.5f, new[]
		{
			new DialogConfig(hero, "hum_mis_23_ou_01_vince", 3f, null, "start")
		}));

		yield return new WaitForSeconds(1f);
		
		Win();
	}

	private IEnumerator Creep1()
	{
		// The archers, druid and eagles all spawn in one frame, and the coroutine ends at once.
		Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn);
		Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn1);
		Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2);
		Spawn(MonsterKind.Druid, Player.Computer, MonsterSpawn3);

		Spawn(MonsterKind.EagleSmall, Player.Computer, Spawn1);
		Spawn(MonsterKind.Eagle, Player.Computer, Spawn2);
		Spawn(MonsterKind.EagleSmall, Player.Computer, Spawn3);
		yield break;
	}
}
