/*
 * Scripts one level: the hero spawns, an intro cinematic plays, and the win, lose and enemy-patrol
 * coroutines all start together and run side by side. Patrols spawns two elf archer bosses with
 * escorts that follow them. It keeps the first boss's AI off and walks that boss back and forth
 * between MeetingPoint and MeetingPoint1 through four chained step coroutines. The boss's AI comes
 * back on when the hero appears with it or when its health drops below 99%, whichever happens
 * first. The win path ends with a closing line and Win, and the lose path waits three seconds
 * before Lose.
 */
using System.Collections;
using UnityEngine;

class Level18scenario : NativeScenario {
	public Node HeroSpawn;
	public Node MeetingPoint;
	public Node MeetingPoint1;
	public Node MeetingPoint2;
	public Node MonsterSpawn;
	public Node MonsterSpawn1;
	public Node MonsterSpawn2;
	public Node MonsterSpawn3;
	public Node MonsterSpawn4;
	public Node MonsterEndPoint;
	public Node MonsterEndPoint1;
	public Node MonsterEndPoint2;
	
	public BuildingSpawn Boiler;
	
	
	public AudioClip helloSound;

	Monster Archer;
	Monster Archer1;
	/// <summary>
	/// All four coroutines start in the same frame and none waits for another, so the patrol spawns
	/// begin while the intro dialog is still playing.
	/// </summary>
	protected override void StartScenario() {
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());
		StartCoroutine(Patrols());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	IEnumerator MainScenario() {
		The.ui.SetCinematicMode(true);
		yield return new WaitForSeconds(1f);
		The.ui.CameraFollow(Boiler.transform, 25, 0); //Перемотка
		// The camera stays locked on the boiler for the intro line and is released only after that
		// dialog finishes.
		The.ui.LockCamera();
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_18_in_01_vince", 3, null, "start")));
		
		The.ui.UnlockCamera();
		The.ui.CameraFollow(hero.transform, 35, 0);
		The.ui.SetCinematicMode(false);
		
		yield return ShowDialog(new DialogConfig(hero, "hum_mis_18_ig_01_vince", 2.5f));
		
		
		
		
		The.ui.SetGoal("tut_step_07R_goa_02");
	}

	IEnumerator LoseCondition() {
		yield return StartCoroutine(DefaultLoseCondition());
		yield return new WaitForSeconds(3f);
		Lose();
	}

	IEnumerator WinCondition() {
		yield return DefaultWinCondition();
		
		PreWin();
		
		MoveAllMonstersToRight();
		The.ui.SetCinematicMode(true);
		GameLogic.CollectAllResources();
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_18_ou_01_vince", 2.5f, null, "end")));
		
		
		
		
		yield return new WaitForSeconds(1.5f);
		The.ui.ClearGoal();
		Win();
	}

	
	/// <summary>
	/// Archer must be assigned before PatroleStep1 and ArcherHP start, because both read it at
	/// once; they are started only at the end of this spawn sequence. Mastadont1, Archer3 and
	/// Mastadont2 trail Archer, while Mastadont0, Archer2 and Archer4 trail Archer1, which is
	/// halted in place.
	/// </summary>
	IEnumerator Patrols()
	{
		Archer = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn, true);
	
		// With its AI off, the boss walks only the scripted patrol. The wait at the end of this
		// method or ArcherHP switches the AI back on.
		Archer.ai.Disable();
		Archer.SetTargetNode(MeetingPoint);
		yield return new WaitForSeconds(2f);
		Monster Mastadont1 = Spawn(MonsterKind.Mastadont, Player.Computer, MonsterSpawn, true);
		Mastadont1.Follow(Archer.graphTraveler, 4);
		
		Archer1 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn1, true);
		Archer1.StopMove();
		Monster Mastadont0 = Spawn(MonsterKind.Mastadont, Player.Computer, MonsterSpawn, false);
		Mastadont0.Follow(Archer1.graphTraveler, 4);
		
		yield return new WaitForSeconds(5f);
		Monster Archer2 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn, true);
		Archer2.Follow(Archer1.graphTraveler, 3);
		yield return new WaitForSeconds(1f);
		Monster Archer3 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn, true);
		Archer3.Follow(Archer.graphTraveler, 2);
		
		yield return new WaitForSeconds(0.5f);
		Monster Archer4 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn, true);
		Archer4.Follow(Archer1.graphTraveler, 2);
		yield return new WaitForSeconds(1f);
		Monster Mastadont2 = Spawn(MonsterKind.Mastadont, Player.Computer, MonsterSpawn, true);
		Mastadont2.Follow(Archer.graphTraveler, 7);
		
		StartCoroutine(PatroleStep1());
		StartCoroutine(ArcherHP());
		// Whichever finishes first, this wait or ArcherHP, enables the boss AI.
		yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.ElfArcherBoss, 6f));
		Archer.ai.Enable();
	}
	
	IEnumerator ArcherHP()
	{
		// With 0.99f, a boss at 100 HP triggers this once its health falls below 99.
		yield return StartCoroutine(WaitForUnitHpLessPercent(Archer.attackable, 0.99f));
		Archer.ai.Enable();
		
	}
	
	/// <summary>
	/// Step 1 of a loop waits until Archer reaches MeetingPoint, pauses 3 seconds, then hands over
	/// to step 2. Steps 2 and 4 retarget the boss and steps 1 and 3 wait for it to arrive, so the
	/// route MeetingPoint, MeetingPoint1, MeetingPoint repeats until a step finds the boss dead.
	/// </summary>
	IEnumerator PatroleStep1()
	{
		if (Archer.IsAlive())
		{
			yield return StartCoroutine(WaitForUnitAppearsAt(Archer, MeetingPoint, 3f));
			yield return new WaitForSeconds(3f);
			StartCoroutine("PatroleStep2");
		}
		else
		{
			// When the boss is dead, no next step is started, so the patrol chain ends here; the
			// other steps end the same way.
			StopCoroutine("PatroleStep1");
		}
		
	}
	
	IEnumerator PatroleStep2()
	{
		if (Archer.IsAlive())
		{
			Archer.SetTargetNode(MeetingPoint1);
			// Step 3 starts right after the retarget so it can wait for the boss to arrive at
			// MeetingPoint1.
			StartCoroutine("PatroleStep3");
			yield break;
		}
		else
		{
			StopCoroutine("PatroleStep2");
		}
		
	}
	
	IEnumerator PatroleStep3()
	{
		if (Archer.IsAlive())
		{
			yield return StartCoroutine(WaitForUnitAppearsAt(Archer, MeetingPoint1, 3f));
			yield return new WaitForSeconds(3f);
			StartCoroutine("PatroleStep4");
		}
		else
		{
			StopCoroutine("PatroleStep3");
		}
	}
	
	IEnumerator PatroleStep4()
	{
		if (Archer.IsAlive())
		{
			Archer.SetTargetNode(MeetingPoint);
			StartCoroutine("PatroleStep1");
			yield break;
		}
		else
		{
			StopCoroutine("PatroleStep4");
		}
		
	}
}
