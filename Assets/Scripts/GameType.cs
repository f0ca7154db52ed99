// What kind of match is played.
public enum GameType
{
    None,
    Campaign,
    Skirmish,
    Network,
    AfterNetwork,
    Dev,
}
