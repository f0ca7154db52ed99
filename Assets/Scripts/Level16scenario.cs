/*
 * Runs level 16 as parallel coroutines that all start in the same frame as the hero spawn. Two
 * side streams place decorative ants whose number depends on the quality level, starting at once
 * and sharing no state. The main flow plays the intro, waits for the hero at MeetingPoint, then
 * starts four ant waves and a group of Ents. Each wave spawns four ants, one after another, and
 * each new ant waits until the last one reaches its checkpoint. The win and lose watchers run
 * beside all of this, so the outro does not wait for the intro or the waves to finish.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Level 16 adds decorative ants whose number depends on device quality, plus four
/// invulnerable-until-close ant waves.
/// </summary>
class Level16scenario : NativeScenario
{
	public Node HeroSpawn;

	public Node MeetingPoint;

	public Node MeetingPoint2;

	public Node MonsterSpawn;

	public Node MonsterSpawn1;

	public Node SpawnPoint1;

	public Node SpawnPoint2;

	public Node SpawnPoint3;

	public Node SpawnPoint4;

	public Node Antpoint1;

	public Node Antpoint2;

	public Node Antpoint3;

	public Node Antpoint4;

	public Node CrSpawn1;

	public Node CrSpawn2;

	public Node CrSpawn3;

	public Node CrSpawn4;

	public Node CrSpawn5;

	public Node CrSpawn6;

	public AudioClip helloSound;

	protected override void StartScenario()
	{
		// The hero must exist before any coroutine starts, because the intro and outro dialogues
		// both take it as their speaker.
		SpawnHero(Player.Human, HeroSpawn);
		// Both decorative streams start before the intro cinematic, so at quality level 3 and
		// above their ants are already walking while the intro dialogue plays.
		StartCoroutine(SideScenario());
		StartCoroutine(SideScenario2());
		StartCoroutine(MainScenario());
		StartCoroutine(LoseCondition());
		// The outro is driven only by DefaultWinCondition, so it can start whether or not the
		// waves have been started or finished.
		StartCoroutine(WinCondition());
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(start: true);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_16_in_01_vince", 3.5f, null, "start")));
		yield return new WaitForSeconds(0.5f);
		The.ui.SetCinematicMode(start: false);
		The.ui.SetGoal("tut_step_07R_goa_02");
		// MainScenario ends right after starting the waves, but those coroutines keep running on
		// this component and do not depend on it.
		yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint, 3f));
		// The four waves and the Ent group only start once the hero reaches MeetingPoint.
		StartCoroutine(AntWave());
		StartCoroutine(AntWave2());
		StartCoroutine(AntWave3());
		StartCoroutine(AntWave4());
		// Creep1 spawns all six Ents in its first step and finishes at once.
		StartCoroutine(Creep1());
	}

	private IEnumerator SideScenario()
	{
		// Delay in seconds after spawning ant i; indexed by the same loop counter as antScale, so
		// both need at least as many entries as the largest antCount value (8).
		int[] antDelay = new int[8]
		{
			1,
			1,
			3,
			1,
			5,
			1,
			1,
			0
		};
		float[] antScale = new float[8]
		{
			0.15f,
			0.2f,
			0.15f,
			0.15f,
			0.2f,
			0.15f,
			0.2f,
			0.15f
		};
		// Indexed by QualityDetection.GetLevel(), so that level must stay within 0 to 6; levels 0
		// to 2 spawn no decorative ants, for example level 4 spawns 4.
		int[] antCount = new int[7]
		{
			0,
			0,
			0,
			2,
			4,
			8,
			8
		};
		// For example, level 3 gives count 2, so ants spawn at 0 and 1 second and the coroutine
		// ends at 2 seconds. Level 5 gives 8 ants, and the delays 1+1+3+1+5+1+1+0 add up to 13
		// seconds.
		int count = antCount[QualityDetection.GetLevel()];
		for (int i = 0; i < count; i++)
		{
			// When count is 0 the loop body never runs, so the coroutine ends in its first frame
			// without spawning anything.
			Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Neutral, MonsterSpawn);
			// These ants are neutral, bar-less and AI-less, so they only walk to MeetingPoint2 as
			// scenery.
			Ant.SetScale(antScale[i]);
			Ant.healthBar.visible = false;
			Ant.ai.Disable();
			Ant.StopMove();
			Ant.SetTargetNode(MeetingPoint2);
			// After the last ant the delay is 0, so the coroutine ends right away.
			yield return new WaitForSeconds(antDelay[i]);
		}
	}

	private IEnumerator SideScenario2()
	{
		int[] antDelay = new int[8]
		{
			1,
			1,
			3,
			1,
			5,
			1,
			1,
			0
		};
		// Slightly larger scales than SideScenario so the two streams look different.
		float[] antScale = new float[8]
		{
			0.2f,
			0.25f,
			0.2f,
			0.25f,
			0.2f,
			0.2f,
			0.25f,
			0.2f
		};
		int[] antCount = new int[7]
		{
			0,
			0,
			0,
			2,
			4,
			8,
			8
		};
		// This reads the same quality level as SideScenario, so both streams spawn the same number
		// of ants. At level 5 or 6 that is 16 decorative ants in all, every one heading to
		// MeetingPoint2.
		int count = antCount[QualityDetection.GetLevel()];
		for (int i = 0; i < count; i++)
		{
			// Only the spawn node and the scales differ from SideScenario. The delay table is the
			// same, so the two streams spawn in step, one ant from each at the same moments.
			Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Neutral, MonsterSpawn1);
			Ant.SetScale(antScale[i]);
			Ant.healthBar.visible = false;
			Ant.ai.Disable();
			Ant.StopMove();
			Ant.SetTargetNode(MeetingPoint2);
			yield return new WaitForSeconds(antDelay[i]);
		}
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
		The.ui.SetCinematicMode(start: true);
		// PreWin, cinematic mode and the move to the right all happen in the same frame. Then come
		// a 1.5 second pause and both outro lines, which the hero speaks with display times of 2
		// and 2.5 seconds.
		MoveAllMonstersToRight();
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_16_ou_01_vince", 2f, null, "end"), new DialogConfig(hero, "hum_mis_16_ou_02_vince", 2.5f, null, "end")));
		yield return new WaitForSeconds(1.5f);
		// Win comes 1.5 seconds after the last outro line ends.
		Win();
	}

	private IEnumerator Creep1()
	{
		// One Ent at CrSpawn3 and five EntSmall spawn together, owned by Player.Computer like the
		// ant waves, unlike the neutral decorative ants.
		Spawn(MonsterKind.Ent, Player.Computer, CrSpawn3);
		Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn1);
		Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn2);
		Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn4);
		Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn5);
		Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn6);
		yield break;
	}

	private IEnumerator AntWave()
	{
		// Each ant is invulnerable until it reaches Antpoint1, so the hero cannot kill it before
		// it arrives; the next ant spawns only after the previous one arrives.
		Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		// HP values 50, 65, 100, 85 rise with scale 0.55, 0.6, 0.7, 0.65, so bigger ants take more
		// hits.
		Ant.attackable.SetMaxHpCinematic(50f);
		// The ant walks toward HeroSpawn, and Antpoint1 is only the checkpoint that the wait below
		// watches.
		Ant.SetTargetNode(HeroSpawn);
		// If an ant never reaches its point, this wave stalls and stays invulnerable, and later
		// ants of the wave never spawn.
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint1));
		// The next ant spawns in the same frame that this one becomes vulnerable. So no more than
		// one ant per wave is invulnerable at a time, and no more than four across all waves.
		Ant.attackable.ClearInvul();
		// The previous ant keeps walking after it arrives, so several ants from one wave can be on
		// the field together.
		Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
		Ant1.SetScale(0.6f);
		Ant1.attackable.SetInvul();
		Ant1.attackable.SetMaxHpCinematic(65f);
		Ant1.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint1));
		Ant1.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
		Ant2.SetScale(0.7f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(100f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint1));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
		Ant3.SetScale(0.65f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(85f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint1));
		// The wave ends after its fourth ant. Each wave adds up to 50+65+100+85 = 300 cinematic
		// max HP, and the four waves spawn 16 ants in all.
		Ant3.attackable.ClearInvul();
	}

	/// <summary>
	/// This matches AntWave except that it uses SpawnPoint2 and Antpoint2. Any change to a scale or
	/// HP value has to be made in all four waves to keep them alike.
	/// </summary>
	private IEnumerator AntWave2()
	{
		Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		// Antpoint2 is the checkpoint for ants from SpawnPoint2. The same pairing by number holds
		// for waves 3 and 4.
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint2));
		Ant.attackable.ClearInvul();
		Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
		Ant1.SetScale(0.6f);
		Ant1.attackable.SetInvul();
		Ant1.attackable.SetMaxHpCinematic(65f);
		Ant1.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint2));
		Ant1.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
		Ant2.SetScale(0.7f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(100f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint2));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
		Ant3.SetScale(0.65f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(85f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint2));
		Ant3.attackable.ClearInvul();
	}

	/// <summary>
	/// This is the same sequence with SpawnPoint3 and Antpoint3.
	/// </summary>
	private IEnumerator AntWave3()
	{
		Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint3));
		Ant.attackable.ClearInvul();
		Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
		Ant1.SetScale(0.6f);
		Ant1.attackable.SetInvul();
		Ant1.attackable.SetMaxHpCinematic(65f);
		Ant1.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint3));
		Ant1.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
		Ant2.SetScale(0.7f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(100f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint3));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
		Ant3.SetScale(0.65f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(85f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint3));
		Ant3.attackable.ClearInvul();
	}

	/// <summary>
	/// This is the same sequence with SpawnPoint4 and Antpoint4.
	/// </summary>
	private IEnumerator AntWave4()
	{
		Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint4));
		Ant.attackable.ClearInvul();
		Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
		Ant1.SetScale(0.6f);
		Ant1.attackable.SetInvul();
		Ant1.attackable.SetMaxHpCinematic(65f);
		Ant1.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint4));
		Ant1.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
		Ant2.SetScale(0.7f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(100f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint4));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
		Ant3.SetScale(0.65f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(85f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint4));
		Ant3.attackable.ClearInvul();
	}
}
