// Direction along the lane: towards smaller or larger x.
public enum GraphDirection
{
    Left,
    Right,
}
