// Whether a level is drawn flat or in depth.
public enum GameDimenstion
{
    _2D,
    _3D,
}
