/*
 * Level-up panel where the player picks a skill to upgrade. DrawSkills rebuilds one button for
 * each upgradable skill that is shown. StartCustomAnimation either plays an intro or goes straight
 * to EnableSkillButtons, which slides in the share button, redraws and unlocks the buttons. Every
 * exit goes through TerminateWithSkillAnimation, which fades the panel, closes it, restores the
 * previous music and invokes onTerminate. SetSessionPlayer must come first, since nearly every
 * method reads the stored player.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SkillPickPanel : IngamePopup
{
	public UIButton skillsButton;
	public GameObject skillUpgradeButtonPrefab;
	private SessionPlayer sessionPlayer;
	public Action onTerminate;
	public Transform innerPanel;
	public GameObject header;
	public UILabel panelName;
	public UILabel levelLabel;
	public UILabel skillLabel;
	public GameObject terminateButton;
	public GameObject levelPanel;
	public UISprite levelPanelBackground;
	public GameObject skillPanel;
	public UISprite skillPanelBackground;
	public UIButton shareButton;
	internal List<SkillUpgradeButton> skillUpgradeButtons = new List<SkillUpgradeButton>();

	private void AnimateShareButton()
	{
		// The share button only slides in when sharing is manual. In that case the level and skill
		// panels move 130 units apart and their backgrounds widen to 372 to make room.
		if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare() && !Session.IntegrationService.AutoShare())
		{
			TweenAlpha tweenAlpha = TweenAlpha.Begin(this.shareButton.gameObject, 0.5f, 1f);
			tweenAlpha.from = 0f;
			tweenAlpha.method = UITweener.Method.EaseOut;
			TweenPosition tweenPosition = TweenPosition.Begin(this.shareButton.gameObject, 0.5f, new Vector3(0f, -275f, 0f));
			tweenPosition.from = new Vector3(0f, -326f, 0f);
			tweenPosition.method = UITweener.Method.EaseOut;
			NGUITools.SetActive(this.shareButton.gameObject, true);
			TweenPosition.Begin(this.levelPanel, 0.5f, new Vector3(-130f, 0f, 0f)).method = UITweener.Method.EaseOut;
			TweenPosition.Begin(this.skillPanel, 0.5f, new Vector3(130f, 0f, 0f)).method = UITweener.Method.EaseOut;
			TweenWidth.Begin(this.levelPanelBackground, 0.5f, 372).method = UITweener.Method.EaseOut;
			TweenWidth.Begin(this.skillPanelBackground, 0.5f, 372).method = UITweener.Method.EaseOut;
		}
	}

	protected override void ManualStart()
	{
		UIEventListener.Get(this.terminateButton).onClick = delegate(GameObject a)
		{
			this.TerminatePopup();
		};
		// Escape acts like the terminate button.
		this.onEscButton = this.terminateButton;
		UIEventListener.Get(this.skillsButton.gameObject).onClick = delegate(GameObject a)
		{
			GuiBase.OpenSkillInfoPopup(this.sessionPlayer, null);
		};
		if (this.shareButton != null)
		{
			if (Session.IntegrationServiceExists())
			{
				// Auto-share fires once at start with automatic set. A click handler is attached
				// only when CanShare is true; if a service exists but cannot share, the button
				// gets no handler.
				if (Session.IntegrationService.AutoShare())
				{
					this.ShareAction(true);
				}
				if (Session.IntegrationService.CanShare())
				{
					UIEventListener.Get(this.shareButton.gameObject).onClick = delegate(GameObject a)
					{
						this.ShareAction(false);
					};
				}
			}
			else
			{
				UIUtils.SetEnabled(this.shareButton.transform, false);
			}
		}
	}

	private void ShareAction(bool automatic)
	{
		Session.IntegrationService.ShareLevelUp(this.sessionPlayer.HeroLevel[this.sessionPlayer.HeroMonster].GetValue(), automatic);
	}

	internal void StartCustomAnimation(bool withParticles)
	{
		base.PrepareDepth(true);
		base.transform.localPosition = new Vector3(0f, 0f, -60f);
		if (withParticles)
		{
			NGUITools.SetActive(this.header, true);
			The.gameLogic.gui.ShowLevelUpParticles();
			// This alpha tween goes from 0 to 0 over one second, which only works as a delay while
			// the header and particles play. Afterwards the inner panel shrinks from scale 12 to 1
			// and fades in over 0.5s, then EnableSkillButtons runs.
			TweenAlpha tweenAlpha = TweenAlpha.Begin(this.innerPanel.gameObject, 1f, 0f);
			tweenAlpha.from = 0f;
			EventDelegate.Set(tweenAlpha.onFinished, delegate
			{
				this.innerPanel.localScale = new Vector3(12f, 12f, 12f);
				TweenAlpha.Begin(this.innerPanel.gameObject, 0.5f, 1f).from = 0f;
				TweenScale tweenScale = TweenScale.Begin(this.innerPanel.gameObject, 0.5f, new Vector3(1f, 1f, 1f));
				tweenScale.method = UITweener.Method.EaseIn;
				EventDelegate.Set(tweenScale.onFinished, new EventDelegate.Callback(this.EnableSkillButtons), true);
			}, true);
			// The title group fades in and bounces from the centre up to y = 270 over the same
			// second.
			TweenAlpha.Begin(this.panelName.transform.parent.gameObject, 1f, 1f).from = 0f;
			this.panelName.transform.parent.localPosition = new Vector3(0f, 0f, 0f);
			TweenPosition tweenPosition = TweenPosition.Begin(this.panelName.transform.parent.gameObject, 1f, new Vector3(0f, 270f, 0f));
			tweenPosition.from = new Vector3(0f, 0f, 0f);
			tweenPosition.method = UITweener.Method.BounceIn;
		}
		else
		{
			NGUITools.SetActive(this.header, false);
			this.EnableSkillButtons();
		}
	}

	public void SetSessionPlayer(SessionPlayer player)
	{
		this.sessionPlayer = player;
	}

	internal void DrawSkills()
	{
		// Old buttons are torn down with zero hide time and the list is cleared before rebuilding.
		this.TerminateChildren(null, 0f);
		this.levelLabel.text = this.sessionPlayer.HeroLevel[this.sessionPlayer.HeroMonster].GetValue().ToString();
		this.skillLabel.text = this.sessionPlayer.SkillPoints[this.sessionPlayer.HeroMonster].GetValue().ToString();
		int buttonCount = 0;
		foreach (SkillKind skillKind in this.sessionPlayer.GetSkillsForUpgrade())
		{
			if (SkillsSetup.ShowInUI(this.sessionPlayer, skillKind))
			{
				SkillUpgradeButton button = NGUITools.AddChild(this.innerPanel.gameObject, this.skillUpgradeButtonPrefab).GetComponent<SkillUpgradeButton>();
				button.SetSessionPlayer(this.sessionPlayer);
				button.SetPanel(this);
				button.SetPositionIndex(buttonCount);
				button.SetSkillKind(skillKind);
				this.skillUpgradeButtons.Add(button);
				// New buttons start disabled; EnableSkillButtons unlocks them.
				button.Disable();
				buttonCount++;
			}
		}
		// With no upgradable skill shown, the panel terminates and the skill info popup opens
		// instead.
		if (buttonCount == 0)
		{
			this.TerminatePopup();
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<SkillKind, SkillConfig> skill in SkillsSetup.GetSkillsForCampaign(this.sessionPlayer.CurrentCampaign))
			{
				if (SkillsSetup.ShowInUI(this.sessionPlayer, skill.Key))
				{
					SkillKind key = skill.Key;
					int skillLevel = (int)this.sessionPlayer.CurrentHeroSkillLevel[key];
					SkillConfig skillConfig = SkillsSetup.GetSkillConfig(this.sessionPlayer.CurrentCampaign, key);
					string raceSuffix = string.Empty;
					if (skillConfig.LocalizeByRace)
					{
						raceSuffix = Session.GetPlayer().Race.ToString();
					}
					int maxLevel = skillConfig.MaxLevel;
					stringBuilder.AppendLine(string.Concat(new object[]
					{
						skillLevel,
						"/",
						maxLevel,
						" [00FFFF]",
						Localization.Get(key + raceSuffix),
						"[-] - ",
						Localization.Get("HeroStat" + key + raceSuffix)
					}));
				}
			}
			GuiBase.OpenSkillInfoPopup(this.sessionPlayer, null);
		}
	}

	internal void ReDrawSkills()
	{
		this.levelLabel.text = this.sessionPlayer.HeroLevel[this.sessionPlayer.HeroMonster].GetValue().ToString();
		this.skillLabel.text = this.sessionPlayer.SkillPoints[this.sessionPlayer.HeroMonster].GetValue().ToString();
		foreach (SkillUpgradeButton button in this.skillUpgradeButtons)
		{
			// These buttons are refreshed here, but EnableSkillButtons then calls DrawSkills,
			// which terminates them and builds new ones.
			button.SetSkillInfo();
		}
		this.EnableSkillButtons();
	}

	private void EnableSkillButtons()
	{
		this.AnimateShareButton();
		// Rebuilds the button list before the enable loop, so only the new buttons are enabled. If
		// DrawSkills found nothing, it has already terminated the popup, and the loop runs over an
		// empty list.
		this.DrawSkills();
		foreach (SkillUpgradeButton button in this.skillUpgradeButtons)
		{
			button.Enable();
		}
	}

	/// <summary>
	/// Locks every button except the picked one.
	/// </summary>
	public void Disable(SkillUpgradeButton pickedUpgradeButton)
	{
		foreach (SkillUpgradeButton button in this.skillUpgradeButtons)
		{
			if (button != pickedUpgradeButton)
			{
				button.Disable();
			}
		}
	}

	/// <summary>
	/// Passing null tears down all buttons. A picked button is skipped for TerminateDown, but it is
	/// still dropped from the list by Clear.
	/// </summary>
	private void TerminateChildren(SkillUpgradeButton pickedUpgradeButton, float hideTime)
	{
		foreach (SkillUpgradeButton button in this.skillUpgradeButtons)
		{
			if (button != pickedUpgradeButton)
			{
				button.TerminateDown(hideTime);
			}
		}
		this.skillUpgradeButtons.Clear();
	}

	public void TerminatePopup()
	{
		// Removes any level-up particles left over from the intro.
		if (GameGUI.levelUpParticles != null)
		{
			UnityEngine.Object.Destroy(GameGUI.levelUpParticles);
		}
		this.TerminateWithSkillAnimation(null, 0f);
	}

	public void TerminateWithSkillAnimation(SkillUpgradeButton pickedUpgradeButton, float terminateTime)
	{
		// The fades and the child teardown take 0.3s, yet Close, the music restore and onTerminate
		// run immediately, without waiting for them.
		TweenAlpha.Begin(base.gameObject, 0.3f, 0f);
		TweenAlpha.Begin(this.innerPanel.gameObject, 0.3f, 0f);
		this.TerminateChildren(pickedUpgradeButton, 0.3f);
		this.Close();
		Music.RestorePrevious();
		if (this.onTerminate != null)
		{
			this.onTerminate();
		}
	}
}
