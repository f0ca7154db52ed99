// Kinds of online game played through the lobby.
public enum MultiplayerGameType
{
    None,
    Ranked,
    Duel,
}
