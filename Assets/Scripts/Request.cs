// A message to the lobby's REST service: its public fields go as the JSON body, and it is posted
// to the lobby address followed by the class's own name (GameStat overrides the address).
public class Request
{
    public string authToken;

    public virtual string url
    {
        get { return GlobalSetup.LobbyServerAddress + GetType().Name; }
    }

    public override string ToString()
    {
        return GetType().Name;
    }
}
