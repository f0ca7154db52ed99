/*
 * Scripts one level: after an intro dialog, the goal is set and a group of scorpions spawns, with
 * seven of them following a boss. When the default win condition completes, the ending walks the
 * hero to a set distance from Main. It then spawns Garoff and a neutral army there in two waves,
 * sets most of the army to follow the hero, walks the hero up to Garoff and plays a three-line
 * exchange before Win. The lose coroutine runs alongside and calls Lose three seconds after the
 * default lose condition completes. The Garoff field is set only during the ending, and the
 * ending's last walk and dialog read it.
 */
using System.Collections;
using UnityEngine;

class Level19scenario : NativeScenario {
	public Node HeroSpawn;
	public Node Main;
	public Node Tank1;
	public Node Tank2;
	public Node Copter1;
	public Node MeetingPoint;
	public Node MeetingPoint1;
	public Node MeetingPoint2;
	public Node GaroffPoint;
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

	Monster Garoff;

	/// <summary>
	/// There is no patrol coroutine here. Enemies come only from Creep1, which MainScenario starts
	/// after the intro.
	/// </summary>
	protected override void StartScenario() {
		SpawnHero(Player.Human, HeroSpawn);

		StartCoroutine(MainScenario());
		
		
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
		
	}

	IEnumerator MainScenario() {
		The.ui.SetCinematicMode(true);
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_19_in_01_vince", 3f, null, "start")));
		yield return new WaitForSeconds(1f);
		The.ui.SetCinematicMode(false);
		The.ui.SetGoal("tut_step_07R_goa_02");
		// Creep1 is not awaited, and it spawns everything within a single frame.
		StartCoroutine(Creep1());
	}

	IEnumerator LoseCondition() {
		yield return StartCoroutine(DefaultLoseCondition());
		yield return new WaitForSeconds(3f);
		Lose();
	}

	IEnumerator WinCondition() {

		yield return DefaultWinCondition();
		hero.attackable.SetInvul();
		PreWin();
		
		MoveAllMonstersToLeft();
		The.ui.SetCinematicMode(true);
		GameLogic.CollectAllResources();
		yield return new WaitForSeconds(1.5f);
		// The camera stays locked on Main for the rest of the ending and is not unlocked before
		// Win.
		The.ui.CameraFollow(Main.transform, 25, 0);
		The.ui.LockCamera();
		
		// The hero walks toward Main until within 15 units of it, then left until at least 15 units
		// away, so the cutscene always starts at about that distance whichever side the hero came
		// from. Both loops stop if the hero dies.
		while (Monster.IsAlive(hero) && Vector3.Distance(hero.transform.position, Main.transform.position) > 15)
		{
			// The direction is picked each frame from the x positions. With the hero at x = 40 and
			// Main at x = 10, the distance is 30, so the hero steps Left until it is within 15.
			The.Players.Local.MoveHeroOneFrame(hero.transform.position.x > Main.transform.position.x ? GraphDirection.Left : GraphDirection.Right);
			yield return null;
		}
		while (Monster.IsAlive(hero) && Vector3.Distance(hero.transform.position, Main.transform.position) < 15)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		// Everything in the ending spawns for Player.Neutral at Main, Tank1 or Tank2. The first
		// wave's tanks and hammers get orders at once, but ham3 and ham4 wait until the second
		// wave's orders.
		Garoff = Spawn(MonsterKind.SteamHeroEnemy, Player.Neutral, Main, false);
		Garoff.attackable.SetInvul();
		Monster tank1 = Spawn(MonsterKind.SteamTankSmall, Player.Neutral, Tank2, false);
		Monster tank2 = Spawn(MonsterKind.SteamTankSmall, Player.Neutral, Main, false);
		Monster ham1 = Spawn(MonsterKind.Hammer, Player.Neutral, Main, false);
		Monster ham2 = Spawn(MonsterKind.Hammer, Player.Neutral, Main, false);
		Monster ham3 = Spawn(MonsterKind.Hammer, Player.Neutral, Main, false);
		Monster ham4 = Spawn(MonsterKind.Hammer, Player.Neutral, Main, false);
		Monster ham5 = Spawn(MonsterKind.Hammer, Player.Neutral, Tank2, false);
		Monster ham6 = Spawn(MonsterKind.Hammer, Player.Neutral, Tank2, false);
		tank1.Follow(hero.graphTraveler, 5.7f);
		tank2.Follow(hero.graphTraveler, 6.5f);
		ham1.Follow(hero.graphTraveler, 3f);
		// ham1 and ham2 both follow the hero with 3, but only ham2 gets SetSpeed(2f), called
		// before its Follow; ham6, ham4 and girl4 are set up the same way.
		ham2.graphTraveler.SetSpeed(2f);
		ham2.Follow(hero.graphTraveler, 3f);
		ham5.Follow(hero.graphTraveler, 4f);
		ham6.graphTraveler.SetSpeed(2f);
		ham6.Follow(hero.graphTraveler, 5f);
		
		yield return new WaitForSeconds(1.5f);
		Monster tank3 = Spawn(MonsterKind.SteamTank, Player.Neutral, Main, false);
		Monster tank4 = Spawn(MonsterKind.SteamTank, Player.Neutral, Tank1, false);
		Monster girl1 = Spawn(MonsterKind.RevoGirl, Player.Neutral, Main, false);
		Monster girl2 = Spawn(MonsterKind.RevoGirl, Player.Neutral, Main, false);
		Monster girl3 = Spawn(MonsterKind.RevoGirl, Player.Neutral, Tank1, false);
		Monster girl4 = Spawn(MonsterKind.RevoGirl, Player.Neutral, Tank1, false);
		Monster girl5 = Spawn(MonsterKind.RevoGirl, Player.Neutral, Tank1, false);
		Monster copter1 = Spawn(MonsterKind.SteamoCopterBoss, Player.Neutral, Main, true);
		Monster copter2 = Spawn(MonsterKind.SteamoCopterBoss, Player.Neutral, Copter1, true);
		// Each copter gets a patrol between MeetingPoint and MeetingPoint2, then a Follow order on
		// the hero a few lines below.
		Patrol(copter1, MeetingPoint, MeetingPoint2);
		Patrol(copter2, MeetingPoint, MeetingPoint2);
		tank3.Follow(hero.graphTraveler, 9.5f);
		// tank4 follows tank1's traveler rather than the hero's, so it trails the first-wave tank.
		tank4.Follow(tank1.graphTraveler, 2.5f);
		copter1.Follow(hero.graphTraveler, 5.5f);
		copter2.Follow(hero.graphTraveler, 7.5f);
		ham3.Follow(hero.graphTraveler, 3.5f);
		ham4.graphTraveler.SetSpeed(2f);
		ham4.Follow(hero.graphTraveler, 4f);
		girl1.Follow(hero.graphTraveler, 4.3f);
		girl3.Follow(hero.graphTraveler, 4.5f);
		girl4.graphTraveler.SetSpeed(2f);
		girl4.Follow(hero.graphTraveler, 5.6f);
		
		yield return new WaitForSeconds(0.5f);
		// girl2 and girl5 get their orders half a second after the rest of the second wave, and
		// Garoff starts toward GaroffPoint at the same moment.
		girl2.Follow(hero.graphTraveler, 4.8f);
		Garoff.SetTargetNode(GaroffPoint);
		girl5.Follow(hero.graphTraveler, 4.9f);
		
		yield return new WaitForSeconds(1.5f);
		// This second call comes after both waves exist.
		MoveAllMonstersToLeft();
		
		// The hero walks right until it is within 5 units of Garoff, who may still be moving to
		// GaroffPoint. The loop also ends if the hero dies.
		while (Monster.IsAlive(hero) && Vector3.Distance(hero.transform.position, Garoff.transform.position) > 5)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}
		hero.StartLookAtTarget(Garoff.attackable);
		yield return new WaitForSeconds(2.5f);
		
