// How a match ended for the local player.
public enum FinishState
{
    None,
    Win,
    Lose,
    Victory,
    Defeat,
    Disconnected,
}
