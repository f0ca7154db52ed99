// What a building does for its race; BuildingsSetup maps race and role to a kind.
public enum BuildingRole
{
    None,
    Main,
    WoodGenerator,
    DefenseTower,
}
