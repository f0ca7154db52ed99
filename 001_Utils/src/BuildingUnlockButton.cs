using UnityEngine;

/// <summary>
/// Unlock/upgrade button of one building on the upgrade screen: name, icon, level and price, and
/// whether the player can buy it now; a click opens the building's small popup.
/// </summary>
public class BuildingUnlockButton : DefaultUnlockButton
{
	private const float ButtonWidth = 130f;
	private const int ButtonsPerRow = 6;

	internal BuildingKind buildingKind = BuildingKind.None;

	private void Awake()
	{
		ManualAwake();
	}

	internal BuildingRole buildingRole;

	public void SetBuildingRole(BuildingRole role)
	{
		buildingRole = role;
		buildingKind = BuildingsSetup.GetBuildingKind(Session.sessionPlayer.Race, role);
		initialized = true;
		GetNewState();
	}

	public void SetPositionIndex(int index)
	{
		transform.localPosition = new Vector3((index % ButtonsPerRow) * ButtonWidth, -(index / ButtonsPerRow) * ButtonWidth, 0f);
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
		bool unlocked = currentLevel > 0;
		if (currentLevel >= maxLevel)
		{
			unlockButtonState = UnlockButtonState.MaxLevel;
		}
		else if (!reqs.Fits(player))
		{
			unlockButtonState = reqs.FitsAtLeastOne(player) ? UnlockButtonState.LockedReqs : UnlockButtonState.LockedReqsAll;
		}
		else if (!player.EnoughGold(upgradeCost))
		{
			unlockButtonState = unlocked ? UnlockButtonState.UpgradeNoMoney : UnlockButtonState.UnlockNoMoney;
		}
		else
		{
			unlockButtonState = unlocked ? UnlockButtonState.Upgrade : UnlockButtonState.Unlock;
		}

		buttonName.text = Localization.Get(buildingKind.ToString());
		icon.spriteName = SdUtils.GetSpriteName(buildingKind, "icon90");
		level.text = currentLevel.ToString();
		NGUITools.SetActive(level.gameObject, unlocked);
		bool buyable = unlockButtonState != UnlockButtonState.MaxLevel && unlockButtonState != UnlockButtonState.LockedReqsAll;
		NGUITools.SetActive(labelGold.gameObject, buyable);
		labelGold.text = upgradeCost + " [gold]";
		reqsDescr.text = unlockButtonState == UnlockButtonState.LockedReqs || unlockButtonState == UnlockButtonState.LockedReqsAll ? reqs.Lacking(player) : string.Empty;
		NGUITools.SetActive(upgradeArrow.gameObject, unlockButtonState == UnlockButtonState.Upgrade || unlockButtonState == UnlockButtonState.Unlock);
		icon.color = unlocked || unlockButtonState == UnlockButtonState.Unlock ? Color.white : Color.grey;
	}

	protected override void Activate(GameObject go)
	{
		GuiBase.ShowSmallBuildingPopup(buildingKind, Session.sessionPlayer, ReloadButton);
	}
}
