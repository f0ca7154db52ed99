/*
 * Shows a building's stats at a given level, plus its spells at that level. SetPlayer and any
 * SetLevel call must come before SetBuildingKind, because SetBuildingKind renders immediately from
 * those values. Rendering loads configs, builds the level and spell text, then lays out title,
 * header and up to three text columns. ResizePopup then fits the background and the scroll clip
 * region to the resulting label heights.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SmallBuildingInfoPopup : IngamePopup
{
	public UILabel dialogTitle;
	public UISprite dialogTitleBack;
	public UILabel header;
	public UILabel description;
	public UILabel description1;
	public UILabel description2;
	public UILabel description3;
	public UISprite descriptionBack;
	public UISprite Icon;
	public GameObject HeaderIconObject;
	public Transform panelContents;
	public ArtifactPopup ingamePopupPrefab;
	protected int currentLevel;
	protected int currentHeroLevel;
	protected string popupDescr;
	public GameObject leftCornerObject;
	public UITexture leftCornerTexture;
	protected SessionPlayer localPlayer;
	private BuildingKind buildingKind;
	private BuildingConfig buildingConfig;
	private BuildingLevelConfig buildingCurrentLevelConfig;

	public void SetBuildingKind(BuildingKind newBuildingKind)
	{
		this.buildingKind = newBuildingKind;
		this.UpdatePopupContents();
	}

	public void SetPlayer(SessionPlayer player)
	{
		this.localPlayer = player;
	}

	public void SetLevel(int newLevel)
	{
		// Zero or negative values are ignored; a level of 0 is later replaced by the player's
		// unlocked level.
		if (newLevel > 0)
		{
			this.currentLevel = newLevel;
		}
	}

	private void GetButtonState()
	{
		this.SetConfigs();
	}

	private void SetConfigs()
	{
		// The level is resolved once. A later SetBuildingKind keeps this level and does not
		// re-read it.
		if (this.currentLevel == 0)
		{
			this.currentLevel = this.localPlayer.GetBuildingUnlockedLevel(this.buildingKind);
		}
		this.currentHeroLevel = this.localPlayer.CurrentHeroLevel;
		this.buildingConfig = BuildingsSetup.GetBuildingConfig(this.buildingKind);
		// With level 0 no level config is loaded, and SetPopupDescription skips the level section.
		if (this.currentLevel > 0)
		{
			this.buildingCurrentLevelConfig = BuildingsSetup.GetBuildingLevelConfig(this.buildingKind, this.currentLevel);
		}
	}

	private void UpdatePopupContents()
	{
		this.GetButtonState();
		this.SetPopupDescription();
		if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare())
		{
			UIUtils.SetEnabled(this.HeaderIconObject.transform, true);
			UIEventListener.Get(this.HeaderIconObject.gameObject).onClick = delegate(GameObject a)
			{
				// Levels above 1 share as an upgrade; level 1 or lower shares as an unlock.
				if (this.currentLevel > 1)
				{
					Session.IntegrationService.ShareUpgrade(this.buildingKind, this.currentLevel, false);
				}
				else
				{
					Session.IntegrationService.ShareUnlock(this.buildingKind, false);
				}
			};
		}
		else
		{
			UIUtils.SetEnabled(this.HeaderIconObject.transform, false);
		}
		string newHeader = string.Format(Localization.Get("UnitLevel"), Localization.Get(this.buildingKind.ToString()), this.currentLevel);
		// Passes two columns: the building-wide text and the level and spell text. SetText drops
		// whichever of them is empty.
		this.SetContents(newHeader, SdUtils.GetSpriteName(this.buildingKind, "icon90"), Localization.Get(this.buildingKind.ToString()), Localization.Get(this.buildingKind + "DescriptionMedium"), new string[]
		{
			this.buildingConfig.ToPopup(this.localPlayer),
			this.popupDescr
		});
	}

	private void SetPopupDescription()
	{
		StringBuilder stringBuilder = new StringBuilder(1024);
		List<KeyValuePair<string, string>> levelLines = null;
		if (this.currentLevel > 0 && this.buildingCurrentLevelConfig != null)
		{
			levelLines = this.buildingCurrentLevelConfig.ToPopup();
			levelLines.AddRange(this.buildingCurrentLevelConfig.UnitLevelConfig.ToPopupList());
			int count = levelLines.Count;
			for (int i = 0; i < count; i++)
			{
				KeyValuePair<string, string> line = levelLines[i];
				// Each pair's Key is a format string and its Value is the argument, so ("Damage:
				// {0}", "12") becomes "Damage: 12".
				stringBuilder.Append(string.Format(line.Key, line.Value)).Append("\n");
			}
			stringBuilder.AppendLine();
		}
		foreach (SpellConfig spellConfig in this.buildingConfig.SpellConfig)
		{
			SpellKind spellKind = spellConfig.SpellKind;
			SpellPrefabConfig spellPrefabConfig = PrefabLibrary.GetSpellPrefabConfig(spellKind, true);
			Spell spell = spellPrefabConfig.GetComponent<Spell>();
			SpellLevelConfig spellLevelConfig = null;
			// No spell stats are listed for a level-0 building.
			if (this.currentLevel > 0)
			{
				spellLevelConfig = spellConfig.MakeLevel(new int?(this.currentLevel), null);
			}
			if (spellLevelConfig != null)
			{
				List<KeyValuePair<string, string>> spellLines = spell.ToPopup(spellLevelConfig, spellKind);
				int spellLineCount = spellLines.Count;
				// A spell's yellow title is written only when it has at least one stat line.
				if (spellLineCount != 0)
				{
					stringBuilder.Append("[ffff00]").Append(Localization.Get(spellKind.ToString())).Append("[-]\n");
					for (int j = 0; j < spellLineCount; j++)
					{
						KeyValuePair<string, string> spellLine = spellLines[j];
						stringBuilder.Append(string.Format(spellLine.Key, spellLine.Value)).Append("\n");
					}
					stringBuilder.Append("\n");
				}
			}
		}
		this.popupDescr = stringBuilder.ToString();
	}

	internal void SetContents(string newHeader, string headerIconName, string newDialogTitle, string textDescription, string[] descriptions)
	{
		this.SetTitle(newDialogTitle);
		this.SetHeader(newHeader, headerIconName);
		this.SetText(textDescription, descriptions);
	}

	private void SetHeader(string newHeader, string newHeaderIconName)
	{
		this.header.text = newHeader;
		// The column positions set here last only when SetText finds no columns; otherwise SetText
		// overwrites them.
		if (newHeaderIconName != string.Empty)
		{
			this.Icon.spriteName = newHeaderIconName;
			NGUITools.SetActive(this.HeaderIconObject, true);
			this.description1.transform.localPosition = new Vector2(this.description1.transform.localPosition.x, 47f);
			this.description2.transform.localPosition = new Vector2(this.description2.transform.localPosition.x, 47f);
			this.description3.transform.localPosition = new Vector2(this.description3.transform.localPosition.x, 47f);
			return;
		}
		NGUITools.SetActive(this.HeaderIconObject, false);
		this.description1.transform.localPosition = new Vector2(this.description1.transform.localPosition.x, 109f);
		this.description2.transform.localPosition = new Vector2(this.description2.transform.localPosition.x, 109f);
		this.description3.transform.localPosition = new Vector2(this.description3.transform.localPosition.x, 109f);
	}

	private void SetTitle(string newTitle)
	{
		this.dialogTitle.text = newTitle;
		// The background is the title width plus 95, with a minimum of 220. A 200-wide title gives
		// 295; a 100-wide title gives 220.
		float backWidth = (float)Math.Max(220, this.dialogTitle.width + 30 + 65);
		this.dialogTitleBack.width = (int)backWidth;
		this.dialogTitleBack.height = 67;
	}

	private void SetText(string newText, string[] descriptions)
	{
		List<string> columns = new List<string>();
		if (descriptions != null)
		{
			foreach (string column in descriptions)
			{
				// Empty strings are dropped, so the remaining columns shift left to fill the gap.
				if (column != string.Empty)
				{
					columns.Add(column);
				}
			}
		}
		this.description.text = newText;
		this.description.width = 630;
		this.description.transform.localPosition = new Vector2(-315f, 47f);
		if (columns.Count > 0)
		{
			// Widths are set on all three labels, but labels past the column count keep their old
			// text.
			this.description1.width = 630 / columns.Count;
			this.description2.width = 630 / columns.Count;
			this.description3.width = 630 / columns.Count;
			float y = this.description.transform.localPosition.y;
			// Columns sit below the main text when there is some. A 40-high text moves them from
			// 47 to -3.
			if (newText != string.Empty)
			{
				y -= (float)this.description.height + 10f;
			}
			this.description1.transform.localPosition = new Vector2((float)(-315 + this.description1.width * 0), y);
			this.description2.transform.localPosition = new Vector2((float)(-315 + this.description1.width * 1), y);
			this.description3.transform.localPosition = new Vector2((float)(-315 + this.description1.width * 2), y);
			// At most three columns are shown; any beyond the third are ignored.
			if (columns.Count >= 1)
			{
				this.description1.text = columns[0].Trim();
			}
			if (columns.Count >= 2)
			{
				this.description2.text = columns[1].Trim();
			}
			if (columns.Count >= 3)
			{
				this.description3.text = columns[2].Trim();
			}
		}
		this.ResizePopup();
	}

	private void ResizePopup()
	{
		float descriptionHeight = 0f;
		if (this.description.text != string.Empty)
		{
			descriptionHeight = (float)this.description.height + 10f;
		}
		float columnHeight = 0f;
		// Each column adds 10 to its height even when empty, so this term is at least 10.
		columnHeight = Mathf.Max(columnHeight, (float)(this.description1.height + 10));
		columnHeight = Mathf.Max(columnHeight, (float)(this.description2.height + 10));
		columnHeight = Mathf.Max(columnHeight, (float)(this.description3.height + 10));
		// Height is 110 plus the main text, plus the tallest column, plus 30, capped at the
		// smaller of screen height minus 120 and 580, with a floor of 220. Example: text 50,
		// column 200 and screen 600 give 110 + 60 + 210 + 30 = 410; the cap is 480, so the height
		// stays 410.
		float backHeight = 110f + descriptionHeight + columnHeight + 30f;
		backHeight = Mathf.Min(Mathf.Min(GuiBase.screenHeight - 120f, 580f), backHeight);
		backHeight = Mathf.Max(220f, backHeight);
		// With 410, the clip height is 350 and y = 135 - 175 = -40. The contents move to +40, so
		// the clipped window lines up with the panel top.
		float y = 135f - (backHeight - 60f) / 2f;
		this.descriptionBack.width = 729;
		this.descriptionBack.height = (int)backHeight;
		this.descriptionBack.transform.localPosition = new Vector2(0f, 0f);
		this.panelContents.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, y, 630f, backHeight - 60f);
		this.panelContents.localPosition = new Vector2(-10f, -y);
	}
}
