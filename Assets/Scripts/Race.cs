// Sides of a match. None (0) is random or unset: ArtifactsSetup and RaceSelector count on it.
public enum Race
{
    None,
    Human,
    Nature,
    Aliens,
    Neutral,
    Effects,
}
