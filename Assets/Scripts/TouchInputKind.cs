// The kind of target a spell takes from a touch.
public enum TouchInputKind
{
    None,
    AbsolutePosition,
    GraphPosition,
    Attackable,
}
