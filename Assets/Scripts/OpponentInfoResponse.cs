/// <summary>
/// Holds an opponent's name, photo and rating, prints them as text, and turns them into a league
/// entry at a given place.
/// </summary>
public class OpponentInfoResponse
{
	public string name;
	public string photo;
	public int rating;

	public OpponentInfoResponse()
	{
	}

	public override string ToString()
	{
		return string.Format("Name: {0}, Photo: {1}, Rating: {2}", name, photo, rating);
	}

	public PlayerLeagueData GetPlayerLeagueData(int place)
	{
		PlayerLeagueData playerLeagueData = new PlayerLeagueData();
		// Uid is left empty and race fixed to Human, as this class holds neither.
		playerLeagueData.playerUid = string.Empty;
		playerLeagueData.placeInDivision = place;
		playerLeagueData.playerRating = rating;
		playerLeagueData.playerFullName = name;
		playerLeagueData.playerBestHeroRace = Race.Human;
		return playerLeagueData;
	}
}
