// Settings of a computer player's economy AI.
public class SkirmishConfig
{
    public float InitialTier = 1;
}
