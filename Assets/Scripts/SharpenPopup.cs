/*
 * Runs one attempt to raise an artifact's level by one, paid in gold or rubies. SetArtifact caches
 * the artifact, its slot, kind and config and works out the target level; UpdateWindow then fills
 * labels and buttons from that cached state. The two buttons wired in ManualStart call Sharpen,
 * which checks funds, locks the buttons and plays a progress tween. When the tween finishes, the
 * session player makes the upgrade attempt, the session is saved, and success or failure effects
 * lead into a result popup. SetArtifact has to run before any click, because Sharpen reads the
 * cached artifact without loading it.
 */
using System;
using UnityEngine;

public class SharpenPopup : IngamePopup
{
	public UILabel sharpenButtonGoldLabel;
	public UIImageButton sharpenButtonGold;
	public UILabel sharpenButtonRubyLabel;
	public UIImageButton sharpenButtonRuby;
	public UILabel oldLvlLabel;
	public UILabel oldLvlDescr;
	public UILabel newLvlLabel;
	public UILabel newLvlDescr;
	public UILabel breakLabel;
	public UILabel artifactName;
	public UISprite Artifact1;
	public UISprite Artifact2;
	public UISlider progress;
	public ParticleSystem explosion;
	public ParticleSystem successParticles;
	public GameObject successIcon;
	public AudioClip processSound;
	public AudioClip successSound;
	public AudioClip failedSound;
	private ArtifactItemSlot currentSlot;
	private Artifact artifact;
	private ArtifactKind artifactKind;
	private ArtifactsConfig artifactsConfig;
	private int nextLevel;
	private Action onProcessDoneAction;
	/// <summary>
	/// Progress duration in seconds for gold upgrades; Sharpen shortens it to 0.5 seconds for ruby
	/// upgrades.
	/// </summary>
	private const float TimeToSharpen = 1.5f;

	internal void SetArtifact(Artifact newArtifact)
	{
		if (newArtifact != null)
		{
			this.artifact = newArtifact;
			this.currentSlot = this.artifact.CurrentStandartItemSlot;
			this.artifactKind = newArtifact.ArtifactKind;
			this.artifactsConfig = newArtifact.Config;
			// Target level is one above the current level. Example: level 4 with max 5 gives 5.
			// Level 5 with max 5 gives 6, which the clamp turns back into 5, equal to the current
			// level. UpdateWindow and Sharpen read that equality as "already at max".
			this.nextLevel = (int)this.artifact.Level + 1;
			if (this.nextLevel > this.artifactsConfig.MaxArtifactLevel)
			{
				this.nextLevel = Math.Max((int)this.artifact.Level, this.artifactsConfig.MaxArtifactLevel);
			}
			// Starts the bar empty; UpdateWindow fills it to 1 when no upgrade is possible.
			this.progress.value = 0f;
			this.UpdateWindow();
		}
		else
		{
			Debug.Log("Set Artifact = null :(");
		}
	}

	private void UpdateWindow()
	{
		this.Artifact1.spriteName = this.artifactKind.ToString();
		this.Artifact2.spriteName = this.artifactKind.ToString();
		this.artifactName.text = Localization.Get(this.artifactKind.ToString());
		this.oldLvlLabel.text = this.artifact.Level.ToString();
		this.newLvlLabel.text = this.nextLevel.ToString();
		this.oldLvlDescr.text = this.artifact.GetStatsDescription(Session.sessionPlayer, 0);
		this.newLvlDescr.text = this.artifact.GetStatsDescription(Session.sessionPlayer, this.nextLevel);
		// An upgrade is offered only when the clamp left nextLevel above the current level.
		if (this.nextLevel > (int)this.artifact.Level)
		{
			this.sharpenButtonGoldLabel.text = string.Format(Localization.Get("SharpenForGold"), this.artifact.GetUpgradeCost());
			NGUITools.SetActive(this.sharpenButtonRuby.gameObject, true);
			// The ruby price is not stored; it is converted from the gold upgrade cost each time.
			int goldCostInRubies = IntegrationService.GetGoldCostInRubies(this.artifact.GetUpgradeCost());
			this.sharpenButtonRubyLabel.text = string.Format(Localization.Get("SharpenForRuby"), goldCostInRubies);
			// The probability is scaled to a percentage for display, so 0.35 shows as 35.
			this.breakLabel.text = string.Format(Localization.Get("SharpenSuccessProbability"), Session.sessionPlayer.GetArtifactUpgradeProbability(this.artifact) * 100f);
		}
		else
		{
			this.progress.value = 1f;
			this.sharpenButtonGoldLabel.text = Localization.Get("SharpenUnavailable");
			NGUITools.SetActive(this.sharpenButtonRuby.gameObject, false);
			this.breakLabel.text = Localization.Get("SharpenUnavailableDescr");
		}
	}

