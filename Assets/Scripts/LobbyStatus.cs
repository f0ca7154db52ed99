// Where a queued player stands: WAITING, or MATCHED_READY with the game, the host side and the opponent.
public class LobbyStatus
{
    public string state;
    public long queueSize;
    public string gameId;
    public bool isHost;
    public OpponentInfoResponse opponentInfo;

    public override string ToString()
    {
        return string.Format("LobbyStatus {0} queue {1} game {2} host {3}", state, queueSize, gameId, isHost);
    }
}
