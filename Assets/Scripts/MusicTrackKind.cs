// Music tracks the game plays.
public enum MusicTrackKind
{
    None,
    HumanSmallest,
    Starring,
    LevelUp,
}
