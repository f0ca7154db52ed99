/*
 * Runs an unattended match with both sides driven by computer AI at tier 4.5, all content unlocked
 * and fog disabled, and the camera following the local hero. A loop every 5 s tops up each side's
 * Main HP and resets resources in favour of the weaker army.
 */
using System.Collections;
using UnityEngine;

internal class BotWars2Scenario : NativeScenario
{
    public override InitialProgress HumanPlayer
    {
        get { return DevSetup.HumanRace; }
    }

    public override InitialProgress ComputerPlayer
    {
        get { return DevSetup.NatureRace; }
    }

    protected override void StartScenario()
    {
        The.Players.Human.UnlockAll();
        The.Players.Computer.UnlockAll();

        The.Players.Human.ResearchDefaultAttack(DevSetup.InitialSpells[The.Players.Human.Race]);
        The.Players.Computer.ResearchDefaultAttack(DevSetup.InitialSpells[The.Players.Computer.Race]);

        The.Players.Local.Vision.DisableFog();
        The.gameLogic.AddComputerAI(The.Players.Human, new SkirmishConfig { InitialTier = 4.5f });
        The.gameLogic.AddComputerAI(The.Players.Computer, new SkirmishConfig { InitialTier = 4.5f });
        The.Players.Human.Control = PlayerControl.Computer;

        StartCoroutine(RespawnHero(The.Players.Human, 0, 1f, false));
        StartCoroutine(RespawnHero(The.Players.Computer, 0, 1f, false));
        The.gameLogic.cameraScroller.FollowHero(The.Players.Local.Hero, 1, 2f);
        StartCoroutine(AddMoney());
    }

    /// <summary>
    /// Each side's share is the opponent's fraction of total army power. For example, human 300 and
    /// computer 100 give the human 0.25, that is 500 wood and 500 crystals, and the computer 0.75,
    /// that is 1500 each. Resources are replaced, not added. The 0.0001 keeps the division defined
    /// when both armies are 0, giving both sides 0.
    /// </summary>
    private IEnumerator AddMoney()
    {
        while (true)
        {
            var humanArmy = The.Players.Human.AverageArmyPower;
            var computerArmy = The.Players.Computer.AverageArmyPower;
            var human = Mathf.Clamp01(computerArmy / (humanArmy + computerArmy + 0.0001f));
            var computer = Mathf.Clamp01(humanArmy / (humanArmy + computerArmy + 0.0001f));
            
            The.Players.Human.Resources = new ProtectedResources((int)(2000f * human), (int)(2000f * human));
            The.Players.Computer.Resources = new ProtectedResources((int)(2000f * computer), (int)(2000f * computer));
            The.Players.Human.Main.attackable.AddHP(10000);
            The.Players.Computer.Main.attackable.AddHP(10000);

            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Counts up by ten each frame in a local variable.
    /// </summary>
    private IEnumerator Test()
    {
        var x = 0;
        while (true)
        {
            for(int i=0;i<10;i++)
                x++;
            
            yield return null;
        }
    }
}
