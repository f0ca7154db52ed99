/*
 * Runs a scripted level: it sets night, spawns the hero and a neutral elf boss, walks the hero
 * toward the boss and plays an intro dialog. Then it springs an ambush of six computer archers and
 * six hidden scorpions, and starts the win and lose watchers. The archer fields are shared state:
 * Ambush fills them, and MainScenario later reads them to re-enable spells, so Ambush must run
 * first. Coroutines started with StartCoroutine but not yielded run in parallel with the main
 * script, which keeps going without waiting for them.
 */
using System.Collections;
using UnityEngine;

internal class Level07scenario : Tutorial
{
	public Node HeroSpawn;
	public Node MeetingPoint;
	public Node SpawnPoint;
	public Node SpawnPoint2;
	public Node SpawnPoint3;
	public Node SpawnPoint4;
	public Node Point;
	public Node ElfSpawn01;
	public Node ElfSpawn02;
	public Node ElfSpawn03;
	public Node ElfWait01;
	public Node ElfWait02;
	public Node ElfWait03;
	public Node ElfWait04;
	public Node ElfWait05;
	public Node ElfWait06;
	public Node AntTrapPoint;
	public Node AntP01;
	public Node AntP02;
	public Node AntP03;
	public Node AntP04;
	public Node AntP05;
	public Node AntP06;
	public Node LastPoint;
	public Node ElfSpawnPoint;
	public Node ElfGoPoint;

	public AudioClip helloSound;

	private Monster archer01;
	private Monster archer02;
	private Monster archer03;
	private Monster archer04;
	private Monster archer05;
	private Monster archer06;

	public Slot NatureMain;

	protected override void StartScenario()
	{
		// Night is applied at once with a fixed tint, before the hero spawns.
		SetNightImmediate(new Color(0.2606371f, 0.2798707f, 0.38805968f));
		SpawnHero(Player.Human, HeroSpawn);

		// The rest of the level runs as a coroutine so that waits and dialogs can span frames.
		StartCoroutine(MainScenario());
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true, false);

		// The boss is spawned as neutral, made invulnerable, AI-less, stopped and turned to face
		// the hero, so it stays in place as a cutscene prop.
		Monster ElfArcher = Spawn(MonsterKind.ElfArcherBoss, Player.Neutral, SpawnPoint4, true);

		ElfArcher.attackable.SetInvul();
		ElfArcher.ai.Disable();
		ElfArcher.StopMove();
		ElfArcher.StartLookAtTarget(NativeScenario.hero.attackable);

		yield return new WaitForSeconds(1.5f);

		// Each frame this pushes the hero one step right until it is within 9 units of the boss.
		// For example, a hero starting 20 units away keeps moving until the distance drops to 9 or
		// less. The null check ends the loop if the hero no longer exists.
		while (NativeScenario.hero != null && Vector3.Distance(NativeScenario.hero.transform.position, ElfArcher.transform.position) > 9)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(ShowDialogsList(0.5f,
		                                            new DialogConfig(ElfArcher, "hum_mis_07_in_01_ator", 5, null, "start"),
		                                            new DialogConfig(NativeScenario.hero, "hum_mis_07_in_02_vince", 3.5f, null, "start"),
		                                            new DialogConfig(ElfArcher, "hum_mis_07_in_03_ator", 3.5f, null, "start"),
		                                            new DialogConfig(NativeScenario.hero, "hum_mis_07_in_04_vince", 3.5f, null, "start"),
		                                            new DialogConfig(ElfArcher, "hum_mis_07_in_05_ator", 4, null, "start")));

		// Ambush must run here, before the spell flags on the archer fields are set further down;
		// those fields are empty until then.
		Ambush();

		ElfArcher.StopLookAt();
		// The boss stops facing the hero and heads to LastPoint, where
		// WaitForArcherReachesFinalPoint removes it.
		ElfArcher.SetTargetNode(LastPoint);

		// The scorpion trap, the lose watcher and the win watcher all run alongside the rest of
		// this coroutine.
		StartCoroutine(AntDrop());

		StartCoroutine(LoseCondition1());
		StartCoroutine(WinCondition());

		yield return StartCoroutine(ShowDialogsList(0.5f,
		                                            new DialogConfig(NativeScenario.hero, "hum_mis_07_in_06_vince", 2.5f, null, "start")));

		// The archers get their spells back only after the hero's closing line has finished, so
		// they hold fire during the cutscene.
		archer01.SpellContainer.AllowNextSpell = true;
		archer02.SpellContainer.AllowNextSpell = true;
		archer03.SpellContainer.AllowNextSpell = true;
		archer04.SpellContainer.AllowNextSpell = true;
		archer05.SpellContainer.AllowNextSpell = true;
		archer06.SpellContainer.AllowNextSpell = true;

