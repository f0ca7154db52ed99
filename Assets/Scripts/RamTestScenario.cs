/*
 * Starts a scenario whose only setup is disabling fog of war for the local player.
 */
using UnityEngine;

public class RamTestScenario : NativeScenario
{
    protected override void StartScenario()
    {
        The.Players.Local.Vision.DisableFog();
    }
}
