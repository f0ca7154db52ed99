/*
 * Drives one card in the level-up skill pick panel. It shows the upgrade percent, in red when no
 * points are left, or the value and stars in yellow when the skill is maxed. Its collider is
 * enabled only when an upgrade is possible. Activate spends a point through UpgradeSkill and
 * saves. Then it either asks the panel to redraw or, once points run out, plays the exit animation
 * and has the panel disable the others. SetSessionPlayer and SetPanel must come before
 * SetSkillKind or Activate.
 */
using UnityEngine;

public class SkillUpgradeButton : MonoBehaviour {
	SkillKind skillKind;

	public UILabel Changes;
	public UILabel Descr;
	public UILabel Lvl;
	public UILabel Name;
	public UITexture Texture;

	SessionPlayer sessionPlayer;
	SkillPickPanel skillPickPanel;

	int currentLevel;
	int maxLevel;
	
	public void SetSkillKind(SkillKind kind) {
		skillKind = kind;
		SetSkillInfo();
	}
	
	internal void SetSkillInfo() {
		string spriteSuffix = string.Empty;
		if (SkillsSetup.GetSkillConfig(sessionPlayer.CurrentCampaign, skillKind).LocalizeByRace) {
			spriteSuffix = sessionPlayer.CurrentCampaignConfig.InitialHumanPlayer.Race.ToString();
		}

		Texture.mainTexture = PrefabLibrary.GetFace(skillKind + spriteSuffix);
		Name.text = Localization.Get(skillKind + spriteSuffix);
		currentLevel = (int)sessionPlayer.CurrentHeroSkillLevel[skillKind];

		SkillConfig skillConfig = SkillsSetup.GetSkillConfig(sessionPlayer.CurrentCampaign, skillKind);
		if (skillConfig == null) {
			Debug.LogError("No such skill " + skillKind + " for campaign: " + sessionPlayer.CurrentCampaign);
			return;
		}
		maxLevel = skillConfig.MaxLevel;

		Descr.text = Localization.Get("HeroStat" + skillKind + spriteSuffix);

		// Maxed skills get the yellow design. Otherwise the design depends on whether any skill
		// point is left.
		if (currentLevel < maxLevel) {
			if (sessionPlayer.CurrentSkillPoints > 0) {
				SetDefaultDesign();
			} else {
				SetNoPointsDesign();
			}
		} else {
			SetMaxDesign();
		}
	}

	void SetMaxDesign() {
		Changes.text = "[FFFF00]" + sessionPlayer.GetSkillValueFromHeroVisual(skillKind) + "[-]";
		Lvl.text = "[star] [FFFF00]" + currentLevel + "/" + maxLevel + "[-] [star]";
		// Turning off the collider makes a maxed card unclickable.
		transform.collider.enabled = false;
		
		Name.color = new Color(1, 1, 0);
	}
	
	void SetDefaultDesign() {
		// Positive values get a "+" sign; zero and negative values show as they are, so −5 shows
		// as "−5%".
		int skillValueInc = sessionPlayer.GetSkillVisualUpgradePercent(skillKind);
		if (skillValueInc > 0) {
			Changes.text = "+" + skillValueInc + "%";
		} else {
			Changes.text = string.Empty + skillValueInc + "%";
		}
		Lvl.text = currentLevel + "/" + maxLevel;
		transform.collider.enabled = true;
	}

	void SetNoPointsDesign() {
		int skillValueInc = sessionPlayer.GetSkillVisualUpgradePercent(skillKind);
		if (skillValueInc > 0) {
			Changes.text = "[FF0000]+" + skillValueInc + "%[-]";
		} else {
			Changes.text = "[FF0000]" + skillValueInc + "%[-]";
		}
		Lvl.text = currentLevel + "/" + maxLevel;
		Lvl.color = new Color(1, 0, 0);
		// Without points the card cannot be clicked, and its level label turns red.
		transform.collider.enabled = false;
	}

	public void Activate(GameObject go) {
		sessionPlayer.UpgradeSkill(skillKind);
		Session.SoftSave();
		// The level is read back after the upgrade, so the yellow text shows the new level and
		// value.
		currentLevel = (int) sessionPlayer.CurrentHeroSkillLevel[skillKind];

		SkillConfig skillConfig = SkillsSetup.GetSkillConfig(sessionPlayer.CurrentCampaign, skillKind);
		if (skillConfig == null) {
			Debug.LogError("No such skill " + skillKind + " for campaign: " + sessionPlayer.CurrentCampaign);
			return;
		}
		maxLevel = skillConfig.MaxLevel;
		
		Changes.text = "[FFFF00]" + sessionPlayer.GetSkillValueFromHeroVisual(skillKind) + "[-]";
		Lvl.text = "[FFFF00]" + currentLevel + "[-]/" + maxLevel;
		// Turning off the collider keeps this card from being clicked again at this point.
		transform.collider.enabled = false;

		// While points remain, the panel redraws the choices. After the last point, this card
		// animates out and the panel disables the rest.
		if (sessionPlayer.CurrentSkillPoints > 0) {
			skillPickPanel.ReDrawSkills();
		} else {
			TerminateUp();
			skillPickPanel.Disable(this);
		}
	}

	public void SetPositionIndex(int i) {
		// Three columns at x −300, 0 and 300, all at y 0. Indices past 2 wrap onto the same spots;
		// for example, 4 maps to 0.
		transform.localPosition = new Vector3(300 * (i % 3) - 300, 0, -10);
	}
	
	public void SetSessionPlayer(SessionPlayer player) {
		sessionPlayer = player;
	}

	public void SetPanel(SkillPickPanel panel) {
		skillPickPanel = panel;
	}

	/// <summary>
	/// Over 0.7 s the level label grows 40 times, the card rises 100 and moves 100 toward the
	/// camera, and it fades out. It is destroyed after 0.7 s, and the panel gets the same duration.
	/// </summary>
	public void TerminateUp() {
		TweenScale.Begin(Lvl.gameObject, 0.7f, new Vector3(40, 40, 0));
		TweenPosition.Begin(gameObject, 0.7f, new Vector3(transform.localPosition.x, transform.localPosition.y + 100, transform.localPosition.z - 100));
		TweenAlpha.Begin(gameObject, 0.7f, 0);
		Destroy(gameObject, 0.7f);
		skillPickPanel.TerminateWithSkillAnimation(this, 0.7f);
	}
	
	public void TerminateDown(float terminateTime) {
		TweenAlpha.Begin(gameObject, terminateTime, 0);
		Destroy(gameObject, terminateTime);
	}

	public void Disable() {
		// Instantly sets alpha to 0.7 (a duration of 0) and blocks clicks.
		TweenAlpha.Begin(gameObject, 0f, 0.7f);
		transform.collider.enabled = false;
	}
	
	public void Enable() {
		// Restores the card only if it can still be upgraded, fading it to full alpha over 0.3 s.
		if (currentLevel < maxLevel && sessionPlayer.CurrentSkillPoints > 0) {
			TweenAlpha.Begin(gameObject, 0.3f, 1);
			transform.collider.enabled = true;
		}
	}
}
