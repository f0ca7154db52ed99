using UnityEngine;

/// <summary>
/// Unlock/upgrade button of one unit on the upgrade screen: name, icon, level and price, and
/// whether the player can buy it now; a click opens the unit's small popup.
/// </summary>
public class UnitUnlockButton : KindUnlockButton
{
	internal MonsterKind monsterKind = MonsterKind.None;

	public void SetMonsterKind(MonsterKind kind)
	{
		monsterKind = kind;
		initialized = true;
		GetNewState();
	}

	/// <summary>
	/// Reloads every button of that kind on screen and the open small popup of that kind.
	/// </summary>
	public static void UpdateButtonsAndPopups(MonsterKind kind)
	{
		foreach (UnitUnlockButton button in Object.FindObjectsOfType(typeof(UnitUnlockButton)))
		{
			if (button.monsterKind == kind && button.initialized)
			{
				button.ReloadButton();
			}
		}
		foreach (SmallUnitPopup popup in Object.FindObjectsOfType(typeof(SmallUnitPopup)))
		{
			if (popup.monsterKind == kind)
			{
				popup.UpdatePopupContents();
			}
		}
	}

	internal protected override void GetNewState()
	{
		if (monsterKind == MonsterKind.None)
		{
			return;
		}
		SessionPlayer player = Session.sessionPlayer;
		Requirements reqs = MonstersSetup.GetMonsterConfig(monsterKind).Reqs;
		currentLevel = player.GetMonsterLevel(monsterKind);
		maxLevel = SmallUnitPopup.GetMaxLevel(player, monsterKind);
		nextLevel = player.GetNextUpgradeLevel(monsterKind);
		upgradeCost = nextLevel <= maxLevel ? player.GetNextMonsterUpgradeCost(monsterKind, nextLevel) : 0;
		ShowState(reqs, monsterKind.ToString(), SdUtils.GetSpriteName(monsterKind, "icon90"));
	}

	protected override void Activate(GameObject go)
	{
		GuiBase.ShowSmallUnitPopup(monsterKind, Session.sessionPlayer, ReloadButton);
	}
}
