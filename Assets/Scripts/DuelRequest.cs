// Invites a friend to a duel.
public class DuelRequest : Request
{
    public string friendUid;
    public int protocolVersion;

    public DuelRequest()
    {
    }

    public DuelRequest(string friendUid, int protocolVersion)
    {
        this.friendUid = friendUid;
        this.protocolVersion = protocolVersion;
    }
}
