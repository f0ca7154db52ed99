// The online game the player is in: its kind, the side that gets told, the lobby's queue token,
// the game and the opponent once paired.
public class MultiplayerState
{
    public MultiplayerGameType GameType;
    public MultiplayerCallback multiplayerCallback;
    public GameState gameState;
    public string playerToken;
    public long queueSize;
    public string gameId;
    public FriendInfo opponentInfo;

    public MultiplayerState(MultiplayerGameType gameType, MultiplayerCallback multiplayerCallback)
    {
        GameType = gameType;
        this.multiplayerCallback = multiplayerCallback;
    }
}
