/*
 * Shows a read-only card for one skill: name, face texture, description, level, and current value
 * plus any artifact bonus. The button state shows progress: Press at level 0, Normal part way,
 * Hover at max, Disabled for Locked. SetSessionPlayer must come before SetSkillKind, because every
 * kind except Locked reads the player.
 */
using System;
using UnityEngine;

public class SkillSmallButton : MonoBehaviour {
	SkillKind skillKind;

	public UILabel Changes;
	public UILabel Descr;
	public UILabel Lvl;
	public UILabel Name;
	public UITexture Texture;

	SessionPlayer sessionPlayer;

	int currentLevel;
	int maxLevel;

	public void SetSkillKind(SkillKind kind) {
		skillKind = kind;
		SetSkillInfo();
	}

	internal void SetSkillInfo() {
		// Locked is a placeholder card. It hides the level widget's parent and clears the other
		// texts.
		if (skillKind == SkillKind.Locked) {
			Texture.mainTexture = PrefabLibrary.GetFace("LockedSkill");
			UIUtils.SetState(transform, UIUtils.NguiButtonState.Disabled);
			Descr.text = "Locked";
			Name.text = string.Empty;
			Lvl.text = string.Empty;
			NGUITools.SetActive(Lvl.transform.parent.gameObject, false);
			Changes.text = string.Empty;
		} else {
			string spriteSuffix = string.Empty;
			// For race-localized skills, the race name is appended to the skill name when building
			// localization keys and face texture names.
			if (SkillsSetup.GetSkillConfig(sessionPlayer.CurrentCampaign, skillKind).LocalizeByRace) {
				spriteSuffix = sessionPlayer.CurrentCampaignConfig.InitialHumanPlayer.Race.ToString();
			}

			Name.text = Localization.Get(skillKind + spriteSuffix);
			Texture.mainTexture = PrefabLibrary.GetFace(skillKind.ToString() + spriteSuffix);
			SkillConfig skillConfig = SkillsSetup.GetSkillConfig(sessionPlayer.CurrentCampaign, skillKind);
			// A missing config is logged and the method returns, leaving the level, description
			// and value texts unchanged.
			if (skillConfig == null) {
				Debug.LogError("No such skill " + skillKind + " for campaign: " + sessionPlayer.CurrentCampaign);
				return;
			}
			maxLevel = skillConfig.MaxLevel;
			
			Descr.text = Localization.Get("HeroStat" + skillKind + spriteSuffix);
			
			currentLevel = (int)sessionPlayer.CurrentHeroSkillLevel[skillKind];
			Lvl.text = currentLevel + "/" + maxLevel;
			
			if (currentLevel < maxLevel) {
				if (currentLevel > 0) {
					SetDefaultDesign();
				} else {
					SetNotUpgradedDesign();
				}
			} else {
				SetMaxDesign();
			}
		}
	}

	void SetMaxDesign() {
		Changes.text = GetSkillValueText();
		UIUtils.SetState(transform, UIUtils.NguiButtonState.Hover);
	}
	
	void SetDefaultDesign() {
		Changes.text = GetSkillValueText();
		UIUtils.SetState(transform, UIUtils.NguiButtonState.Normal);
	}
	
	void SetNotUpgradedDesign() {
		Changes.text = GetSkillValueText();
		UIUtils.SetState(transform, UIUtils.NguiButtonState.Press);
	}

	/// <summary>
	/// Luck and Wisdom bonuses show as percentages, so 0.15 becomes "15%", and a raw "+0%" is
	/// dropped so only the bonus appears. Other skills keep up to two decimals, so 1.5 becomes
	/// "1.5". The bonus is appended in red only above 0.0001.
	/// </summary>
	string GetSkillValueText() {
		float skillValueInc = sessionPlayer.GetSkillModifierFromArtifacts(skillKind);
		string skillValueRaw = sessionPlayer.GetSkillValueFromHeroVisual(skillKind);
		string skillValueIncText;
		switch(skillKind) {
			case SkillKind.Luck:
			case SkillKind.Wisdom:
				if (skillValueInc > 0.0001f) {
					skillValueIncText = String.Format("{0:0}%", skillValueInc * 100);
					if (skillValueRaw == "+0%") {
						skillValueRaw = string.Empty;
					}
				} else {
					skillValueIncText = string.Empty;
				}
				break;
			default:
				skillValueIncText = String.Format("{0:0.##}", skillValueInc);
				break;
		}
		if (skillValueInc > 0.0001f) {
			return (String.Format("{0} [ff7777]+{1}[-]", skillValueRaw, skillValueIncText));
			} else {
			return (String.Format("{0}", skillValueRaw));
		}
	}

	public void SetPositionIndex(int positionIndex) {
		// A grid of five per row, 193×320, offset by −385 and +135; for example, index 6 gives x =
		// −192 and y = −185.
		SetPositionRaw(positionIndex, 193, 320, 5, 385, 135);
	}

	/// <summary>
	/// Column = index mod count and row = index div count. Rows go downward, and both axes are
	/// shifted by the half-panel offsets.
	/// </summary>
	internal void SetPositionRaw(int positionIndex, int buttonWidth, int buttonHeight, int buttonCountPerRow, int panelWidthDiv2=0, int panelHeightDiv2=0) {
		transform.localPosition = new Vector3(
			((positionIndex % buttonCountPerRow) * buttonWidth) - panelWidthDiv2,
			(-(positionIndex / buttonCountPerRow) * buttonHeight) + panelHeightDiv2,
			0);
	}

	public void SetSessionPlayer(SessionPlayer player) {
		sessionPlayer = player;
	}
}
