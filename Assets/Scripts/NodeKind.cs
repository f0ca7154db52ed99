// What a graph node is for.
public enum NodeKind
{
    Path,
    Camera,
}
