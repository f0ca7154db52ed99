/*
 * Sets up a scenario in which both sides start from DevSetup.HumanRace progress. On start, it
 * launches the coroutine that respawns the human hero and then runs auto research.
 */
using System.Collections;
using UnityEngine;

public class LanvavanScenario : NativeScenario
{
    public Node node1;
    public Node node2;

    public Transform DialogPrefab;

    public override InitialProgress HumanPlayer { get { return DevSetup.HumanRace; } }
    public override InitialProgress ComputerPlayer { get { return DevSetup.HumanRace; } }

    protected override void StartScenario()
    {
        // StartCoroutine runs RespawnHero up to its first yield before AutoResearch is called, so
        // that first part sees the state from before research.
        StartCoroutine(RespawnHero(The.Players.Human, 0, 2));
        DevSetup.AutoResearch();
    }
    IEnumerator Scenario()
    {
        for (int i = 0; i < 10; i++)
        {
            Spawn(MonsterKind.Scorpion, Player.Computer);
            yield return new WaitForSeconds(1);
        }
    }
}
