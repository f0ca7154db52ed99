// Accepts the duel invitation waiting for the player.
public class DuelAccept : Request
{
    public int protocolVersion;

    public DuelAccept()
    {
    }

    public DuelAccept(int protocolVersion)
    {
        this.protocolVersion = protocolVersion;
    }
}
