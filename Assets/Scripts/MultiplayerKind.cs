// Kinds of multiplayer games.
public enum MultiplayerKind
{
    Deathmatch,
    Skirmish,
    QuickPlay,
    DuelHuman,
    DuelNature,
}
