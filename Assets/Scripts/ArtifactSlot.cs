// Where an item is worn; None is the backpack.
public enum ArtifactSlot
{
    None,
    Head,
    Body,
    Legs,
    Weapon,
    Hand,
    Other,
    Other2,
}
