// Asks the lobby whether the queued player has been paired (LobbyStatus).
public class CheckGame : Request
{
    public string playerToken;
}
