/*
 * Runs a scenario that does auto research, spawns the human hero and then hands timed spawning to
 * a coroutine. The coroutine spawns one Mastadont wave for the computer, waits one second and then
 * waits two more before it ends. Its whole run takes about three seconds from the start.
 */
using System.Collections;
using UnityEngine;

public class RalrizoScenario : NativeScenario
{
    public Node weaponDrop;
    public Transform weaponPrefab;
    protected override void StartScenario()
    {
        DevSetup.AutoResearch();
        SpawnHero(Player.Human, null);
        // This is started last, so the coroutine's first spawn happens only after research is done
        // and the hero exists.
        StartCoroutine(MainScenario());
    }
    IEnumerator MainScenario()
    {
        var wiAlienGun = new WaveInfo(MonsterKind.AlienWithGun, The.Players.Computer);
        var WIComputerEntBoss = new WaveInfo(MonsterKind.EntBoss, The.Players.Computer);
        var wiTreeGuard = new WaveInfo(MonsterKind.Ent, The.Players.Computer);
        var WIComputerScorpionBoss = new WaveInfo(MonsterKind.ScorpionBoss, The.Players.Computer);
        var wiScorpion = new WaveInfo(MonsterKind.Scorpion, The.Players.Computer); 
        var wiElephant = new WaveInfo(MonsterKind.Mastadont, The.Players.Computer);
        var wiRevoGirl = new WaveInfo(MonsterKind.RevoGirl, The.Players.Human);
        var wiAirship = new WaveInfo(MonsterKind.Airship, The.Players.Human);        
        SpawnWave(wiElephant, 1, 1);
        yield return new WaitForSeconds(1);

        for (int i = 0; i < 1; i++)
        {
            yield return new WaitForSeconds(2);
        }
    }
}
