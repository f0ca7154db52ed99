// A duel between two players: who invited whom, its game and state.
public class DuelInvite
{
    public string fromUid;
    public string toUid;
    public string gameId;
    public string state;

    public override string ToString()
    {
        return string.Format("Duel {0} -> {1} ({2}, {3})", fromUid, toUid, gameId, state);
    }
}
