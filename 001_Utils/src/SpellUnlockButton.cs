using UnityEngine;

/// <summary>
/// Unlock/upgrade button of one spell on the upgrade screen: name, icon, level and price, and
/// whether the player can buy it now; a click opens the spell's small popup.
/// </summary>
public class SpellUnlockButton : DefaultUnlockButton
{
	private const float ButtonWidth = 130f;
	private const int ButtonsPerRow = 6;

	internal SpellKind spellKind = SpellKind.None;

	private void Awake()
	{
		ManualAwake();
	}

	public void SetSpellKind(SpellKind kind)
	{
		spellKind = kind;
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
	public static void UpdateButtonsAndPopups(SpellKind kind)
	{
		foreach (SpellUnlockButton button in Object.FindObjectsOfType(typeof(SpellUnlockButton)))
		{
			if (button.spellKind == kind && button.initialized)
			{
				button.ReloadButton();
			}
		}
		foreach (SmallSpellPopup popup in Object.FindObjectsOfType(typeof(SmallSpellPopup)))
		{
			if (popup.spellKind == kind)
			{
				popup.UpdatePopupContents();
			}
		}
	}

	internal protected override void GetNewState()
	{
		if (spellKind == SpellKind.None)
		{
			return;
		}
		SessionPlayer player = Session.sessionPlayer;
		Requirements reqs = SpellsSetup.GetSpellConfig(spellKind).Reqs;
		currentLevel = player.GetSpellLevel(spellKind);
		maxLevel = player.IsEndlessUnlocked() ? int.MaxValue : SpellsSetup.GetMaxLevel(spellKind);
		nextLevel = player.GetNextUpgradeLevel(spellKind);
		upgradeCost = nextLevel <= maxLevel ? player.GetNextSpellUpgradeCost(spellKind, 0) : 0;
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

		buttonName.text = Localization.Get(spellKind.ToString());
		icon.spriteName = SdUtils.GetSpriteName(spellKind, "icon90");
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
		GuiBase.ShowSmallSpellPopup(spellKind, Session.sessionPlayer, ReloadButton);
	}
}
