/*
 * Runs mission 22 with the same frame as mission 21: hero spawn, then parallel intro, lose and win
 * coroutines. The intro makes Atara a following ally, then starts the enemy setup, healing, her
 * self-heal and her death-and-return cycle. Enemies here are stationary cannons and RevoGirls
 * spawned all at once. On victory a saw-machine crystal is spawned, and Atara is brought back if
 * dead so she can speak in the closing dialog. Atara1 and win are the shared state, as in mission
 * 21.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class Level22scenario : NativeScenario
{
	public AudioClip Lightning;

	public Node HeroSpawn;

	public Node Main;

	public Node AtaraSpawn;

	public Node MeetingPoint;

	public Node MeetingPoint1;

	public Node MeetingPoint2;

	public Node MonsterSpawn1_1;

	public Node MonsterSpawn1_2;

	public Node MonsterSpawn1_3;

	public Node MonsterSpawn2_1;

	public Node MonsterSpawn2_2;

	public Node MonsterSpawn2_3;

	public Node Spawn1;

	public Node Spawn2;

	public Node Spawn3;

	public Node Spawn4;

	public Node Spawn5;

	/// <summary>
	/// Written only by WinCondition. AtaraGone reads it before each cycle and after its 15-second
	/// wait.
	/// </summary>
	public bool win;

	/// <summary>
	/// Replaced on each respawn by AtaraGone or WinCondition. AtaraHP rereads it on every loop
	/// pass.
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

		// Spawned Neutral, then moved to HumanAlly with AI off, so only Follow moves her.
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
			new DialogConfig(hero, "hum_mis_22_in_01_vince", 3f, null, "start"),
			new DialogConfig(Atara1, "hum_mis_22_in_02_atara", 3f, null, "start")
		}));

		yield return new WaitForSeconds(1f);

		The.ui.SetCinematicMode(false, false);
		The.ui.SetGoal("tut_step_07R_goa_02");

		StartCoroutine(Creep1());

		// The argument is evaluated once, so this healer keeps the first Atara instance after any
		// respawn.
		StartCoroutine(HealHeroWithMonster(Atara1));
		StartCoroutine(AtaraHP());
		StartCoroutine(AtaraGone());
	}

	/// <summary>
	/// Every 2 seconds, if Atara lives, waits for HP below half and energy above half. It then
	/// self-casts Healing and holds invulnerability until HP is back above half. Each wait is bound
	/// to the attackable current when it starts.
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
		// Below 25% HP: invulnerability, lightning effect and sound, hide after 0.1 s, destroy 0.5
		// s later. After 15 s a replacement appears at HeroSpawn unless the mission is won. If win
		// turns true meanwhile, the else branch yields one frame and the loop exits.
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
				// 0.1 s, follows and turns vulnerable 2 s later, and rejoins HumanAlly only once
				// the hero is seen with it.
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

		// The crystal is spawned for Player.Human at Main with a slow speed before win is set and
		// before monsters are moved left.
		Monster CRY = Spawn(MonsterKind.SawMachineCrystal, Player.Human, Main);
		CRY.graphTraveler.SetSpeed(.5f);
		win = true;

		MoveAllMonstersToLeft();

		The.ui.SetCinematicMode(true, false);

		GameLogic.CollectAllResources();

		yield return new WaitForSeconds(1.5f);

		// Walks the hero right one frame at a time until within 5 units of Main. The loop checks
		// only that hero is not null.
		while (hero != null && Vector3.Distance(hero.transform.position, Main.transform.position) > 5f)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		// win is already set, so AtaraGone will not bring her back. This block respawns a dead
		// Atara at AtaraSpawn for the closing dialog. Here she stays Neutral and invulnerable,
		// since nothing calls SetPlayer or ClearInvul.
		if (!Atara1.IsAlive())
		{
			Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, AtaraSpawn, false);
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

			yield return new WaitForSeconds(0.5f);

			// Atara follows the hero
			Atara1.Follow(hero.graphTraveler);
		}

		// Runs after the optional respawn, so Atara1 refers to a live Atara when her line is
		// shown.
		yield return StartCoroutine(ShowDialogsList(0.5f, new[]{
			new DialogConfig(hero, "hum_mis_22_ou_01_vince", 2f, null, "start"),
			new DialogConfig(Atara1, "hum_mis_22_ou_02_atara", 2.5f, null, "start"),
			new DialogConfig(hero, "hum_mis_22_ou_03_vince", 3.5f, null, "start")
		}));

		yield return new WaitForSeconds(2f);

		Win();
	}

	/// <summary>
	/// Each of the ten units gets simple AI with AllowMove off and then AI enabled, so it fights
	/// where it stands. All of them spawn in the first frame, and the coroutine ends right after.
	/// </summary>
	private IEnumerator Creep1()
	{
		Monster Cr1 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn1_1);
		Cr1.SetSimpleAi();
		Cr1.ai.AllowMove = false;
		Cr1.ai.Enable();

		Monster Cr2 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn1_2);
		Cr2.SetSimpleAi();
		Cr2.ai.AllowMove = false;
		Cr2.ai.Enable();

		Monster Cr3 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn2_1);
		Cr3.SetSimpleAi();
		Cr3.ai.AllowMove = false;
		Cr3.ai.Enable();

		Monster Cr4 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn2_2);
		Cr4.SetSimpleAi();
		Cr4.ai.AllowMove = false;
		Cr4.ai.Enable();

		Monster Cr5 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn2_3);
		Cr5.SetSimpleAi();
		Cr5.ai.AllowMove = false;
		Cr5.ai.Enable();
		
		Monster Gr1 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn1);
		Gr1.SetSimpleAi();
		Gr1.ai.AllowMove = false;
		Gr1.ai.Enable();

		Monster Gr2 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn2);
		Gr2.SetSimpleAi();
		Gr2.ai.AllowMove = false;
		Gr2.ai.Enable();

		Monster Gr3 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn3);
		Gr3.SetSimpleAi();
		Gr3.ai.AllowMove = false;
		Gr3.ai.Enable();

		Monster Gr4 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn4);
		Gr4.SetSimpleAi();
		Gr4.ai.AllowMove = false;
		Gr4.ai.Enable();

		Monster Gr5 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn5);
		Gr5.SetSimpleAi();
		Gr5.ai.AllowMove = false;
		Gr5.ai.Enable();

		yield break;
	}
}
