using System.Collections.Generic;

// Sends a gift to friends; the lobby hands it to each of them at their next ping.
public class GiftRequest : Request
{
    public List<string> uids;
    public string source;
    public GiftType giftType;

    public GiftRequest()
    {
    }

    public GiftRequest(List<string> uids, string source, GiftType giftType)
    {
        this.uids = uids;
        this.source = source;
        this.giftType = giftType;
    }
}
