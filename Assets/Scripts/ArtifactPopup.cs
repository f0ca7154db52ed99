/*
 * Fills one notice for an artifact, or for a unit, spell or building at a level, then chooses
 * which buttons to show. SetArtifact, SetUnit, SetSpell or SetBuilding must run before SetText,
 * because SetText reads artifact to decide on repair and Share reads whichever subject is set.
 * Share tries the artifact first, then the monster, spell and building kinds, so the first one set
 * wins; the kinds start at None so unset ones are skipped.
 */
using System;
using UnityEngine;

/// <summary>
/// Notice about one artifact, unit, spell or building: a header, a description and icons, with
/// optional repair and share buttons.
/// </summary>
public class ArtifactPopup : IngamePopup
{
	/// <summary>
	/// Order matters: every value from BuildingUnlock on counts as an unlock or upgrade notice in
	/// SetText's share test, so artifact notices belong before it and unlock or upgrade ones after.
	/// </summary>
	public enum PopupType
	{
		ArtifactEquipFailed,
		ArtifactFullyRepaired,
		ArtifactSellFailed,
		ArtifactSharpenDone,
		ArtifactSharpenFailed,
		ArtifactSharpenMaxLevel,
		ArtifactSharpenRepair,
		BuildingUnlock,
		BuildingUpgrade,
		MonsterUnlock,
		MonsterUpgrade,
		SpellUnlock,
		SpellUpgrade
	}

	public UILabel Header;
	public UILabel Descr;
	public UISprite HeaderIcon;
	public UISprite ItemIcon;
	public UILabel LevelLabel;
	public UIButton RepairButton;
	public UIButton ShareButton;

	internal Action onRepairSuccess;
	internal PopupType popupType;

	private Artifact artifact;
	private MonsterKind monsterKind = MonsterKind.None;
	private SpellKind spellKind = SpellKind.None;
	private BuildingKind buildingKind = BuildingKind.None;
	private int level;

	internal void SetArtifact(Artifact item)
	{
		artifact = item;
		if (item != null)
		{
			ItemIcon.spriteName = item.ArtifactKind.ToString();
			item.SetLevelLabel(LevelLabel, LevelLabel.gameObject);
		}
	}

	internal void SetUnit(MonsterKind newMonsterKind, int newLevel)
	{
		monsterKind = newMonsterKind;
		SetKind(SdUtils.GetSpriteName(newMonsterKind, "icon90"), newLevel);
	}

	internal void SetSpell(SpellKind newSpellKind, int newLevel)
	{
		spellKind = newSpellKind;
		SetKind(SdUtils.GetSpriteName(newSpellKind, "icon90"), newLevel);
	}

	internal void SetBuilding(BuildingKind newBuildingKind, int newLevel)
	{
		buildingKind = newBuildingKind;
		SetKind(SdUtils.GetSpriteName(newBuildingKind, "icon90"), newLevel);
	}

	/// <summary>
	/// The level is kept for Share, which treats a level above 1 as an upgrade: level 1 shares an
	/// unlock, level 3 an upgrade.
	/// </summary>
	private void SetKind(string spriteName, int newLevel)
	{
		level = newLevel;
		ItemIcon.spriteName = spriteName;
		LevelLabel.text = newLevel.ToString();
	}

	/// <summary>
	/// Repair is offered only for an artifact; share for an unlock or upgrade notice or when asked,
	/// and only where the platform can share.
	/// </summary>
	internal void SetText(PopupType newPopupType, string header, string descr, string iconName, bool showRepair = false, bool showShare = false)
	{
		popupType = newPopupType;
		Header.text = header;
		Descr.text = descr;
		HeaderIcon.spriteName = iconName;

		bool repair = showRepair && artifact != null;
		NGUITools.SetActive(RepairButton.gameObject, repair);
		if (repair)
		{
			UIEventListener.Get(RepairButton.gameObject).onClick = delegate(GameObject go)
			{
				// The artifact and success action are read into locals before Close, and the
				// repair popup gets them; this popup's close action is cleared first.
				Artifact item = artifact;
				Action success = onRepairSuccess;
				onClose = null;
				Close();
				GuiBase.OpenRepairPopup(item, null, success);
			};
		}

		// Example: ArtifactSharpenDone with showShare false hides share, MonsterUpgrade shows it.
		// IntegrationServiceExists is checked first, so IntegrationService is read only when it
		// exists.
		bool share = (showShare || popupType >= PopupType.BuildingUnlock) && Session.IntegrationServiceExists() && Session.IntegrationService.CanShare();
		NGUITools.SetActive(ShareButton.gameObject, share);
		if (share)
		{
			UIEventListener.Get(ShareButton.gameObject).onClick = delegate(GameObject go)
			{
				Share();
				Close();
			};
		}
	}

	private void Share()
	{
		if (artifact != null)
		{
			Session.IntegrationService.ShareCollectArtifact(artifact, false);
		}
		else if (monsterKind != MonsterKind.None)
		{
			if (level > 1) Session.IntegrationService.ShareUpgrade(monsterKind, level, false);
			else Session.IntegrationService.ShareUnlock(monsterKind, false);
		}
		else if (spellKind != SpellKind.None)
		{
			if (level > 1) Session.IntegrationService.ShareUpgrade(spellKind, level, false);
			else Session.IntegrationService.ShareUnlock(spellKind, false);
		}
		else if (buildingKind != BuildingKind.None)
		{
			if (level > 1) Session.IntegrationService.ShareUpgrade(buildingKind, level, false);
			else Session.IntegrationService.ShareUnlock(buildingKind, false);
		}
	}
}
