// Reports a finished level: the lobby keeps each player's furthest level of each campaign.
public class LevelDoneRequest : Request
{
    public int level;
    public Campaign campaign;
    public bool win;

    public LevelDoneRequest()
    {
    }

    public LevelDoneRequest(int level, Campaign campaign, bool win)
    {
        this.level = level;
        this.campaign = campaign;
        this.win = win;
    }
}
