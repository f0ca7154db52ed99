using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the hero skill screen. Start creates one SkillSmallButton per campaign skill that
/// SkillsSetup.ShowInUI allows, wires the share button, animates the experience bar and shows free
/// skill points. RefreshSkillPoints and ResetButtons redraw the points label and every created
/// button without rebuilding them.
/// </summary>
public class SkillInfoScreen : MonoBehaviour {
	public SkillSmallButton skillSmallButtonPrefab;

	public GameObject shareButton;
	public UIScrollView buttonPanel;
	public UILabel levelLabel;
	
	/// <summary>
	/// Assigned elsewhere; OpenSkillPickWindow passes its RefreshSkillPoints as the popup's
	/// callback.
	/// </summary>
	internal WindowPanelUnlock windowPanelUnlock;

	SessionPlayer currentPlayer;
	List<SkillSmallButton> skillSmallButtons = new List<SkillSmallButton>();

	public UILabel SkillPointsText;
	public UIButton SkillPointsButton;

	public UISprite ExpSlider;
	public UILabel ExpCurrentExp;
	public UILabel ExpNextExp;
	public UILabel ExpCurrentLevel;

	public UILabel CurrentCharNameText;

	internal void RefreshSkillPoints() {
		// With points available, the label shows a green count and the unit text. Otherwise the
		// points button is hidden. The skill buttons are redrawn in both cases.
		if (currentPlayer != null && currentPlayer.CurrentSkillPoints > 0) {
			SkillPointsText.text = Utils.GetUnits(currentPlayer.CurrentSkillPoints, "FreeSkillPoints", "[00ff00]{0}[-] {1}");
		} else {
			NGUITools.SetActive(SkillPointsButton.gameObject, false);
		}
		
		ResetButtons();
	}
	
	public void OpenSkillPickWindow() {
		Debug.Log("Opening level up window!");
		GuiBase.OpenSkillPickPopup(false, windowPanelUnlock.RefreshSkillPoints);
	}	

	void UpdateExp() {
		float currentExp = currentPlayer.CurrentExperience;
		float prevLevelExp = currentPlayer.GetExpForPrevLevel();
		float nextLevelExp = currentPlayer.GetExpForNextLevel();
		float currentLevel = currentPlayer.CurrentHeroLevel;

		// Clamping the previous-level threshold to the current experience keeps the fraction from
		// going negative, and Math.Min caps it at 1. For example, 1000 previous, 2000 next and
		// 1500 current give 0.5, a bar 416 of 832 wide, grown from 0 over 0.8 s.
		prevLevelExp = Mathf.Min(prevLevelExp, currentExp);
		float exp = Math.Min(1, (currentExp - prevLevelExp) / (nextLevelExp - prevLevelExp));

		TweenWidth tween = TweenWidth.Begin(ExpSlider, 0.8f, (int) (832f * exp));
		tween.from = 0;
		tween.method = UITweener.Method.EaseOut;

		// The label counts up from the previous-level threshold to the current experience over the
		// same 0.8 s.
		ExpCurrentExp.text = prevLevelExp.ToString();
		TweenLabelText tween2 = TweenLabelText.Begin(ExpCurrentExp.gameObject, 0.8f, (int)currentExp);
		tween2.format = "{0:#,0}";
		tween2.method = UITweener.Method.EaseOut;
		// The next-level amount is shown with digit group separators, followed by the localized
		// unit chosen for prevLevelExp.
		ExpNextExp.text = "/" + String.Format("{0:#,0}", nextLevelExp) + Utils.GetUnits((int)prevLevelExp, "Xp", " [aaeeff]{1}[-]");
		ExpCurrentLevel.text = currentLevel.ToString();
	}

	void Start() {
		currentPlayer = Session.GetPlayer();
		// With no session player, the screen is left unpopulated.
		if (currentPlayer == null) {
			return;
		}

		CurrentCharNameText.text = Localization.Get(currentPlayer.HeroMonster.ToString());

		int n = 0;
		foreach (var pair in SkillsSetup.GetSkillsForCampaign(currentPlayer.CurrentCampaign)) {
			if (SkillsSetup.ShowInUI(currentPlayer, pair.Key)) {
				SkillKind skillKind = pair.Key;

				SkillSmallButton skillSmallButton = NGUITools.AddChild(buttonPanel.gameObject, skillSmallButtonPrefab.gameObject).GetComponent<SkillSmallButton>();

				skillSmallButtons.Add(skillSmallButton);
				skillSmallButton.SetSessionPlayer(currentPlayer);
				// Width 660, height 180 and one per row make a vertical list. n counts only the
				// shown skills, so there are no gaps.
				skillSmallButton.SetPositionRaw(n, 660, 180, 1);
				skillSmallButton.SetSkillKind(skillKind);

				n++;
			}
		}

		if (shareButton != null) {
			// The click handler is attached only when an integration service exists and can share;
			// otherwise the button is disabled.
			if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare()) {
				UIEventListener.Get(shareButton.gameObject).onClick = (GameObject go) => { ShareAction(false); };
			} else {
				UIUtils.SetEnabled(shareButton.transform, false);
			}
		}
		UpdateExp();

		RefreshSkillPoints();
	}

	void ShareAction(bool automatic) {
		// Shares the level of the current hero; false marks the share as user-triggered by the
		// button.
		Session.IntegrationService.ShareLevelUp(currentPlayer.HeroLevel[currentPlayer.HeroMonster].GetValue(), automatic);
	}

	internal void ResetButtons() {
		buttonPanel.ResetPosition();
		ResetSkillButtons();
	}

	void ResetSkillButtons() {
		foreach (SkillSmallButton skillSmallButton in skillSmallButtons) {
			skillSmallButton.SetSkillInfo();
		}
	}
}