	private void Sharpen(bool forRubies = false)
	{
		// At max level this popup hides, and the max-level notice is shown with Close as its
		// dismiss action.
		if (this.artifact != null && this.nextLevel <= (int)this.artifact.Level)
		{
			base.SlowHide(false);
			this.ShowMaxPopup(new Action(this.Close));
			return;
		}
		if (forRubies)
		{
			int goldCostInRubies = IntegrationService.GetGoldCostInRubies(this.artifact.GetUpgradeCost());
			// When funds are short, a payment window opens and the method returns before any
			// button is locked or any tween starts.
			if (!Session.IntegrationService.Fits(WealthType.RUBIES, goldCostInRubies))
			{
				GuiBase.OpenPaymentWindow(null);
				return;
			}
		}
		else
		{
			int upgradeCost = this.artifact.GetUpgradeCost();
			if (!Session.sessionPlayer.EnoughGold(upgradeCost))
			{
				GuiBase.OpenGoldPaymentWindow(upgradeCost, "YouNeedMoreGoldDescr2", () => this.StartAnimation(), null);
				return;
			}
		}
		// Locks the buttons so a second click cannot start a parallel attempt. They unlock again
		// in the failure path, or after success when max level is not yet reached.
		base.DisableButtons();
		SdUtils.PlaySound(this.processSound);
		this.Artifact2.color = Color.white;
		float duration = TimeToSharpen;
		if (forRubies)
		{
			duration = 0.5f;
		}
		// The second artifact sprite fades in while the slider fills from 0 to 1, both over the
		// same duration.
		TweenAlpha.Begin(this.Artifact2.gameObject, duration, 1f).from = 0f;
		TweenSliderValue tweenSliderValue = TweenSliderValue.Begin(this.progress.gameObject, duration, 1f, null, null);
		tweenSliderValue.from = 0f;
		EventDelegate.Set(tweenSliderValue.onFinished, delegate
		{
			// TryToUpgradeArtifact decides the outcome. The session is saved in both branches.
			if (Session.sessionPlayer.TryToUpgradeArtifact(this.artifact, forRubies))
			{
				Session.SaveToServer(false, true, false);
				SdUtils.PlaySound(this.successSound);
				NGUITools.SetActive(this.successIcon, true);
				this.successIcon.GetComponent<TweenAlpha>().enabled = true;
				this.successIcon.GetComponent<TweenAlpha>().Reset();
				this.successIcon.GetComponent<TweenScale>().enabled = true;
				this.successIcon.GetComponent<TweenScale>().Reset();
				this.successParticles.gameObject.SetActive(true);
				this.successParticles.Play();
				this.successParticles.loop = false;
				// The done popup waits until the success icon's scale tween ends. Its close
				// callback refreshes the window and, once max is reached, shows the max notice,
				// which closes this popup.
				EventDelegate.Set(this.successIcon.GetComponent<TweenScale>().onFinished, delegate
				{
					GuiBase.ShowArtifactPopup(this.artifact, delegate
					{
						this.SetArtifact(this.artifact);
						if ((int)this.artifact.Level >= this.artifactsConfig.MaxArtifactLevel)
						{
							this.ShowMaxPopup(new Action(this.Close));
						}
					}, ArtifactPopup.PopupType.ArtifactSharpenDone, Localization.Get("SharpenDone"), Localization.Get("SharpenDoneDescr"), "sharpen-orange", false, false, null);
					// Checked right after the done popup opens: at max this popup hides, otherwise
					// the buttons unlock for another try.
					if ((int)this.artifact.Level >= this.artifactsConfig.MaxArtifactLevel)
					{
						base.SlowHide(false);
					}
					else
					{
						base.EnableButtons();
					}
				}, true);
			}
			else
			{
				Session.SaveToServer(false, true, false);
				SdUtils.PlaySound(this.failedSound);
				// Refreshes labels and costs so they match the artifact's state after the failed
				// attempt.
				this.SetArtifact(this.artifact);
				this.explosion.gameObject.SetActive(true);
				this.explosion.Play();
				this.explosion.loop = false;
				// The sprite darkens to black over 0.5s before the failure popup appears.
				TweenColor tweenColor = TweenColor.Begin(this.Artifact2.gameObject, 0.5f, Color.black);
				EventDelegate.Set(tweenColor.onFinished, delegate
				{
					// Closing the failure popup closes this one as well.
					GuiBase.ShowArtifactPopup(this.artifact, new Action(this.Close), ArtifactPopup.PopupType.ArtifactSharpenFailed, Localization.Get("SharpenFailed"), Localization.Get("SharpenFailedDescr"), "sharpen-blue", true, false, delegate
					{
						// Retry reopens a fresh sharpen popup with the same artifact and done
						// callback.
						GuiBase.ShowSharpenPopup(this.artifact, this.onProcessDoneAction);
					});
					base.EnableButtons();
				}, true);
			}
			// Runs for both outcomes as soon as the result is known, before the delayed result
			// popups appear.
			if (this.onProcessDoneAction != null)
			{
				this.onProcessDoneAction();
			}
			if (this.currentSlot != null)
			{
				this.currentSlot.Sync();
			}
		}, true);
	}

	private void ShowMaxPopup(Action action)
	{
		// The max-level notice reuses the ArtifactSellFailed popup type with sharpen texts.
		GuiBase.ShowArtifactPopup(this.artifact, action, ArtifactPopup.PopupType.ArtifactSellFailed, Localization.Get("SharpenMax"), Localization.Get("SharpenMaxDescr"), "sharpen-orange", false, false, null);
	}

	protected override void ManualStart()
	{
		UIEventListener.Get(this.sharpenButtonGold.gameObject).onClick = delegate(GameObject a)
		{
			this.Sharpen(false);
		};
		UIEventListener.Get(this.sharpenButtonRuby.gameObject).onClick = delegate(GameObject a)
		{
			this.Sharpen(true);
		};
	}

	public void SetAction(Action newOnProcessDone)
	{
		this.onProcessDoneAction = newOnProcessDone;
	}
}
