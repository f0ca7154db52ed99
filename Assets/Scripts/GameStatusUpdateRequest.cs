// Reports a quick game's state (STARTED, COMPLETE, FAILED) to the lobby, under the path
// "started" or "finished".
public class GameStatusUpdateRequest : Request
{
    public string gameId;
    public bool isWinner;
    public string status;
    private readonly string urlStatus;

    public GameStatusUpdateRequest()
    {
    }

    public GameStatusUpdateRequest(string gameId, bool isWinner, string status, string urlStatus)
    {
        this.gameId = gameId;
        this.isWinner = isWinner;
        this.status = status;
        this.urlStatus = urlStatus;
    }

    public override string url
    {
        get { return base.url + "/" + urlStatus; }
    }
}