		// The three lines play in order Garoff, hero, Garoff, all tagged "end", and Win comes only
		// after the whole list and a further 2.5 seconds.
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(Garoff, "hum_mis_19_ou_01_garoff", 2.5f, null, "end"), new DialogConfig(hero, "hum_mis_19_ou_03_vince", 1.5f, null, "end"), new DialogConfig(Garoff, "hum_mis_19_ou_04_garoff", 2f, null, "end")));
		
		yield return new WaitForSeconds(2.5f);
		The.ui.ClearGoal();
		Win();
	}

	/// <summary>
	/// Spawns fifteen scorpions in one frame; the only yield is yield break, so this coroutine
	/// never waits. The seven spawned at MonsterSpawn through MonsterSpawn6 get no orders. cr1 to
	/// cr7 each follow crB with a distinct value from 1 to 7 and face it.
	/// </summary>
	IEnumerator Creep1()
	{
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn1, true);
		Spawn(MonsterKind.Scorpion, Player.Computer, MonsterSpawn2, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn3, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn4, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn5, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn6, true);
		Monster cr1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn7, true);
		Monster cr2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn8, true);
		Monster cr3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn9, true);
		Monster crB = Spawn(MonsterKind.ScorpionBoss, Player.Computer, MonsterSpawn10, true);
		Monster cr4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn11, true);
		Monster cr5 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn12, true);
		Monster cr6 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn13, true);
		Monster cr7 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn14, true);
		cr1.Follow(crB.graphTraveler, 3);
		cr2.Follow(crB.graphTraveler, 2);
		cr3.Follow(crB.graphTraveler, 4);
		cr4.Follow(crB.graphTraveler, 5);
		cr5.Follow(crB.graphTraveler, 1);
		cr6.Follow(crB.graphTraveler, 6);
		cr7.Follow(crB.graphTraveler, 7);
		
		cr1.StartLookAtTarget(crB.attackable);
		cr2.StartLookAtTarget(crB.attackable);
		cr3.StartLookAtTarget(crB.attackable);
		cr4.StartLookAtTarget(crB.attackable);
		cr5.StartLookAtTarget(crB.attackable);
		cr6.StartLookAtTarget(crB.attackable);
		cr7.StartLookAtTarget(crB.attackable);
		yield break;
	}
}
