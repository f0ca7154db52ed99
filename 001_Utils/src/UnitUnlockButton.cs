using UnityEngine;

/// <summary>
/// Unlock/upgrade button of one unit on the upgrade screen: name, icon, level and price, and
/// whether the player can buy it now; a click opens the unit's small popup.
/// </summary>
public class UnitUnlockButton : DefaultUnlockButton
{
	private const float ButtonWidth = 130f;
	private const int ButtonsPerRow = 6;

	internal MonsterKind monsterKind = MonsterKind.None;

	private void Awake()
	{
		ManualAwake();
	}

	public void SetMonsterKind(MonsterKind kind)
	{
		monsterKind = kind;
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

		buttonName.text = Localization.Get(monsterKind.ToString());
		icon.spriteName = SdUtils.GetSpriteName(monsterKind, "icon90");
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
		GuiBase.ShowSmallUnitPopup(monsterKind, Session.sessionPlayer, ReloadButton);
	}
}
