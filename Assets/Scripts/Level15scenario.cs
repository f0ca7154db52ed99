/*
 * Runs level 15 as parallel coroutines started together from StartScenario: an intro dialog and
 * robot scene, default lose and win checks, and two enemy groups. Creep2 and Distance share the
 * Cr1–Cr5 fields, and either of them can release the same idle group toward the left, whichever
 * finishes its wait first. RobotBash assigns Robot, which MainScenario and RobotLife read later,
 * so RobotBash has to run before either of them touches it.
 */
using System.Collections;
using UnityEngine;

class Level15scenario : NativeScenario
{
	public Node HeroSpawn;

	public Node RobotSpot;

	public Node EntSpawn;

	public Node HitTargetPoint;

	public Node MastaPoint;

	public Node MeetingPoint;

	public Node MeetingPoint1;

	public Node GirlSpawn;

	public Node MonsterSpawn;

	public Node MonsterSpawn1;

	public Node MonsterSpawn2;

	public Node MonsterSpawn3;

	public Node MonsterSpawn4;

	public Node MonsterSpawn5;

	public Node MonsterSpawn6;

	public Node MonsterSpawn7;

	public Node SpawnPoint;

	public Node SpawnPoint1;

	public Node SpawnPoint2;

	public Node SpawnPoint3;

	public Node SpawnPoint4;

	public AudioClip helloSound;

	private Monster girl;

	/// <summary>
	/// Assigned in RobotBash, so it stays null until MainScenario gets past its first RobotSpot
	/// wait.
	/// </summary>
	private Monster Robot;

	/// <summary>
	/// Cr1–Cr5 are all assigned in Creep2 before it starts Distance, so both coroutines read them
	/// only after they are set.
	/// </summary>
	private Monster Cr1;

	private Monster Cr2;

	private Monster Cr3;

	private Monster Cr4;

