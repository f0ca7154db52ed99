/*
 * Runs mission 21: spawns the hero, then runs the intro, the lose check and the win check as three
 * parallel coroutines. The intro makes Atara a following ally and launches side coroutines for the
 * enemy wave, healing, her self-heal, her death-and-return cycle and an enemy hero's taunt. Atara1
 * and win are shared: AtaraGone replaces Atara1 after each death, and WinCondition sets win to
 * stop that cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class Level21scenario : NativeScenario
{
	public AudioClip Lightning;

	public Node HeroSpawn;

	public Node Main;

	public Node lastSpot;

	public Node MeetingPoint;

	public Node MeetingPoint1;

	public Node MeetingPoint2;

	public Node MonsterSpawn;

	public Node MonsterSpawn1;

	public Node MonsterSpawn2;

	public Node MonsterSpawn3;

	public Node MonsterSpawn4;

	public bool win;

	/// <summary>
	/// Coroutines that reread this field pick up each respawned Atara. Values captured earlier keep
	/// the old instance.
	/// </summary>
	private Monster Atara1;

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

		// She spawns Neutral and is switched to HumanAlly with her AI off, so her movement comes
		// from the Follow call below.
		Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, MeetingPoint2, false);
		Atara1.attackable.SetMaxHpCinematic(2500f);
		Atara1.attackable.AutoHealSpeed = 50f;
		Atara1.graphTraveler.SetSpeed(3.5f);
		Atara1.SetPlayer(The.Players.HumanAlly);
		Atara1.ai.Disable();

		// Atara follows the hero
		Atara1.Follow(hero.graphTraveler);

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new[]
		{
			new DialogConfig(Atara1, "hum_mis_21_in_02_atara", 2f, null, "start"),
			new DialogConfig(hero, "hum_mis_21_in_01_vince", 2f, null, "start")
		}));

		yield return new WaitForSeconds(1f);

		The.ui.SetCinematicMode(false, false);
		The.ui.SetGoal("hum_mis_21_ig_01_goa");
		
		// These coroutines start only after Atara1 is assigned, because AtaraHP and AtaraGone read
		// it at once.
		StartCoroutine(Creep1());

		// The argument is evaluated once here, so this healer keeps the first Atara even after
		// AtaraGone spawns a replacement.
		StartCoroutine(HealHeroWithMonster(Atara1));
		StartCoroutine(AtaraHP());
		StartCoroutine(AtaraGone());
		StartCoroutine(Garoff());

		// Waits for the hero's first damage, below 95% HP, before the warning dialog and the goal
		// change.
		yield return StartCoroutine(WaitForUnitHpLessPercent(hero.attackable, .95f));

		yield return StartCoroutine(ShowDialogsList(.5f, new[]{
			new DialogConfig(Atara1, "hum_mis_21_ig_01_atara", 3.5f),
			new DialogConfig(hero, "hum_mis_21_ig_02_vince", 3.5f),
		}));

		yield return new WaitForSeconds(1f);
		The.ui.SetGoal("tut_step_07R_goa_02");
	}

	/// <summary>
	/// Every 2 seconds, if Atara lives, waits for HP below half and energy above half. It then
	/// self-casts Healing and keeps her invulnerable until HP is back over half. If the 2500 given
	/// to SetMaxHpCinematic is her maximum, the trigger is below 1250.
	/// </summary>
	private IEnumerator AtaraHP()
	{
		while (true)
		{
			yield return new WaitForSeconds(2f);
			if (Atara1.IsAlive())
			{
				yield return StartCoroutine(WaitForUnitHpLessPercent(Atara1.attackable, 0.5f));

				yield return StartCoroutine(WaitForUnitEnergyMorePercent(Atara1.attackable, 0.5f));
				Spell spellHealSelf = Atara1.SpellContainer.Get(SpellKind.Healing);
				spellHealSelf.Cast(Atara1.attackable);
				spellHealSelf.AllowAction();
				Atara1.attackable.SetInvul();
			}

			yield return StartCoroutine(WaitForUnitHpMorePercent(Atara1.attackable, 0.5f));
			Atara1.attackable.ClearInvul();
		}
	}

	// When Atara dies
	private IEnumerator AtaraGone()
	{
		// Below 25% HP she turns invulnerable, plays the lightning effect and sound, hides after
		// 0.1 s and is destroyed 0.5 s later. After 15 s, unless the mission is won, a replacement
		// appears at HeroSpawn.
		while (!win)
		{
			yield return StartCoroutine(WaitForUnitHpLessPercent(Atara1.attackable, 0.25f));

			Atara1.attackable.SetInvul();
			Atara1.animator.Shooting(SpellKind.GlobalLightning, true, Atara1.attackable);
			Atara1.animator.Shooting(SpellKind.GlobalLightning, false);
			PlayAudio(Lightning);
			
			yield return new WaitForSeconds(0.1f);
			Atara1.attackable.HideForced();
			yield return new WaitForSeconds(0.5f);

			Atara1.Destroy();

			yield return new WaitForSeconds(15f);

			if (!win)
			{
				// The replacement starts Neutral, hidden and invulnerable. It is revealed after
				// 0.1 s, follows and turns vulnerable 2 s later, and rejoins HumanAlly once the
				// hero is seen with it.
				Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, HeroSpawn, false);
				Atara1.attackable.SetMaxHpCinematic(2500f);
				Atara1.attackable.AutoHealSpeed = 50f;
				Atara1.graphTraveler.SetSpeed(3.5f);
				Atara1.ai.Disable();
				Atara1.attackable.SetInvul();

				Atara1.attackable.HideForced();
				Atara1.ai.Disable();
				Atara1.StopMove();
				Atara1.StartLookAtTarget(hero.attackable);
				Atara1.animator.Shooting(SpellKind.GlobalLightning, true, Atara1.attackable);
				Atara1.animator.Shooting(SpellKind.GlobalLightning, false);
				PlayAudio(Lightning);
				yield return new WaitForSeconds(0.1f);
				Atara1.attackable.ClearVisibility();

				yield return new WaitForSeconds(2f);

				// Atara follows the hero
				Atara1.Follow(hero.graphTraveler);
				Atara1.attackable.ClearInvul();

				yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.Atara, 6f));

				Atara1.SetPlayer(The.Players.HumanAlly);
			}
			else
				yield return null;
		}
	}

	private IEnumerator Garoff()
	{
		yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.SteamHeroEnemy, 10f));

		// The taunt plays only if a Computer SteamHeroEnemy still exists once the hero meets one;
		// otherwise the coroutine just ends.
		Monster Garoff = The.gameLogic.FindAnyMonster(Player.Computer, MonsterKind.SteamHeroEnemy);
		if (Garoff != null)
		{
			yield return StartCoroutine(ShowDialogsList(.5f, new[]{
				new DialogConfig(Garoff, "hum_mis_21_ig_03_garoff", 3.5f),
				new DialogConfig(Garoff, "hum_mis_21_ig_04_garoff", 2.5f),
			}));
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

		// Set before any cinematic step, so AtaraGone skips its respawn even if it is in its
		// 15-second wait.
		win = true;

		MoveAllMonstersToLeft();

		The.ui.SetCinematicMode(true, false);

		GameLogic.CollectAllResources();

		yield return new WaitForSeconds(1.5f);

		// Drives the hero right one frame at a time until within 5 units of Main, stopping early
		// if the hero dies.
		while (Monster.IsAlive(hero) && Vector3.Distance(hero.transform.position, Main.transform.position) > 5f)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		// Garoff arrives at lastSpot as a Neutral hero and walks to Main under a locked camera.
		// After the dialog he gains and casts JetPack, and 1.5 s later he is sent back to
		// lastSpot.
		Monster Garoff = SpawnHero(Player.Neutral, lastSpot);
		Garoff.attackable.SetEnergy(1000f);
		Garoff.SetTargetNode(Main);

		The.ui.CameraFollow(Garoff.transform, 8f);
		The.ui.LockCamera();

		yield return StartCoroutine(ShowDialogsList(.5f, new[]{
			new DialogConfig(hero, "hum_mis_21_ou_01_vince", 2f, null, "end"),
			new DialogConfig(Garoff, "hum_mis_21_ou_02_garoff", 2f, null, "end"),
			new DialogConfig(hero, "hum_mis_21_ou_03_vince", 2.5f, null, "end"),
		}));

		// This call is not yielded, so the JetPack setup below runs in the same frame.
		ShowDialog(new DialogConfig(Garoff, "hum_mis_21_ou_04_garoff", 2f, null, "end"), false);
		Garoff.SpellContainer.AddSpell(SpellsSetup.GetSpellLevelConfig(SpellKind.JetPack, MonsterKind.SteamHeroEnemy, 1), PrefabLibrary.GetSpellPrefabConfig(SpellKind.JetPack, true));
		Spell spell = Garoff.SpellContainer.Get(SpellKind.JetPack);
		spell.Cast(Garoff.attackable);
		spell.AllowAction();
		yield return new WaitForSeconds(1.5f);
		Garoff.SetTargetNode(lastSpot);
		yield return new WaitForSeconds(1.5f);

		Win();
	}

	private IEnumerator Creep1()
	{
		// Once the hero reaches MeetingPoint, three SteamoCopters spawn at MonsterSpawn2–4 in one
		// frame.
		yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint, 3f));

		Spawn(MonsterKind.SteamoCopter, Player.Computer, MonsterSpawn2);
		Spawn(MonsterKind.SteamoCopter, Player.Computer, MonsterSpawn3);
		Spawn(MonsterKind.SteamoCopter, Player.Computer, MonsterSpawn4);
	}
}
