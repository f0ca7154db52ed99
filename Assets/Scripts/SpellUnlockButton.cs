using UnityEngine;

/// <summary>
/// Unlock/upgrade button of one spell on the upgrade screen: name, icon, level and price, and
/// whether the player can buy it now; a click opens the spell's small popup.
/// </summary>
public class SpellUnlockButton : KindUnlockButton
{
	internal SpellKind spellKind = SpellKind.None;

	public void SetSpellKind(SpellKind kind)
	{
		spellKind = kind;
		initialized = true;
		GetNewState();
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
		ShowState(reqs, spellKind.ToString(), SdUtils.GetSpriteName(spellKind, "icon90"));
	}

	protected override void Activate(GameObject go)
	{
		GuiBase.ShowSmallSpellPopup(spellKind, Session.sessionPlayer, ReloadButton);
	}
}
