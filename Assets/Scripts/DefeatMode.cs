// What the player chose after the hero fell.
public enum DefeatMode
{
    None,
    HeroDeath,
    Resurrect,
    Restart,
}
