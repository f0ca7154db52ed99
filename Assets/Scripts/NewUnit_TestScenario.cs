/*
 * Test setup that spawns the human hero and a single computer-owned Hammer monster.
 */
using UnityEngine;

class NewUnit_TestScenario : NativeScenario
{
    protected override void StartScenario()
    {
        SpawnHero(Player.Human, null);
        Spawn(MonsterKind.Hammer, Player.Computer);
    }
}
