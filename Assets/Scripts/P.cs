using System.Collections.Generic;

// The lobby's answer to a ping: new bonuses and gifts, the statistics level (sl, 0: unchanged) and
// a command for the client.
public class P
{
    public List<BonusResponse> bonuses;
    public List<GiftResponse> gifts;
    public int sl;
    public PingCommand command;
}
