using UnityEngine;

/// <summary>
/// The upgrade screen's unlock/upgrade button of one unit, spell or building: its place in the
/// grid, and its state (from the kind's requirements, levels and price) shown on its widgets.
/// </summary>
public abstract class KindUnlockButton : DefaultUnlockButton
{
	private const float ButtonWidth = 130f;
	private const int ButtonsPerRow = 6;

	private void Awake()
	{
		ManualAwake();
	}

	public void SetPositionIndex(int index)
	{
		transform.localPosition = new Vector3((index % ButtonsPerRow) * ButtonWidth, -(index / ButtonsPerRow) * ButtonWidth, 0f);
	}

	/// <summary>
	/// currentLevel, maxLevel, nextLevel and upgradeCost are set; the state follows from them and
	/// the requirements, and the name, icon, level, price and lacking requirements are shown.
	/// </summary>
	protected void ShowState(Requirements reqs, string nameKey, string sprite)
	{
		SessionPlayer player = Session.sessionPlayer;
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

		buttonName.text = Localization.Get(nameKey);
		icon.spriteName = sprite;
		level.text = currentLevel.ToString();
		NGUITools.SetActive(level.gameObject, unlocked);
		bool buyable = unlockButtonState != UnlockButtonState.MaxLevel && unlockButtonState != UnlockButtonState.LockedReqsAll;
		NGUITools.SetActive(labelGold.gameObject, buyable);
		labelGold.text = upgradeCost + " [gold]";
		reqsDescr.text = unlockButtonState == UnlockButtonState.LockedReqs || unlockButtonState == UnlockButtonState.LockedReqsAll ? reqs.Lacking(player) : string.Empty;
		NGUITools.SetActive(upgradeArrow.gameObject, unlockButtonState == UnlockButtonState.Upgrade || unlockButtonState == UnlockButtonState.Unlock);
		icon.color = unlocked || unlockButtonState == UnlockButtonState.Unlock ? Color.white : Color.grey;
	}
}