	private Monster Cr5;

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		// All five coroutines start in the same frame and run independently of one another.
		StartCoroutine(MainScenario());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
		StartCoroutine(Creep1());
		StartCoroutine(Creep2());
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(start: true);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_15_in_01_vince", 3f, null, "start")));
		yield return new WaitForSeconds(0.5f);
		The.ui.SetCinematicMode(start: false);
		The.ui.SetGoal("tut_step_07R_goa_02");
		yield return StartCoroutine(WaitForHeroAppearsAt(RobotSpot, 15f));
		// StartCoroutine runs RobotBash up to its first yield at once, and RobotBash has no yield
		// before its end, so Robot is set before the check further down.
		StartCoroutine(RobotBash());
		Spawn(MonsterKind.Ent, Player.ComputerAlly, EntSpawn);
		yield return StartCoroutine(WaitForHeroAppearsAt(RobotSpot, 6f));
		yield return ShowDialog(new DialogConfig(hero, "hum_mis_15_ig_01_vince", 2f));
		// This check is needed because RobotLife may already have destroyed the robot when its 60
		// second timer ran out.
		if (Robot.IsAlive())
		{
			Robot.Destroy();
		}
		yield return new WaitForSeconds(0.5f);
		yield return ShowDialog(new DialogConfig(hero, "hum_mis_15_ig_02_vince", 3.5f));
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
		MoveAllMonstersToRight();
		// The girl is spawned neutral and made invulnerable, with her health bar hidden and her AI
		// off, then sent to MeetingPoint for the closing dialog.
		girl = Spawn(MonsterKind.RevoGirl, Player.Neutral, GirlSpawn, false);
		girl.healthBar.visible = false;
		girl.attackable.SetInvul();
		girl.ai.Disable();
		girl.SetTargetNode(MeetingPoint);
		yield return new WaitForSeconds(1.5f);
		// Win is called 1.5 s after this dialog list, which itself starts 1.5 s after the win
		// trigger.
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_15_ou_01_vince", 2.5f, null, "end"), new DialogConfig(girl, "hum_mis_15_ou_02_nica", 3f, null, "end")));
		yield return new WaitForSeconds(1.5f);
		Win();
	}

	private IEnumerator Creep1()
	{
		// cr1 leads, and cr2–cr5 follow its graphTraveler with the arguments 3, 4, 5 and 6.
		// cr3–cr5 all spawn at MonsterSpawn2. None of these units is kept in a field.
		Monster cr1 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn);
		Monster cr2 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn1, false);
		Monster cr3 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, false);
		Monster cr4 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, false);
		Monster cr5 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, false);
		cr2.Follow(cr1.graphTraveler, 3f);
		cr3.Follow(cr1.graphTraveler, 4f);
		cr4.Follow(cr1.graphTraveler, 5f);
		cr5.Follow(cr1.graphTraveler, 6f);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn3);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn4);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn5);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn6);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn7);
		yield break;
	}

	private IEnumerator RobotBash()
	{
		// An Ent on Player.AgainstAll with 100000 max HP, hidden and with its AI off. It lives
		// until RobotLife's timer or MainScenario destroys it.
		Robot = Spawn(MonsterKind.Ent, Player.AgainstAll, HitTargetPoint);
		Robot.attackable.SetMaxHpCinematic(100000f);
		Robot.attackable.HideForced();
		Robot.ai.Disable();
		StartCoroutine(RobotLife());
		Spawn(MonsterKind.Mastadont, Player.ComputerAlly, MastaPoint, false);
		Spawn(MonsterKind.Mastadont, Player.ComputerAlly, MastaPoint, false);
		yield break;
	}

	private IEnumerator RobotLife()
	{
		// The 60 seconds count from the moment RobotBash starts this coroutine, not from the start
		// of the level.
		yield return new WaitForSeconds(60f);
		if (Robot.IsAlive())
		{
			Robot.Destroy();
		}
	}

	private IEnumerator Creep2()
	{
		// Cr5 is the only ComputerAlly unit. The other four start Neutral and face Cr5, while Cr5
		// faces Cr3, and all five have their AI off.
		Cr1 = Spawn(MonsterKind.ElfArcher, Player.Neutral, SpawnPoint);
		Cr3 = Spawn(MonsterKind.ElfArcher, Player.Neutral, SpawnPoint1);
		Cr2 = Spawn(MonsterKind.Mastadont, Player.Neutral, SpawnPoint2);
		Cr5 = Spawn(MonsterKind.ElfArcherBoss, Player.ComputerAlly, SpawnPoint3);
		Cr4 = Spawn(MonsterKind.Mastadont, Player.Neutral, SpawnPoint4);
		Cr1.ai.Disable();
		Cr2.ai.Disable();
		Cr3.ai.Disable();
		Cr4.ai.Disable();
		Cr5.ai.Disable();
		Cr1.StartLookAtTarget(Cr5.attackable);
		Cr2.StartLookAtTarget(Cr5.attackable);
		Cr3.StartLookAtTarget(Cr5.attackable);
		Cr4.StartLookAtTarget(Cr5.attackable);
		Cr5.StartLookAtTarget(Cr3.attackable);
		// Distance starts before the health wait, so the group is released by whichever wait ends
		// first.
		StartCoroutine(Distance());
		yield return StartCoroutine(WaitForUnitHpLessPercent(Cr5.attackable, 0.99f));
		Cr5.ai.Enable();
		// Each living unit switches to ComputerAlly, gets its AI back and heads left, and a dead
		// unit is skipped together with its delay. If all are alive, Cr1 leaves at 0 s, Cr2 at 0.5
		// s, Cr3 at 1 s and Cr4 at 2 s.
		if (Cr1.IsAlive())
		{
			Cr1.SetPlayer(The.Players.ComputerAlly);
			Cr1.ai.Enable();
			Cr1.StartMove(GraphDirection.Left);
			yield return new WaitForSeconds(0.5f);
		}
		if (Cr2.IsAlive())
		{
			Cr2.SetPlayer(The.Players.ComputerAlly);
			Cr2.ai.Enable();
			Cr2.StartMove(GraphDirection.Left);
			yield return new WaitForSeconds(0.5f);
		}
		if (Cr3.IsAlive())
		{
			Cr3.SetPlayer(The.Players.ComputerAlly);
			Cr3.ai.Enable();
			Cr3.StartMove(GraphDirection.Left);
			yield return new WaitForSeconds(1f);
		}
		if (Cr4.IsAlive())
		{
			Cr4.SetPlayer(The.Players.ComputerAlly);
			Cr4.ai.Enable();
			Cr4.StartMove(GraphDirection.Left);
			yield return new WaitForSeconds(1f);
		}
	}

	private IEnumerator Distance()
	{
		yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.ElfArcherBoss, 5f));
		// This is the same release as in Creep2, but it is triggered by the ElfArcherBoss wait
		// with 5 instead of by Cr5's health. Creep1's cr1 is also an ElfArcherBoss, so the kind
		// passed to the wait matches both units.
		if (Cr5.IsAlive())
		{
			Cr5.ai.Enable();
		}
		if (Cr1.IsAlive())
		{
			Cr1.SetPlayer(The.Players.ComputerAlly);
			Cr1.ai.Enable();
			Cr1.StartMove(GraphDirection.Left);
			yield return new WaitForSeconds(0.5f);
		}
		if (Cr2.IsAlive())
		{
			Cr2.SetPlayer(The.Players.ComputerAlly);
			Cr2.ai.Enable();
			Cr2.StartMove(GraphDirection.Left);
			yield return new WaitForSeconds(0.5f);
		}
		if (Cr3.IsAlive())
		{
			Cr3.SetPlayer(The.Players.ComputerAlly);
			Cr3.ai.Enable();
			Cr3.StartMove(GraphDirection.Left);
			yield return new WaitForSeconds(1f);
		}
		if (Cr4.IsAlive())
		{
			Cr4.SetPlayer(The.Players.ComputerAlly);
			Cr4.ai.Enable();
			Cr4.StartMove(GraphDirection.Left);
			yield return new WaitForSeconds(1f);
		}
	}
}
