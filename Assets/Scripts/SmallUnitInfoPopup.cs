/*
 * Fills a small popup with a unit kind's name, icon, descriptions and the stat rows of one level,
 * and hides both purchase buttons.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A unit's level and stats, without purchase buttons (as SmallBuildingInfoPopup for buildings).
/// </summary>
public class SmallUnitInfoPopup : DefaultSmallPopup
{
	private MonsterKind monsterKind;

	public void SetLevel(int newLevel)
	{
		// Non-positive levels are ignored. Call this before SetMonsterKind for the given level to
		// be used.
		if (newLevel > 0)
		{
			currentLevel = newLevel;
		}
	}

	public void SetMonsterKind(MonsterKind kind)
	{
		monsterKind = kind;
		// If the level is still 0, the local player's own level of the kind is used.
		if (currentLevel == 0)
		{
			currentLevel = localPlayer.GetMonsterLevel(monsterKind);
		}
		NGUITools.SetActive(buttonUpgrade, false);
		NGUITools.SetActive(buttonUpgradeRuby, false);

		MonsterConfig config = MonstersSetup.GetMonsterConfig(monsterKind);
		StringBuilder sb = new StringBuilder();
		// At level 0 the stats text stays empty.
		if (currentLevel > 0)
		{
			foreach (KeyValuePair<string, string> row in config.MakeLevel(currentLevel).UnitLevelConfig.ToPopupList())
			{
				sb.Append(string.Format(row.Key, row.Value)).Append("\n");
			}
		}
		popupDescr = sb.ToString();
		string title = Localization.Get(monsterKind.ToString());
		SetContents(string.Format(Localization.Get("UnitLevel"), title, currentLevel), SdUtils.GetSpriteName(monsterKind, "icon90"), title,
			Localization.Get(monsterKind + "DescriptionMedium"), config.ToPopup(localPlayer), popupDescr);
	}
}
