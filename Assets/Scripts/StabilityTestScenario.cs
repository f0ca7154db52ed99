/*
 * Spawns ten units of each testable monster kind, one per frame, for the computer along the Left
 * to Right graph edge. It logs the time of the first spawn and destroys all units before the next
 * kind. Kinds without a config, the Empty and MonsterCount values, and the Effects and Aliens
 * races are skipped. A "Test passed" dialog from the human hero follows the last kind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StabilityTestScenario : NativeScenario
{
    public Texture2D PlayIccon;

    protected override void StartScenario()
    {
        The.Players.Local.Vision.DisableFog();
        StartCoroutine(AddUnits());
    }

    /// <summary>
    /// Offset of the next spawned unit along the edge, advanced by Add and reset by RemoveMobs.
    /// </summary>
    private float lastPos;

    private IEnumerator AddUnits()
    {
        foreach (MonsterKind unit in System.Enum.GetValues(typeof(MonsterKind)))
        {
            if (unit != MonsterKind.Empty && unit !=  MonsterKind.MonsterCount &&
                MonstersSetup.GetMonsterConfig(unit, true) != null)
            {
                var config = MonstersSetup.GetMonsterConfig(unit, true);
                if (config.UnitConfig.Race != Race.Effects && config.UnitConfig.Race != Race.Aliens)
                {
                    yield return StartCoroutine(TestUnit(unit));
                    RemoveMobs();
                }
            }
        }

        var hero = SpawnHero(Player.Human);
        ShowDialog(new DialogConfig(hero, "Test passed", 10, null));
    }

    /// <summary>
    /// started is taken right before the first Add, so the logged time covers the first spawn of
    /// the kind.
    /// </summary>
    private IEnumerator TestUnit(MonsterKind unit)
    {
        var started = Time.realtimeSinceStartup;
        for (int i = 0; i < 10; i++)
        {
            Add(unit);
            DisplayUnitCount(unit.ToString());
            if (i == 0)
            {
                Debug.Log("TestUnit " + unit + " " + (Time.realtimeSinceStartup - started));
            }
            yield return null;
        }
    }

    /// <summary>
    /// Locked units have death unlocked before Destroy. lastPos is reset so the next kind starts
    /// again at the Left node.
    /// </summary>
    private void RemoveMobs()
    {
        foreach (var attackable in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (attackable.monster != null)
            {
                if (attackable.monster.IsLocked())
                {
                    attackable.monster.UnlockDeath();
                }
                attackable.monster.Destroy();
            }
        }
        lastPos = 0;
    }

    /// <summary>
    /// The offset grows by 0.6 divided by the edge length. With an edge of length 6 that is 0.1 per
    /// unit, so ten units reach 0.9. A null spawn leaves the offset unchanged.
    /// </summary>
    private void Add(MonsterKind monsterKind)
    {
        var spawn = Spawn(monsterKind, Player.Computer, The.AllGraph.Left, true, 1);
        if (spawn != null)
        {
            var edge = The.AllGraph.Left.GetEdge(The.AllGraph.Right);
            spawn.graphTraveler.SetGraphPosition(new GraphPosition(edge, The.AllGraph.Left, lastPos));
            lastPos += 0.6f / edge.Length;
        }
    }

    /// <summary>
    /// The message shows the total Monster count, the size of the unfilled set (0) and the name,
    /// e.g. "10/0 Hammer", under key "unitCount".
    /// </summary>
    private static void DisplayUnitCount(string s)
    {
        var monsters = new HashSet<MonsterKind>();
        var totalUnits = FindObjectsOfType(typeof(Monster)).Length;
        The.ui.messages.Add(totalUnits + "/" + monsters.Count + " " + s,
            MessageKind.SubCentred, "unitCount");
    }
}
