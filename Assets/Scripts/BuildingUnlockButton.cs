using UnityEngine;

/// <summary>
/// Unlock/upgrade button of one building on the upgrade screen: name, icon, level and price, and
/// whether the player can buy it now; a click opens the building's small popup.
/// </summary>
public class BuildingUnlockButton : KindUnlockButton
{
	internal BuildingKind buildingKind = BuildingKind.None;

	public void SetBuildingRole(BuildingRole role)
	{
		buildingKind = BuildingsSetup.GetBuildingKind(Session.sessionPlayer.Race, role);
		initialized = true;
		GetNewState();
	}

	/// <summary>
	/// Reloads every button of that kind on screen and the open small popup of that kind.
	/// </summary>
	public static void UpdateButtonsAndPopups(BuildingKind kind)
	{
		foreach (BuildingUnlockButton button in Object.FindObjectsOfType(typeof(BuildingUnlockButton)))
		{
			if (button.buildingKind == kind && button.initialized)
			{
				button.ReloadButton();
			}
		}
		foreach (SmallBuildingPopup popup in Object.FindObjectsOfType(typeof(SmallBuildingPopup)))
		{
			if (popup.buildingKind == kind)
			{
				popup.UpdatePopupContents();
			}
		}
	}

	internal protected override void GetNewState()
	{
		if (buildingKind == BuildingKind.None)
		{
			return;
		}
		SessionPlayer player = Session.sessionPlayer;
		Requirements reqs = BuildingsSetup.GetBuildingConfig(buildingKind).Reqs;
		currentLevel = player.GetBuildingUnlockedLevel(buildingKind);
		maxLevel = BuildingsSetup.GetMaxLevel(buildingKind);
		nextLevel = player.GetNextUpgradeLevel(buildingKind);
		upgradeCost = nextLevel <= maxLevel ? player.GetNextBuildingUpgradeCost(buildingKind) : 0;
		ShowState(reqs, buildingKind.ToString(), SdUtils.GetSpriteName(buildingKind, "icon90"));
	}

	protected override void Activate(GameObject go)
	{
		GuiBase.ShowSmallBuildingPopup(buildingKind, Session.sessionPlayer, ReloadButton);
	}
}
