// What a unit is, as flags: spells and attacks pick targets by category.
[System.Flags]
public enum UnitCategory
{
    None = 0,
    Ground = 1,
    Flying = 2,
    Hero = 4,
    Invul = 8,
    Building = 16,
}
