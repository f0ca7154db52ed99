// Base of the tutorial levels: the guided steps (build a lumber mill, upgrade the tier, research
// and train units, move and shoot with the hero, heal, reinforcements, waves). Each step points at
// the control to use, waits until the player has done it and takes the pointer away.
using System.Collections;
using UnityEngine;

public class Tutorial : NativeScenario
{
    private const float WaveEvery = 30f;

    private static GameGUI Gui
    {
        get { return The.gameLogic.gui; }
    }

    protected IEnumerator Tutorial1_LumbermillConstruction(Monster speaker, BuildingSpawn spot, string text)
    {
        ShowDialog(new DialogConfig(speaker, text, 4f), false);
        Gui.AnimateSpawnButton(spot, BuildingRole.WoodGenerator, true, false);
        while (spot.building == null || spot.building.attackable.player != The.Players.Local)
        {
            yield return null;
        }
        Gui.AnimateSpawnButton(spot, BuildingRole.WoodGenerator, false, false);
    }

    protected IEnumerator Tutorial8_UpgradeLumbermill(BuildingSpawn spot, Monster speaker)
    {
        ShowDialog(new DialogConfig(speaker, "tut_upgrade_lumbermill", 4f), false);
        Gui.AnimateUpgradeIcon(spot, true, false);
        while (Building.IsAlive(spot.building) && spot.building.level < 2 && !spot.building.IsUpgrading())
        {
            yield return null;
        }
        Gui.AnimateUpgradeIcon(spot, false, false);
    }

    protected IEnumerator Tutorial2_UpgradeTier(Monster speaker, string text, string goal)
    {
        int tier = SkirmishAI.CurrentTier(The.Players.Local);
        ShowDialog(new DialogConfig(speaker, text, 4f), false);
        Gui.AnimateTierUI(true);
        while (!The.Players.Local.IsTierResearched(tier + 1))
        {
            yield return null;
        }
        Gui.AnimateTierUI(false);
        The.ui.SetGoal(goal);
    }

    protected IEnumerator Tutorial3_ResearchRevoGirls()
    {
        Gui.AnimateMonsterUI(MonsterKind.RevoGirl, true);
        while (!The.Players.Local.IsResearched(MonsterKind.RevoGirl))
        {
            yield return null;
        }
        Gui.AnimateMonsterUI(MonsterKind.RevoGirl, false);
    }

    protected IEnumerator BuildFirstRevogirl(Monster speaker)
    {
        ShowDialog(new DialogConfig(speaker, "tut_build_unit", 4f), false);
        yield return StartCoroutine(WaitForUnits(MonsterKind.RevoGirl, 1));
    }

    protected IEnumerator BuildSecondRevogirl()
    {
        yield return StartCoroutine(WaitForUnits(MonsterKind.RevoGirl, 2));
    }

    /// <summary>Points at the unit's button until the local player has count of them out.</summary>
    private IEnumerator WaitForUnits(MonsterKind kind, int count)
    {
        Gui.AnimateMonsterUI(kind, true);
        while (CountLocal(kind) < count)
        {
            yield return null;
        }
        Gui.AnimateMonsterUI(kind, false);
    }

    private static int CountLocal(MonsterKind kind)
    {
        int count = 0;
        foreach (Attackable unit in The.Cells.GetAllUnitsForPlayer(The.Players.Local))
        {
            if (unit.monster != null && unit.monster.MonsterKind == kind)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>Lets the hero walk and waits until it has left the given point.</summary>
    protected IEnumerator Tutorial5_HeroMove(Monster heroMonster, Node from)
    {
        The.ui.AllowHeroMove = true;
        ShowDialog(new DialogConfig(heroMonster, "tut_hero_move", 4f), false);
        while (Monster.IsAlive(heroMonster) && Vector3.Distance(heroMonster.transform.position, from.transform.position) < 3f)
        {
            yield return null;
        }
    }

    /// <summary>Points at the shooter's attack until it has fired once.</summary>
    protected IEnumerator Tutorial7_HeroShoot(Monster speaker, Monster shooter)
    {
        Spell shot = shooter.SpellContainer.DefaultSpell;
        if (shot == null)
        {
            yield break;
        }
        int casts = shot.CastCount;
        ShowDialog(new DialogConfig(speaker, "tut_hero_shoot", 4f), false);
        Gui.AnimateSpellUI(shot.spellKind, true);
        while (Monster.IsAlive(shooter) && shot.CastCount == casts)
        {
            yield return null;
        }
        Gui.AnimateSpellUI(shot.spellKind, false);
    }

    /// <summary>A squad joins the player; when repeat, another one every minute.</summary>
    protected IEnumerator Tutorial7_Reinforcements(bool repeat = false)
    {
        do
        {
            if (The.gameLogic.GameEnded || The.gameLogic.PreWinCalled)
            {
                yield break;
            }
            Monster leader = Spawn(MonsterKind.Hammer, Player.Human);
            for (int i = 0; i < 3; i++)
            {
                Spawn(MonsterKind.RevoGirl, Player.Human);
            }
            ShowDialog(new DialogConfig(leader, "tut_reinforcements", 3f), false);
            yield return new WaitForSeconds(60f);
        }
        while (repeat);
    }

    /// <summary>Computer waves from its spawn every half minute until the level ends.</summary>
    protected void StartWaves()
    {
        StartCoroutine(Waves());
    }

    private IEnumerator Waves()
    {
        MonsterKind[] kinds = { MonsterKind.GiantAnt, MonsterKind.ElfArcher, MonsterKind.Scorpion };
        for (int wave = 1; !The.gameLogic.GameEnded && !The.gameLogic.PreWinCalled; wave++)
        {
            yield return new WaitForSeconds(WaveEvery);
            Wave(kinds[wave % kinds.Length], 1 + wave / 2, Player.Computer, null, 1f);
        }
    }

    /// <summary>
    /// Tells the player to heal when the hero falls under half health, pointing at the healing
    /// spell until it is used; repeat keeps watching afterwards, pause holds the game for the hint.
    /// </summary>
    protected IEnumerator HeroHP(bool repeat = false, bool pause = false)
    {
        do
        {
            while (!Monster.IsAlive(hero) || hero.attackable.HpPercent >= 0.5f)
            {
                yield return new WaitForSeconds(0.5f);
            }
            if (hero.SpellContainer.Get(SpellKind.Healing) != null)
            {
                yield return ShowDialog(new DialogConfig(hero, "tut_heal", 3f, null, null, pause), false);
                Gui.AnimateSpellUI(SpellKind.Healing, true);
                while (Monster.IsAlive(hero) && hero.attackable.HpPercent < 0.5f)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                Gui.AnimateSpellUI(SpellKind.Healing, false);
            }
            while (Monster.IsAlive(hero) && hero.attackable.HpPercent < 0.5f)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        while (repeat && !The.gameLogic.GameEnded);
    }
}
