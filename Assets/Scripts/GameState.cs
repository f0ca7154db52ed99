// Where an online game played through the lobby stands.
public enum GameState
{
    Waiting,
    Stopping,
}
