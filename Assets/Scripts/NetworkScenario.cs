/*
 * Starts a multiplayer match and watches it. StartScenario shows a centred start message for 3 s
 * and gives the local player its race's default attack. By game type it then starts hero respawns
 * and loss checks: for Network only the local player's, for Skirmish both the human's and the
 * computer's, and the computer also gets its default attack. Other game types get neither. Finally
 * it refreshes the spell buttons and starts a tutorial that points at an upgradable wood generator
 * until something is upgraded.
 */
using System.Collections;
using UnityEngine;

internal class NetworkScenario : NativeScenario {
    public NetworkScenario()
    {
    }

    protected override void StartScenario()
    {
        The.ui.messages.Add(Localization.Get("GameStarted"), MessageKind.Centred, string.Empty, 3f, null);
        The.Players.Local.ResearchDefaultAttack(MultiplayerSetup.InitialSpells[The.Players.Local.Race]);
        switch (Session.GameType)
        {
            case GameType.Network:
                StartCoroutine(CheckLose(The.Players.Local));
                StartCoroutine(RespawnHero(The.Players.Local, 0f, 15f, false));
                break;

            case GameType.Skirmish:
                The.Players.Computer.ResearchDefaultAttack(MultiplayerSetup.InitialSpells[The.Players.Computer.Race]);
                StartCoroutine(RespawnHero(The.Players.Human, 0f, 15f, false));
                StartCoroutine(RespawnHero(The.Players.Computer, 0f, 15f, false));
                StartCoroutine(CheckLose(The.Players.Human));
                StartCoroutine(CheckLose(The.Players.Computer));
                break;
        }
        BottomPanel.GetInstance().UpdateSpellButtons();
        StartCoroutine(UpgradeBuildingTutorial());
    }

    private IEnumerator CheckLose(PlayerClass player)
    {
        // Main can still be unset when the match starts; the loss check begins only once it
        // exists.
        while (player.Main == null)
        {
            yield return null;
        }
        while (true)
        {
            if (!Building.IsAlive(player.Main))
            {
                Lose(player);
            }
            // After that the building is checked once a second for as long as the coroutine runs.
            yield return new WaitForSeconds(1f);
        }
    }

    protected IEnumerator UpgradeBuildingTutorial()
    {
        // Waits 5 s, then checks once a second, and ends as soon as any building counts as
        // upgraded.
        yield return new WaitForSeconds(5f);
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (IsAnyUpgraded())
            {
                yield break;
            }
            foreach (Slot slot in The.gameLogic.Slots)
            {
                Building building = slot.buildingSpawn.building;
                if ((building != null) && (building.buildingRole == BuildingRole.WoodGenerator) && (building.attackable.player == The.Players.Local) && (building.IsAllowedToUpgrade() && (building.level == 1)) && !building.IsUpgrading())
                {
                    The.gameLogic.gui.AnimateUpgradeIcon(slot.buildingSpawn, true, false);
                    // The icon stays animated until this building dies, starts upgrading, or any
                    // building counts as upgraded; only the first match found is pointed at.
                    while (Building.IsAlive(building) && (!building.IsUpgrading() && !IsAnyUpgraded()))
                    {
                        yield return new WaitForFixedUpdate();
                    }
                    The.gameLogic.gui.AnimateUpgradeIcon(slot.buildingSpawn, false, false);
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// True when any local building other than Main is above level 1 or upgrading.
    /// </summary>
    private static bool IsAnyUpgraded()
    {
        foreach (Slot slot in The.gameLogic.Slots)
        {
            Building building = slot.buildingSpawn.building;
            if ((building != null) && (building.buildingRole != BuildingRole.Main) && ((building.attackable.player == The.Players.Local) && ((building.level > 1) || building.IsUpgrading())))
            {
                return true;
            }
        }
        return false;
    }
}
