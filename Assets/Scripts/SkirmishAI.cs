// The computer player's economy: with its own resources it researches tiers and units, builds on
// free slots, upgrades its buildings and trains units. Added by GameLogic.AddComputerAI.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start launches Run, which calls Think once per interval. Each Think takes at most one successful
/// action, because its steps are chained and return on the first success.
/// </summary>
public class SkirmishAI : MonoBehaviour
{
    private const float Tick = 1f;
    private const float TierEverySeconds = 60f;
    /// <summary>
    /// Below this many non-hero units, training comes before research and building.
    /// </summary>
    private const int SmallArmy = 6;

    internal PlayerClass player;
    internal SkirmishConfig config;
    /// <summary>
    /// Set by Init; ResearchTier measures elapsed time from it.
    /// </summary>
    private float startTime;

    internal void Init(PlayerClass aiPlayer, SkirmishConfig skirmishConfig)
    {
        player = aiPlayer;
        config = skirmishConfig ?? new SkirmishConfig();
        startTime = Time.time;
    }

    private void Start()
    {
        // Run reads player at once through ThinkEvery, so Init must be called before Start.
        StartCoroutine(Run());
    }

    // How often the computer decides, by the difficulty it plays at; a side's helper AI keeps the
    // plain pace.
    private float ThinkEvery()
    {
        if (player.Control != PlayerControl.Computer)
        {
            return Tick;
        }
        switch (player.DifficultyLevel)
        {
            case DifficultyLevel.Easy:
                return 4f * Tick;
            case DifficultyLevel.Normal:
                return 2f * Tick;
            case DifficultyLevel.Hard:
                return 1.5f * Tick;
            default:
                return Tick;
        }
    }

    private IEnumerator Run()
    {
        // The interval is fixed when the coroutine starts, so a later change of difficulty does
        // not alter it.
        var delay = new WaitForSeconds(ThinkEvery());
        while (true)
        {
            yield return delay;
            // The round is skipped rather than the loop left, so the AI waits out the time before
            // the start and while disabled; the coroutine never ends by itself.
            if (player == null || The.gameLogic == null || !The.gameLogic.GameStarted || The.gameLogic.GameEnded || !enabled)
            {
                continue;
            }
            if (!Building.IsAlive(player.Main))
            {
                continue;
            }
            Think();
        }
    }

    /// <summary>
    /// One decision round: a first wood producer, then a small army, then the economy grows;
    /// what is left trains units.
    /// </summary>
    internal void Think()
    {
        // Without a wood producer, building comes first. If no slot can take one, Build may still
        // put up another role, since it tries the whole build order on each slot.
        if (!HasBuilding(BuildingRole.WoodGenerator) && Build())
        {
            return;
        }
        if (CountArmy() < SmallArmy && Train())
        {
            return;
        }
        // Because of the short-circuit, tier research outranks unit research, building and
        // upgrading.
        if (ResearchTier() || ResearchUnits() || Build() || Upgrade())
        {
            return;
        }
        Train();
    }

    private bool HasBuilding(BuildingRole role)
    {
        foreach (BuildingSpawn spawn in The.gameLogic.buildingSpawns)
        {
            if (Building.IsAlive(spawn.building) && spawn.building.attackable.player == player && spawn.building.buildingRole == role)
            {
                return true;
            }
        }
        return false;
    }

    private int CountArmy()
    {
        int count = 0;
        // Counts the side's units that have a monster and are not the hero.
        foreach (Attackable unit in The.Cells.GetAllUnitsForPlayer(player))
        {
            if (unit.monster != null && !unit.IsHero())
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>The tier is the main building's: it is upgraded as time goes on, from InitialTier up.</summary>
    private bool ResearchTier()
    {
        // One more tier is wanted each minute. With InitialTier 1, after 150 s the wanted value is
        // 3.5, which floors to 3, so a side at tier 2 upgrades its main building.
        float wanted = config.InitialTier + (Time.time - startTime) / TierEverySeconds;
        Building main = player.Main;
        return CurrentTier(player) < Mathf.FloorToInt(wanted) && !main.IsUpgrading() && main.IsAllowedToUpgrade() && main.Upgrade();
    }

    internal static int CurrentTier(PlayerClass side)
    {
        // Counts up from tier 1 while the next tier is researched. With tiers 2 and 4 researched
        // but not 3, the result is 2.
        int tier = 1;
        while (side.IsTierResearched(tier + 1))
        {
            tier++;
        }
        return tier;
    }

    private bool ResearchUnits()
    {
        // Researches the first unresearched kind in the current tier's list for the race, one per
        // round.
        foreach (MonsterKind kind in TiersSetup.GetMonsters(player.Race, CurrentTier(player)))
        {
            if (!player.IsResearched(kind) && player.ResearchMonster(kind))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Builds on the first free slot it may use, resource producers first.</summary>
    private bool Build()
    {
        // Slots are tried in buildingSpawns order. A free slot where no role can be built now is
        // passed over for the next one.
        foreach (BuildingSpawn spawn in The.gameLogic.buildingSpawns)
        {
            if (spawn.building != null || !spawn.IsAllowedToBuid(player))
            {
                continue;
            }
            foreach (BuildingRole role in BuildOrder())
            {
                if (spawn.IsAllowedToBuidNow(role, player) && spawn.Build(role, player))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static IEnumerable<BuildingRole> BuildOrder()
    {
        // The wood producer comes first, then the other roles in the enum's value order, with Main
        // and None left out.
        yield return BuildingRole.WoodGenerator;
        foreach (BuildingRole role in Enum.GetValues(typeof(BuildingRole)))
        {
            if (role != BuildingRole.WoodGenerator && role != BuildingRole.Main && role != BuildingRole.None)
            {
                yield return role;
            }
        }
    }

    private bool Upgrade()
    {
        foreach (BuildingSpawn spawn in The.gameLogic.buildingSpawns)
        {
            Building building = spawn.building;
            // Main is left out here because its upgrade is the tier research done by ResearchTier.
            if (Building.IsAlive(building) && building.attackable.player == player && building.buildingRole != BuildingRole.Main && !building.IsUpgrading()
                && building.IsAllowedToUpgrade() && building.Upgrade())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Trains one unit it can pay for (leaving what the hero saves for), picked at random.</summary>
    private bool Train()
    {
        var ready = new List<Spell>();
        // Collects every unit spell castable now whose cost keeps the reserve, then casts one at
        // random. Range with ints excludes its upper bound, so any index it returns is valid.
        foreach (Spell spell in player.UnitBuildContainer.allSpells)
        {
            if (spell.CanCast() && FitsWithReserve(spell.CastCost))
            {
                ready.Add(spell);
            }
        }
        if (ready.Count == 0)
        {
            return false;
        }
        return ready[UnityEngine.Random.Range(0, ready.Count)].Cast();
    }

    private bool FitsWithReserve(GameResources cost)
    {
        GameResources reserved = player.Reserved;
        if (reserved == null)
        {
            return true;
        }
        foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
        {
            // Energy is not checked. For every other resource, what remains after paying must stay
            // at or above the reserve: with 100 wood, a cost of 40 and 70 reserved, 60 would
            // remain, so the spell is refused.
            if (type != ResourceType.Energy && player.Resources[type] - cost[type] < reserved[type])
            {
                return false;
            }
        }
        return true;
    }
}
