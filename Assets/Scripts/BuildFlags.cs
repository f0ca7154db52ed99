// Switches of a build (ProjectConfig.Flags).
[System.Flags]
public enum BuildFlags
{
    None = 0,
    HideComix = 1,
    HideStarring = 2,
    ChinaServer = 4,
}
