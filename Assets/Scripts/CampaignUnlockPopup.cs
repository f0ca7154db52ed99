using UnityEngine;

/// <summary>
/// Tells what opens a locked campaign (a VIP account, enough rubies or enough friends) with a
/// button for each way; on close GuiBase checks the campaign again.
/// </summary>
public class CampaignUnlockPopup : IngamePopup
{
	public UILabel Header;
	public UILabel Descr;
	public UIButton VipButton;
	public UIButton RubyButton;
	public UIButton FriendsButton;

	private Campaign campaign;

	internal void SetCampaign(Campaign newCampaign)
	{
		campaign = newCampaign;
		CampaignConfig config = CampaignSetup.Campaigns[campaign];
		Header.text = Localization.Get(campaign.ToString());
		Descr.text = string.Format(Localization.Get("CampaignUnlockDescr"), config.NeededRuby, config.NeededFriends);
		NGUITools.SetActive(VipButton.gameObject, config.NeededVip);
		UIEventListener.Get(VipButton.gameObject).onClick = delegate(GameObject go)
		{
			Session.IntegrationService.PaymentService.Purchase(ItemType.premium_account);
		};
		UIEventListener.Get(RubyButton.gameObject).onClick = delegate(GameObject go)
		{
			GuiBase.OpenPaymentWindow(Recheck);
		};
		UIEventListener.Get(FriendsButton.gameObject).onClick = delegate(GameObject go)
		{
			Session.IntegrationService.InviteFriends();
		};
	}

	private void Recheck()
	{
		if (Session.sessionPlayer.IsCampaignAvailable(campaign))
		{
			Close();
		}
	}
}
