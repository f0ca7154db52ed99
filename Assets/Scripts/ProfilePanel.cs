/*
 * Fills the profile labels from two sources: name, rank, league and rubies come from the
 * integration service and are left blank when it does not exist, while hero level, stars and gold
 * come from the saved profile. Stars read as earned-and-bought over total for the current
 * campaign, for example 12/30.
 */
using UnityEngine;

/// <summary>
/// The player's own profile: name, rank and league, hero level, stars, gold and rubies.
/// </summary>
public class ProfilePanel : IngamePopup
{
	public UILabel NameLabel;
	public UILabel RankLabel;
	public UILabel LeagueLabel;
	public UILabel HeroLevelLabel;
	public UILabel StarsLabel;
	public UILabel GoldLabel;
	public UILabel RubiesLabel;

	internal void UpdateData()
	{
		FriendInfo myInfo = Session.IntegrationServiceExists() ? Session.IntegrationService.GetMyInfo() : null;
		NameLabel.text = myInfo != null ? myInfo.GetFullName() : string.Empty;
		RankLabel.text = Session.IntegrationServiceExists() ? Session.IntegrationService.GetMyRank().ToString() : string.Empty;
		LeagueLabel.text = Session.IntegrationServiceExists() ? Localization.Get(Session.IntegrationService.GetMyLeague().ToString()) : string.Empty;
		RubiesLabel.text = Session.IntegrationServiceExists() ? Session.IntegrationService.Get(WealthType.RUBIES) + " [ruby]" : string.Empty;

		// When LoadSave(false) returns null, the hero level, stars and gold labels keep whatever
		// text they had before.
		SessionPlayer player = Session.LoadSave(false);
		if (player != null)
		{
			HeroLevelLabel.text = player.CurrentHeroLevel.ToString();
			StarsLabel.text = player.GetTotalStarsEarnedAndBought(player.CurrentCampaign) + "/" + player.GetTotalStars(player.CurrentCampaign);
			GoldLabel.text = player.CurrentGold + " [gold]";
		}
	}
}
