/*
 * Works out the unit kind's button state from the local player's level, level cap, requirements
 * and gold, then draws both buy buttons and the stat text from that state. A gold or ruby click
 * recomputes the state and tries the upgrade. On success it saves and refreshes, then either
 * offers a share (on first unlock) or updates dependent buttons.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Unlock or upgrade of one unit kind for gold or rubies, as SmallBuildingPopup and
/// SmallSpellPopup do for buildings and spells.
/// </summary>
public class SmallUnitPopup : DefaultSmallPopup
{
	internal MonsterKind monsterKind;
	private MonsterConfig monsterConfig;

	protected override void AfterStartAnimation()
	{
		// monsterConfig is set by GetButtonState, so this does nothing until the contents have
		// been filled.
		if (monsterConfig != null)
		{
			monsterConfig.Reqs.PopupLacking(localPlayer);
		}
	}

	public void SetMonsterKind(MonsterKind kind)
	{
		monsterKind = kind;
		UpdatePopupContents();
	}

	internal static int GetMaxLevel(SessionPlayer player, MonsterKind kind)
	{
		if (player.IsEndlessUnlocked())
		{
			// With endless unlocked there is no cap; otherwise the campaign's per-kind cap
			// applies, or its default.
			return int.MaxValue;
		}
		CampaignConfig campaign = Session.CurrentCampaignConfig;
		return campaign.MaxHumanMonsterLevel.ContainsKey(kind) ? campaign.MaxHumanMonsterLevel[kind] : campaign.MaxDefaultHumanMonsterLevel;
	}

	private void GetButtonState()
	{
		monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind);
		currentLevel = localPlayer.GetMonsterLevel(monsterKind);
		currentHeroLevel = localPlayer.CurrentHeroLevel;
		nextLevel = localPlayer.GetNextUpgradeLevel(monsterKind);
		maxLevel = GetMaxLevel(localPlayer, monsterKind);
		// Past the cap, the cost is 0 and no next-level cost is requested.
		upgradeCost = nextLevel <= maxLevel ? localPlayer.GetNextMonsterUpgradeCost(monsterKind, nextLevel) : 0;

		bool unlocked = localPlayer.IsUnlocked(monsterKind);
		// The checks run in order: cap, then requirements, then gold. The first one that fails
		// picks the state.
		if (currentLevel >= maxLevel)
		{
			unlockButtonState = UnlockButtonState.MaxLevel;
		}
		else if (!monsterConfig.Reqs.Fits(localPlayer))
		{
			// LockedReqs when at least one requirement is met, LockedReqsAll when none is.
			unlockButtonState = monsterConfig.Reqs.FitsAtLeastOne(localPlayer) ? UnlockButtonState.LockedReqs : UnlockButtonState.LockedReqsAll;
		}
		else if (!localPlayer.EnoughGold(upgradeCost))
		{
			unlockButtonState = unlocked ? UnlockButtonState.UpgradeNoMoney : UnlockButtonState.UnlockNoMoney;
		}
		else
		{
			unlockButtonState = unlocked ? UnlockButtonState.Upgrade : UnlockButtonState.Unlock;
		}
	}

	internal void UpdatePopupContents()
	{
		GetButtonState();
		int rubies = IntegrationService.GetGoldCostInRubies(upgradeCost);
		string title = Localization.Get(monsterKind.ToString());
		string goldText = string.Format(Localization.Get("Upgrade"), upgradeCost);
		string rubyText = string.Format(Localization.Get("UpgradeForRuby"), rubies);
		// Green stays for Upgrade and Unlock and for both no-money states; the Unlock states
		// change only the texts.
		SmallPopupButton.ButtonType buttonType = SmallPopupButton.ButtonType.Green;
		switch (unlockButtonState)
		{
			case UnlockButtonState.MaxLevel:
			case UnlockButtonState.LockedReqsAll:
				buttonType = SmallPopupButton.ButtonType.Removed;
				break;
			case UnlockButtonState.LockedReqs:
				// When some requirements are unmet, the buttons show red, or are removed when the
				// ruby price is 0.
				buttonType = rubies == 0 ? SmallPopupButton.ButtonType.Removed : SmallPopupButton.ButtonType.Red;
				break;
			case UnlockButtonState.Unlock:
			case UnlockButtonState.UnlockNoMoney:
				goldText = string.Format(Localization.Get("Unlock"), upgradeCost);
				rubyText = string.Format(Localization.Get("UnlockForRuby"), rubies);
				break;
		}

		// The handlers are set again on every refresh, and both buttons get the same colour state.
		UIEventListener.Get(buttonUpgrade).onClick = BuyForGold;
		UIEventListener.Get(buttonUpgradeRuby).onClick = BuyForRubies;
		UILabel goldLabel = buttonUpgrade.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
		goldLabel.text = goldText;
		SmallPopupButton.SetButtonColor(buttonType, goldLabel, buttonUpgrade.GetComponent<UISprite>(), buttonUpgrade.transform);
		UILabel rubyLabel = buttonUpgradeRuby.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
		rubyLabel.text = rubyText;
		SmallPopupButton.SetButtonColor(buttonType, rubyLabel, buttonUpgradeRuby.GetComponent<UISprite>(), buttonUpgradeRuby.transform);

		string newHeader = string.Format(Localization.Get("UnitLevel"), title, currentLevel);
		SetContents(newHeader, SdUtils.GetSpriteName(monsterKind, "icon90"), title, Localization.Get(monsterKind + "DescriptionMedium"),
			monsterConfig.ToPopup(localPlayer), LevelStats());
	}

	/// <summary>
	/// The unit's stats at its current level, with the next level's values beside them.
	/// </summary>
	private string LevelStats()
	{
		// There are no current rows at level 0 and no next rows past the cap. The rows fall back
		// to the next level's, or to an empty string when both are missing.
		List<KeyValuePair<string, string>> current = currentLevel > 0 ? monsterConfig.MakeLevel(currentLevel).UnitLevelConfig.ToPopupList() : null;
		List<KeyValuePair<string, string>> next = nextLevel <= maxLevel ? monsterConfig.MakeLevel(nextLevel).UnitLevelConfig.ToPopupList() : null;
		List<KeyValuePair<string, string>> rows = current ?? next;
		StringBuilder sb = new StringBuilder();
		if (rows == null)
		{
			return string.Empty;
		}
		for (int i = 0; i < rows.Count; i++)
		{
			sb.Append(string.Format(rows[i].Key, rows[i].Value));
			// The next value is appended only when both levels exist and the value differs. For
			// example, 100 at level 3 against 110 at level 4 appends 110 in yellow.
			if (current != null && next != null && i < next.Count && next[i].Value != rows[i].Value)
			{
				sb.Append(" [right] [ffff00]").Append(next[i].Value).Append("[-]");
			}
			sb.Append("\n");
		}
		return sb.ToString();
	}

	private void BuyForGold(GameObject go)
	{
		// The state is recomputed here, because gold may have changed since the popup was drawn.
		GetButtonState();
		if (unlockButtonState == UnlockButtonState.UpgradeNoMoney || unlockButtonState == UnlockButtonState.UnlockNoMoney)
		{
			// With too little gold, this opens the payment window, passing a refresh and a retry
			// of this purchase as callbacks.
			GuiBase.OpenGoldPaymentWindow(upgradeCost, "YouNeedMoreGoldDescr2", UpdatePopupContents, () => BuyForGold(go));
		}
		else if (localPlayer.UpgradeMonster(monsterKind))
		{
			AfterUpgrade(buttonUpgrade);
		}
		else
		{
			// Any other failure shows a small popup with no buttons.
			SmallPopup.CallSmallPopup(transform, Localization.Get("CannotUpgrade"), SdUtils.GetSpriteName(monsterKind, "icon90"), string.Empty,
				string.Format(Localization.Get("CannotUpgradeUnit"), Localization.Get(monsterKind.ToString())));
		}
	}

	private void BuyForRubies(GameObject go)
	{
		GetButtonState();
		// The ruby price comes from the gold cost; if the upgrade fails, the payment window opens.
		if (localPlayer.UpgradeMonster(monsterKind, IntegrationService.GetGoldCostInRubies(upgradeCost)))
		{
			AfterUpgrade(buttonUpgradeRuby);
		}
		else
		{
			GuiBase.OpenPaymentWindow(UpdatePopupContents);
		}
	}

	private void AfterUpgrade(GameObject button)
	{
		Session.SaveToServer(false, true, false);
		RunSuccessParticles(button);
		UpdatePopupContents();
		// After the refresh, currentLevel is the new level, so 1 means the kind was just unlocked.
		if (currentLevel == 1)
		{
			GuiBase.ShowShareUnitPopup(monsterKind, currentLevel);
		}
		else
		{
			DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(monsterKind), currentLevel);
		}
	}
}
