using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the campaign to play from the main menu: one button per campaign (locked ones greyed).
/// Picking starts the campaign: with no profile yet a new one is made for it, in reset mode its
/// progress is cleared first (after a confirmation); then the game goes on to the upgrade screen
/// or straight into the next level.
/// </summary>
public class CampaignSelectionScreen : IngamePopup
{
	private enum Mode
	{
		Continue,
		CreateProfile,
		Reset
	}

	public UILabel Header;
	public UIGrid Grid;
	public UIButton CampaignButtonPrefab;

	private Mode mode = Mode.Continue;
	private readonly List<GameObject> buttons = new List<GameObject>();

	protected override void ManualAwake()
	{
		onClose = delegate()
		{
			if (MainMenu.GetInstance() != null)
			{
				MainMenu.GetInstance().SetState(MainMenu.MainMenuState.Main);
			}
		};
	}

	internal void StartSingleplayer()
	{
		Show(Mode.Continue, "SelectCampaign");
	}

	internal void CreateProfileAndSelectCampaign()
	{
		Show(Mode.CreateProfile, "SelectCampaign");
	}

	internal void ResetCampaign()
	{
		Show(Mode.Reset, "ResetCampaign");
	}

	private void Show(Mode newMode, string headerKey)
	{
		mode = newMode;
		Header.text = Localization.Get(headerKey);
		foreach (GameObject button in buttons)
		{
			NGUITools.Destroy(button);
		}
		buttons.Clear();
		NGUITools.SetActive(CampaignButtonPrefab.gameObject, true);
		SessionPlayer player = Session.sessionPlayer;
		List<Campaign> campaigns = new List<Campaign>();
		if (mode == Mode.CreateProfile || player == null)
		{
			foreach (CampaignConfig config in CampaignSetup.GetUnlockedByDefaultCampaigns())
			{
				campaigns.Add(config.Campaign);
			}
		}
		else
		{
			foreach (Campaign campaign in CampaignSetup.Campaigns.Keys)
			{
				if (GlobalSetup.AllowedCampaigns.Contains(campaign))
				{
					campaigns.Add(campaign);
				}
			}
		}
		foreach (Campaign campaign in campaigns)
		{
			Campaign picked = campaign;
			GameObject button = NGUITools.AddChild(Grid.gameObject, CampaignButtonPrefab.gameObject);
			button.name = campaign.ToString();
			button.GetComponentInChildren<UILabel>().text = Localization.Get(campaign.ToString());
			bool open = mode == Mode.CreateProfile || player == null || player.IsCampaignUnlocked(campaign);
			button.GetComponent<UIButton>().isEnabled = open;
			UIEventListener.Get(button).onClick = delegate(GameObject go) { Pick(picked); };
			buttons.Add(button);
		}
		NGUITools.SetActive(CampaignButtonPrefab.gameObject, false);
		Grid.Reposition();
	}

	private void Pick(Campaign campaign)
	{
		if (mode == Mode.Reset)
		{
			GuiBase.ConfirmPopup(Localization.Get("AreYouSureToResetCampaign"), Localization.Get("ResetCampaign"), delegate()
			{
				Session.sessionPlayer.ResetCampaign(campaign);
				StartCampaign(campaign);
			});
			return;
		}
		if (mode == Mode.CreateProfile || Session.sessionPlayer == null)
		{
			Session.sessionPlayer = SessionPlayer.CreateDefaultSave(campaign);
		}
		StartCampaign(campaign);
	}

	/// <summary>
	/// The campaign becomes the profile's current one and the game type Campaign; the profile is
	/// saved before the next scene.
	/// </summary>
	private void StartCampaign(Campaign campaign)
	{
		SessionPlayer player = Session.sessionPlayer;
		player.ChangeCampaign(campaign);
		Session.GameType = GameType.Campaign;
		Session.lastPlayedCampaign = campaign;
		Session.SoftSave();
		player.LoadUpgradeScreenOrNextLevel();
	}
}
