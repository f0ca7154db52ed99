// Kinds of timed effects on a unit.
public enum BuffType
{
    Burning,
    Smoke
}
