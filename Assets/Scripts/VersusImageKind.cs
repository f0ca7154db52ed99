// Sizes of the race-versus picture.
public enum VersusImageKind
{
    Small,
}
