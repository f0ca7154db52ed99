/*
 * Scripts a level as coroutines that all start together. The main story spawns an allied unit that
 * follows the hero and plays an intro dialogue. It then runs a chain of building and upgrade
 * tutorial steps before enemy waves begin. Separate loops watch the ally's health, the win
 * condition and the lose condition in parallel. The field Nica is shared state: MainScenario sets
 * it, and the tutorial, the health loop and the win dialogue all read it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
internal class Level02scenario : Tutorial
{
    public BuildingSpawn LumbermillPoint;    
    public Node HeroSpawn;
    public Node MeetingPoint;
  public Node CharlieSpawnPoint;
  public Node MonsterSpawn;
  public Node MonsterSpawn1;
  public Node MonsterSpawn2;
  public Node MonsterSpawn3;

  public Node AmbushSpawn;
  public Node AmbushSpawn1;
  public Node AmbushSpawn2;
  public Node AmbushSpawn3;
  public Node AmbushSpawn4;

  public Slot NatureMain;

  private Monster Nica;
  private bool upgraded = false;


  /// <summary>
  /// Three computer archers are placed first. MainScenario runs synchronously up to its first
  /// yield, so Nica is assigned before WinCondition and the other loops are started.
  /// </summary>
  protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn1, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, true);


        StartCoroutine(MainScenario());
        StartCoroutine(WinCondition());
        StartCoroutine(LoseCondition());

        StartCoroutine(HeroHP( true ));
    }

    /// <summary>
    /// Each step waits for the one before it to finish, so waves start only after the tier upgrade.
    /// Reinforcements are started without being awaited, so they run alongside the waves.
    /// </summary>
    IEnumerator Tutorial()
    {
        yield return StartCoroutine(InitialCinematic());
        yield return StartCoroutine(Tutorial1_LumbermillConstruction(Nica, LumbermillPoint, "hum_mis_02_ig_02_nica"));        
        yield return StartCoroutine(Tutorial8_UpgradeLumbermill(LumbermillPoint, NativeScenario.hero));
        yield return StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));
        StartWaves();
        StartCoroutine(Tutorial7_Reinforcements(true));        
    }

    IEnumerator InitialCinematic()
    {
        
        BottomPanel.GetInstance().UpdateSpellButtons();
        yield return new WaitForSeconds(0.5f);
        
        SimpleDialog dlg = Dialogs.MakeSimple(new DialogConfig(NativeScenario.hero, "hum_mis_02_ig_01_nica" , 100f));
        yield return new WaitForSeconds(0.5f);
        
        // Steps the hero right one frame at a time until it is within 5 units of the lumbermill
        // point. The null check ends the walk if the hero is gone, which keeps the coroutine from
        // stalling.
        while (NativeScenario.hero != null && Vector3.Distance(NativeScenario.hero.transform.position, LumbermillPoint.transform.position) > 5.0f)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        // Cinematic mode turns off and the dialog closes one second after the hero arrives. Input
        // is handed back only then.
        yield return new WaitForSeconds(1.0f);
        The.ui.SetCinematicMode(false);
        dlg.Close();
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);

        // With a 2500 maximum, the 0.65, 0.45 and 0.25 thresholds in GirlHP come to 1625, 1125 and
        // 625 HP if they are taken as fractions of this maximum.
        Nica = Spawn(MonsterKind.RevoGirl, Player.HumanAlly, null);
        Nica.attackable.SetMaxHpCinematic(2500);
        Nica.attackable.AutoHealSpeed = 50;
        Nica.Follow(NativeScenario.hero.graphTraveler, 2.5f);

        StartCoroutine(GirlHP());

        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.RevoGirl, 3.0f));

        yield return StartCoroutine(ShowDialogsList(0.5f,
                    new DialogConfig[]{new DialogConfig (Nica, "hum_mis_02_in_01_nica", 2.5f, null, "level02_intro"),
                                       new DialogConfig (NativeScenario.hero, "hum_mis_02_in_02_vince", 2.5f, null, "level02_intro"),
                                       new DialogConfig (Nica, "hum_mis_02_in_03_nica", 3f, null, "level02_intro"),  
                                       new DialogConfig (NativeScenario.hero, "hum_mis_02_in_04_vince", 3f, null, "level02_intro"),            }));

        StartCoroutine(Tutorial());
    }


    /// <summary>
    /// Comments at 0.65 and 0.45 health. Below 0.25 she stops fighting, becomes invulnerable, and
    /// walks left for 4.5 seconds after her line. She then faces the hero and waits for auto-heal
    /// to bring her back to 0.5 before rejoining at a 3-unit follow distance.
    /// </summary>
    IEnumerator GirlHP()
    {
        yield return new WaitForSeconds(0.05f);
        yield return StartCoroutine(WaitForUnitHpLessPercent(Nica.attackable, 0.65f));

        yield return ShowDialog(new DialogConfig(Nica, "gir_hp_dia_01", 2f), false);

        yield return StartCoroutine(WaitForUnitHpLessPercent(Nica.attackable, 0.45f));

        yield return ShowDialog(new DialogConfig(Nica, "gir_hp_dia_02", 2f), false);

        yield return StartCoroutine(WaitForUnitHpLessPercent(Nica.attackable, 0.25f));

        // The AI is disabled before the scripted retreat so it cannot override the movement
        // commands that follow.
        Nica.ai.Disable();        
        Nica.attackable.SetInvul();
        Nica.StartMove(GraphDirection.Left,true);

        yield return ShowDialog(new DialogConfig(Nica, "gir_hp_dia_03", 1.5f), false);

        yield return new WaitForSeconds(4.5f);

        Nica.StopMove();

        Nica.StartLookAtTarget(NativeScenario.hero.attackable);

        yield return StartCoroutine(WaitForUnitHpMorePercent(Nica.attackable, 0.5f));

        Nica.ai.Enable();   
        Nica.Follow(NativeScenario.hero.graphTraveler, 3f);     

        yield return ShowDialog(new DialogConfig(Nica, "gir_hp_dia_04", 2f), false);

        yield return StartCoroutine(WaitForUnitHpMorePercent(Nica.attackable, 0.65f));

        // Undoes the SetInvul from the retreat. Starting a fresh copy of this coroutine re-arms
        // the thresholds for the next time she is wounded.
        Nica.attackable.RestoreCategory();

        StartCoroutine(GirlHP());
    }









    IEnumerator LoseCondition()
    {
      // After the default lose check completes, the level switches to cinematic mode and pauses
      // for three seconds before calling Lose.
      yield return StartCoroutine(DefaultLoseCondition());

      The.ui.SetCinematicMode( true );

      yield return new WaitForSeconds( 3.0f );

      Lose();
    }

    IEnumerator WinCondition()
    {
      yield return DefaultWinCondition();

      // PreWin is called and the monsters are sent right before the outro plays. Win follows only
      // after all three lines and one more second.
      PreWin();

      MoveAllMonstersToRight();

      yield return new WaitForSeconds(1f);

      The.ui.SetCinematicMode( true );

      yield return StartCoroutine( ShowDialogsList(0.5f,
                new DialogConfig[]{ new DialogConfig (Nica, "hum_mis_02_ou_01_nica", 4f, null, "win"),
                                    new DialogConfig (NativeScenario.hero, "hum_mis_02_ou_02_vince", 2f, null, "win"),
                                    new DialogConfig (Nica, "hum_mis_02_ou_03_nica", 3.5f, null, "win")}));

      yield return new WaitForSeconds( 1f );


      Win();
    }

    public override void OnStartLevel()
    {

    }
}
