// The platform a build is made for.
public enum BuildTargetGroupDaldeRio
{
    Unknown,
    Android,
}
