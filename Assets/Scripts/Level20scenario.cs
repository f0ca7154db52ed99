/*
 * Scripts one level: after three intro lines, it sets the goal and places nine elf archers that
 * alternate between plain and boss kinds, each with simple AI and movement off. When the default
 * win condition completes, the ending walks the hero right until it is within 12 units of SpawnP
 * and spawns a neutral elf party that heads for the Meet nodes. It then moves all but the Elf to
 * the AgainstAll player and bars further spells on the archer bosses and mastadonts. The hero's
 * closing line and Win follow. The lose coroutine runs alongside and calls Lose three seconds
 * after the default lose condition completes.
 */
using UnityEngine;
using System.Collections;

class Level20scenario : NativeScenario
{
	public Node HeroSpawn;
	public Node MeetingPoint;
	public Node MeetingPoint1;
	public Node MeetingPoint2;
	public Node SpawnP;
    public Node SpawnP1;
    public Node SpawnP2;
    public Node SpawnP3;
    public Node SpawnP4;
    public Node SpawnP5;
	public Node Meet;
    public Node Meet1;
    public Node Meet2;
    public Node Meet2up;
    public Node Meet3;
    public Node Meet4;
    public Node Meet5;
	
	public Node MonsterSpawn;
	public Node MonsterSpawn1;
	public Node MonsterSpawn2;
	public Node MonsterSpawn3;
	public Node MonsterSpawn4;
	public Node MonsterSpawn5;
	public Node MonsterSpawn6;
	public Node MonsterSpawn7;
	public Node MonsterSpawn8;
	
	public AudioClip helloSound;
	

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
		
	}

	IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_20_in_01_vince", 3.5f, null, "start"), new DialogConfig(hero, "hum_mis_20_in_02_vince", 4f, null, "start"), new DialogConfig(hero, "hum_mis_20_in_03_vince", 4.5f, null, "start")));
		yield return new WaitForSeconds(1f);
		The.ui.SetCinematicMode(false);
		
		The.ui.SetGoal("tut_step_07R_goa_02");
		// Creep1 does all its work in one frame and is not awaited.
		StartCoroutine(Creep1());
	}

	IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		yield return new WaitForSeconds(3f);
		Lose();
	}

	IEnumerator WinCondition()
	{

		yield return DefaultWinCondition();
		
		PreWin();
		
		MoveAllMonstersToRight();
		The.ui.SetCinematicMode(true);
		GameLogic.CollectAllResources();
		yield return new WaitForSeconds(1.5f);
		The.ui.CameraFollow(Meet.transform, 25, 0);
		The.ui.LockCamera();
		
		// The hero steps right one frame at a time until it is within 12 units of SpawnP. Each
		// frame also checks the static hero reference for null.
		while (NativeScenario.hero != null && Vector3.Distance(hero.transform.position, SpawnP.transform.position) > 12)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}
		
		yield return new WaitForSeconds(1f);
		
		// Each neutral unit gets its own Meet node as a target. Atara heads for Meet, the node the
		// camera is locked on.
		Monster Druid1 = Spawn(MonsterKind.Druid, Player.Neutral, SpawnP1, false);
		Monster Druid2 = Spawn(MonsterKind.Druid, Player.Neutral, SpawnP3, false);
		Monster Archer1 = Spawn(MonsterKind.ElfArcherBoss, Player.Neutral, SpawnP2, false);
		Monster Archer2 = Spawn(MonsterKind.ElfArcherBoss, Player.Neutral, SpawnP4, false);
		Monster Atara = Spawn(MonsterKind.Elf, Player.Neutral, SpawnP, false);
		Monster Masta1 = Spawn(MonsterKind.Mastadont, Player.Neutral, SpawnP2, false);
		Monster Masta2 = Spawn(MonsterKind.Mastadont, Player.Neutral, SpawnP5, false);
		
		
		Druid1.SetTargetNode(Meet1);
		Druid2.SetTargetNode(Meet2up);
		Archer1.SetTargetNode(Meet2);
		Archer2.SetTargetNode(Meet4);
		Masta1.SetTargetNode(Meet3);
		Masta2.SetTargetNode(Meet5);
		Atara.SetTargetNode(Meet);
		
		yield return new WaitForSeconds(5f);
		
		// After 5 seconds of walking, every unit spawned here except Atara moves to the AgainstAll
		// player, and Atara stays neutral.
		Druid1.SetPlayer(The.Players.GetPlayer(Player.AgainstAll));
		Druid2.SetPlayer(The.Players.GetPlayer(Player.AgainstAll));
		Archer1.SetPlayer(The.Players.GetPlayer(Player.AgainstAll));
		Archer2.SetPlayer(The.Players.GetPlayer(Player.AgainstAll));
		Masta1.SetPlayer(The.Players.GetPlayer(Player.AgainstAll));
		Masta2.SetPlayer(The.Players.GetPlayer(Player.AgainstAll));
		
		yield return new WaitForSeconds(0.5f);
		
		// Only the archer bosses and mastadonts have AllowNextSpell turned off; the two druids
		// keep theirs.
		Archer1.SpellContainer.AllowNextSpell = false;
		Archer2.SpellContainer.AllowNextSpell = false;
		Masta1.SpellContainer.AllowNextSpell = false;
		Masta2.SpellContainer.AllowNextSpell = false;
		
		
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(NativeScenario.hero, "hum_mis_20_ou_01_vince", 1.5f, null, "end")));
		
		
		
		yield return new WaitForSeconds(1.5f);
		Win();
	}
	
	IEnumerator Creep1()
	{
	// Each archer gets SimpleAi and AllowMove = false before Enable, so its AI starts with
	// movement already off. The even-numbered ones (cr2, cr4, cr6, cr8) are the boss kind.
	Monster cr1 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn, true);
	cr1.SetSimpleAi();
	cr1.ai.AllowMove = false;
	cr1.ai.Enable();
	
	Monster cr2 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn1, true);
	cr2.SetSimpleAi();
	cr2.ai.AllowMove = false;
	cr2.ai.Enable();
	
	Monster cr3 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, true);
	cr3.SetSimpleAi();
	cr3.ai.AllowMove = false;
	cr3.ai.Enable();
	
	Monster cr4 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn3, true);
	cr4.SetSimpleAi();
	cr4.ai.AllowMove = false;
	cr4.ai.Enable();
	
	Monster cr5 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn4, true);
	cr5.SetSimpleAi();
	cr5.ai.AllowMove = false;
	cr5.ai.Enable();
	
	Monster cr6 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn5, true);
	cr6.SetSimpleAi();
	cr6.ai.AllowMove = false;
	cr6.ai.Enable();
	
	Monster cr7 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn6, true);
	cr7.SetSimpleAi();
	cr7.ai.AllowMove = false;
	cr7.ai.Enable();
	
	Monster cr8 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn7, true);
	cr8.SetSimpleAi();
	cr8.ai.AllowMove = false;
	cr8.ai.Enable();
	
	Monster cr9 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn8, true); 	
	cr9.SetSimpleAi(); 	
	cr9.ai.AllowMove = false; 	
	cr9.ai.Enable();
		
		
		yield break;
	}
	
}
