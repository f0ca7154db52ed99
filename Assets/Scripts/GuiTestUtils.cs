using UnityEngine;

/// <summary>
/// Made-up data to look at the screens without playing: a fresh profile of the first campaign
/// with a random win (stars, gold, the campaign's first unit and building as new unlocks).
/// </summary>
public static class GuiTestUtils
{
	public static SessionPlayer CreatePlayer()
	{
		CampaignConfig campaign = null;
		foreach (CampaignConfig config in CampaignSetup.GetUnlockedByDefaultCampaigns())
		{
			campaign = config;
			break;
		}
		SessionPlayer player = SessionPlayer.CreateDefaultSave(campaign.Campaign);
		GameInfo info = new GameInfo();
		info.RewardStarsOld = Random.Range(0, 3);
		info.RewardStars = Random.Range(info.RewardStarsOld, 4);
		info.CollectedGold = Random.Range(10, 200);
		info.lastWinGoldOnce = Random.Range(50, 300);
		info.TotalAddedExp = Random.Range(10, 500);
		foreach (MonsterKind monster in TiersSetup.GetMonsters(player.Race, 1))
		{
			info.NewMonsters[monster] = 1;
			break;
		}
		BuildingKind building = BuildingsSetup.GetBuildingKind(player.Race, BuildingRole.Main);
		if (building != BuildingKind.None)
		{
			info.NewBuildings[building] = 2;
		}
		player.gameInfo = info;
		return player;
	}
}