		// The boss becomes attackable only once control is about to return to the player.
		ElfArcher.attackable.ClearInvul();

		// This is not yielded, so the goal and the cinematic exit happen in the same frame.
		StartCoroutine(WaitForArcherReachesFinalPoint(ElfArcher));

		The.ui.SetCinematicMode(false, false);
		The.ui.SetGoal("tut_step_07R_goa_02");
		// After a fixed 65 seconds of play, the tier-upgrade tutorial starts with the same goal
		// key.
		yield return new WaitForSeconds(65);
		StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));
	}

	private IEnumerator WaitForArcherReachesFinalPoint(Monster ElfArcher)
	{
		// Blocks until the boss is reported at LastPoint (a value of 1 is passed), then hides it
		// and destroys it 3 seconds later.
		yield return StartCoroutine(WaitForUnitAppearsAt(ElfArcher, LastPoint, 1));
		ElfArcher.attackable.HideForced();
		yield return new WaitForSeconds(3);
		ElfArcher.Destroy();
	}

	private IEnumerator LoseCondition1()
	{
		// Nothing after this runs until the inherited lose check completes; then a 3-second
		// cinematic pause comes before Lose.
		yield return StartCoroutine(DefaultLoseCondition());
		The.ui.SetCinematicMode(true, false);
		yield return new WaitForSeconds(3);
		Lose();
	}

	private IEnumerator WinCondition()
	{
		// The inherited win check is yielded directly rather than through StartCoroutine, and
		// Unity runs it as a nested coroutine.
		yield return DefaultWinCondition();
		PreWin();

		// A second boss is spawned for the outro, set up like the first one and then walked to
		// ElfGoPoint.
		Monster ElfArcher2 = Spawn(MonsterKind.ElfArcherBoss, Player.Neutral, ElfSpawnPoint);

		ElfArcher2.attackable.SetInvul();
		ElfArcher2.ai.Disable();
		ElfArcher2.StopMove();
		ElfArcher2.StartLookAtTarget(NativeScenario.hero.attackable);
		The.ui.SetCinematicMode(true, false);
		ElfArcher2.SetTargetNode(ElfGoPoint);

		yield return StartCoroutine(WaitForUnitAppearsAt(ElfArcher2, ElfGoPoint, 2));

		MoveAllMonstersToRight();

		// The camera locks onto the boss for its line, then unlocks and returns to the hero before
		// the hero replies.
		The.ui.CameraFollow(ElfArcher2.transform, 30f, 0f);
		The.ui.LockCamera();
		yield return new WaitForSeconds(1);

		yield return ShowDialog(new DialogConfig(ElfArcher2, "hum_mis_07_ou_01_ator", 3f));

		// The boss walks off to the right once its line is done.
		ElfArcher2.StartMove(GraphDirection.Right);

		The.ui.UnlockCamera();
		The.ui.CameraFollow(NativeScenario.hero.transform, 30f, 0f);
		yield return ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_07_ou_02_vince", 2.5f));
		yield return new WaitForSeconds(2);

		Win();
	}

	private void Ambush()
	{
		// The archers spawn two per spawn node, and each is sent to its own wait node.
		archer01 = Spawn(MonsterKind.ElfArcher, Player.Computer, ElfSpawn01);
		archer01.SetTargetNode(ElfWait01);
		archer02 = Spawn(MonsterKind.ElfArcher, Player.Computer, ElfSpawn01);
		archer02.SetTargetNode(ElfWait02);
		archer03 = Spawn(MonsterKind.ElfArcher, Player.Computer, ElfSpawn02);
		archer03.SetTargetNode(ElfWait03);
		archer04 = Spawn(MonsterKind.ElfArcher, Player.Computer, ElfSpawn02);
		archer04.SetTargetNode(ElfWait04);
		archer05 = Spawn(MonsterKind.ElfArcher, Player.Computer, ElfSpawn03);
		archer05.SetTargetNode(ElfWait05);
		archer06 = Spawn(MonsterKind.ElfArcher, Player.Computer, ElfSpawn03);
		archer06.SetTargetNode(ElfWait06);

		// Spells are turned off so the archers reach their posts without casting; MainScenario
		// turns them back on.
		archer01.SpellContainer.AllowNextSpell = false;
		archer02.SpellContainer.AllowNextSpell = false;
		archer03.SpellContainer.AllowNextSpell = false;
		archer04.SpellContainer.AllowNextSpell = false;
		archer05.SpellContainer.AllowNextSpell = false;
		archer06.SpellContainer.AllowNextSpell = false;
	}

	private IEnumerator AntDrop()
	{
		// Each scorpion is spawned at its drop node, then detached from the graph and moved to a
		// scene object named AntSpawn1 to AntSpawn6. That object must exist, because
		// GameObject.Find returns null otherwise. Until the drop, each one has its AI off, is
		// invulnerable, stands still and has its own max HP and scale.
		Monster Ant01 = Spawn(MonsterKind.Scorpion, Player.Computer, AntP01, true);
		Ant01.graphTraveler.Detach();
		Ant01.transform.position = GameObject.Find("AntSpawn1").transform.position;
		Ant01.ai.Disable();
		Ant01.attackable.SetMaxHpCinematic(150);
		Ant01.SetScale(0.7f);
		Ant01.attackable.SetInvul();
		Ant01.StopMove();

		Monster Ant02 = Spawn(MonsterKind.Scorpion, Player.Computer, AntP02, true);
		Ant02.graphTraveler.Detach();
		Ant02.transform.position = GameObject.Find("AntSpawn2").transform.position;
		Ant02.ai.Disable();
		Ant02.attackable.SetMaxHpCinematic(175);
		Ant02.SetScale(0.75f);
		Ant02.attackable.SetInvul();
		Ant02.StopMove();

		Monster Ant03 = Spawn(MonsterKind.Scorpion, Player.Computer, AntP03, true);
		Ant03.graphTraveler.Detach();
		Ant03.transform.position = GameObject.Find("AntSpawn3").transform.position;
		Ant03.ai.Disable();
		Ant03.attackable.SetMaxHpCinematic(100);
		Ant03.SetScale(0.67f);
		Ant03.attackable.SetInvul();
		Ant03.StopMove();

		Monster Ant04 = Spawn(MonsterKind.Scorpion, Player.Computer, AntP04, true);
		Ant04.graphTraveler.Detach();
		Ant04.transform.position = GameObject.Find("AntSpawn4").transform.position;
		Ant04.ai.Disable();
		Ant04.attackable.SetMaxHpCinematic(200);
		Ant04.SetScale(0.8f);
		Ant04.attackable.SetInvul();
		Ant04.StopMove();

		Monster Ant05 = Spawn(MonsterKind.Scorpion, Player.Computer, AntP05, true);
		Ant05.graphTraveler.Detach();
		Ant05.transform.position = GameObject.Find("AntSpawn5").transform.position;
		Ant05.ai.Disable();
		Ant05.attackable.SetMaxHpCinematic(165);
		Ant05.SetScale(0.73f);
		Ant05.attackable.SetInvul();
		Ant05.StopMove();

		Monster Ant06 = Spawn(MonsterKind.Scorpion, Player.Computer, AntP06, true);
		Ant06.graphTraveler.Detach();
		Ant06.transform.position = GameObject.Find("AntSpawn6").transform.position;
		Ant06.ai.Disable();
		Ant06.attackable.SetMaxHpCinematic(185);
		Ant06.SetScale(0.77f);
		Ant06.attackable.SetInvul();
		Ant06.StopMove();

		// The trap waits until the hero is at AntTrapPoint.
		yield return StartCoroutine(WaitForHeroAppearsAt(AntTrapPoint, 1));

		// The scorpions drop one at a time, 0.2 seconds apart, onto their nodes, so the last lands
		// 1 second after the first. Each one becomes active and damageable as it lands.
		Ant01.Drop(AntP01.transform.position, 0, DamageEffect.None);
		Ant01.ai.Enable();
		Ant01.attackable.ClearInvul();
		yield return new WaitForSeconds(0.2f);
		Ant02.Drop(AntP02.transform.position, 0, DamageEffect.None);
		Ant02.ai.Enable();
		Ant02.attackable.ClearInvul();
		yield return new WaitForSeconds(0.2f);
		Ant03.Drop(AntP03.transform.position, 0, DamageEffect.None);
		Ant03.ai.Enable();
		Ant03.attackable.ClearInvul();
		yield return new WaitForSeconds(0.2f);
		Ant04.Drop(AntP04.transform.position, 0, DamageEffect.None);
		Ant04.ai.Enable();
		Ant04.attackable.ClearInvul();
		yield return new WaitForSeconds(0.2f);
		Ant05.Drop(AntP05.transform.position, 0, DamageEffect.None);
		Ant05.ai.Enable();
		Ant05.attackable.ClearInvul();
		yield return new WaitForSeconds(0.2f);
		Ant06.Drop(AntP06.transform.position, 0, DamageEffect.None);
		Ant06.ai.Enable();
		Ant06.attackable.ClearInvul();
	}
}
