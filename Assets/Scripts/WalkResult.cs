// What happens to an object on an edge when a unit walks over it.
public enum WalkResult
{
    Pass,
    Destroyed,
}
