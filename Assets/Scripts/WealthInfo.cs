using System.Collections.Generic;

// The lobby's answer to GetWealthRequest: the account's wealth and, while lives are below the
// maximum, the seconds until the next one comes and until all are back (0: none coming).
public class WealthInfo
{
    public Dictionary<WealthType, int> wealth = new Dictionary<WealthType, int>();
    public int nextLifeSeconds;
    public int fullLivesSeconds;
}
