// Parts of the game fetched as one (the network game's maps).
public enum Pack
{
    Main,
    Network,
}
