// Puts the player in the lobby's queue for a quick game; the answer is a PlayerToken.
public class AskForGameRequest : Request
{
    public string gameType;
    public string email;
    public string ip;
    public int protocolVersion;

    public AskForGameRequest()
    {
    }

    public AskForGameRequest(string gameType, string email, string ip, int protocolVersion)
    {
        this.gameType = gameType;
        this.email = email;
        this.ip = ip;
        this.protocolVersion = protocolVersion;
    }
}
