/*
 * Runs an endless fight between two fixed unit rosters. Each side starts with 100000 wood and
 * 100000 crystals. Each side auto-spawns random units from its list up to a cap and auto-casts its
 * spells every frame. Every 10 s, empty building spawns are rebuilt with their initial building
 * and owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotWarsScenario : NativeScenario
{
    protected override void StartScenario()
    {
        The.Players.Human.Increase(ResourceType.Wood, 100000);
        The.Players.Human.Increase(ResourceType.Crystal, 100000);
        The.Players.Computer.Increase(ResourceType.Wood, 100000);
        The.Players.Computer.Increase(ResourceType.Crystal, 100000);

        // Passed to AutoSpawn as its count parameter, so it is the unit cap of 30 per side.
        const int delay = 30;
        const int playerNum = (int) Player.Human;
        var units1 = new List<MonsterKind>();
        units1.Add(MonsterKind.RevoGirl);
        units1.Add(MonsterKind.SawMachine);
        units1.Add(MonsterKind.Hammer);
        units1.Add(MonsterKind.SteamoCopter);
        units1.Add(MonsterKind.Cannon);
        units1.Add(MonsterKind.SteamTank);
        units1.Add(MonsterKind.Airship);

        StartCoroutine(AutoSpawn(delay, (Player) playerNum, units1));

        const int playerNum2 = (int) Player.Computer;
        var units2 = new List<MonsterKind>();
        units2.Add(MonsterKind.Mastadont);
        units2.Add(MonsterKind.ElfArcher);
        units2.Add(MonsterKind.Scorpion);
        units2.Add(MonsterKind.Eagle);
        units2.Add(MonsterKind.Ent);
        units2.Add(MonsterKind.Druid);
        units2.Add(MonsterKind.Dragon);


        StartCoroutine(AutoSpawn(delay, (Player) playerNum2, units2));

        const int playerNum3 = (int)Player.Computer;
        var spells1 = new List<SpellKind>();
        spells1.Add(SpellKind.GlobalLightning);
        spells1.Add(SpellKind.ChainLightning);
        spells1.Add(SpellKind.BallLightning);
        spells1.Add(SpellKind.Tornado);
        spells1.Add(SpellKind.Blizzard);
        spells1.Add(SpellKind.Earthquake);
        spells1.Add(SpellKind.VolcanoEruption);

        StartCoroutine(AutoCast((Player) playerNum3, spells1));

        const int playerNum4 = (int) Player.Human;
        var spells2 = new List<SpellKind>();
        spells2.Add(SpellKind.CallTheBomb);

        StartCoroutine(AutoCast((Player) playerNum4, spells2));

        StartCoroutine(RespawnBuildings());
    }

    private IEnumerator RespawnBuildings()
    {
        while (true)
        {
            foreach (var spawn in The.gameLogic.buildingSpawns)
            {
                if (spawn.building == null)
                {
                    spawn.ImmediateBuild(spawn.InitialBuilding, The.Players.GetPlayer(spawn.InitialPlayer));
                }
            }
            yield return new WaitForSeconds(10);
        }
    }

    /// <summary>
    /// Adds 100 wood and 100 crystals to the player every second.
    /// </summary>
    private IEnumerator ResGen(Player player)
    {
        while (true)
        {
            The.Players.GetPlayer(player).Increase(ResourceType.Wood, 100);
            The.Players.GetPlayer(player).Increase(ResourceType.Crystal, 100);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Each spell is unlocked at level 1 and researched before the loop. A cast of every spell is
    /// then attempted once per frame.
    /// </summary>
    private IEnumerator AutoCast(Player player, List<SpellKind> spells)
    {
        foreach (var k in spells)
        {
            The.Players.GetPlayer(player).UnlockSpellForScene(k, 1);
            The.Players.GetPlayer(player).ResearchSpell(k);
        }

        while (true)
        {
            foreach (var spellKind in spells)
            {
                Cast(spellKind, player, null, false);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Picks a random kind each pass; the integer Range excludes its upper bound, so every index
    /// can be chosen. At 10 units or fewer, one unit spawns per pass with no delay. Above 10, the
    /// kind's build time is waited before spawning and its cooldown after. No spawn happens while
    /// the count is at or above the cap.
    /// </summary>
    private IEnumerator AutoSpawn(int count, Player player, List<MonsterKind> allowed)
    {
        int i = 0;
        while (true)
        {
            var next = allowed[UnityEngine.Random.Range(0, allowed.Count)];
            var config = MonstersSetup.GetMonsterConfig(next, true);
            if (GetUnitCount(player) > 10)
            {
                yield return new WaitForSeconds(config.BuildTime);
            }
            while (GetUnitCount(player) >= count)
            {
                yield return null;
            }

            i++;
            Spawn(next, player, null, false, 1);
            if (GetUnitCount(player) > 10)
            {
                yield return new WaitForSeconds(config.BuildCooldown);
            }
        }
    }
}
