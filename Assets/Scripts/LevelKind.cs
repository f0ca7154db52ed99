// Campaign mission or endless mission.
public enum LevelKind
{
    Campaign,
    Endless,
}
