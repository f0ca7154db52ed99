// Takes the player out of the quick-game queue.
public class CancelGameRequest : Request
{
    public string playerToken;

    public CancelGameRequest()
    {
    }

    public CancelGameRequest(string playerToken)
    {
        this.playerToken = playerToken;
    }
}
