// One row of a league division.
public class PlayerLeagueData
{
    public string playerUid;
    public int placeInDivision;
    public int playerRating;
    public string playerFullName;
    public Race playerBestHeroRace;
}
