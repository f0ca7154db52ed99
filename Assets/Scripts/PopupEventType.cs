// Sections of the after-match and new-items popups.
public enum PopupEventType
{
    /// <summary>
    /// Values count up from 0 in this order, so putting a member in the middle shifts the number of
    /// every member after it.
    /// </summary>
    UnitsKilled,
    UnitsLost,
    BuildingsKilled,
    BuildingsLost,
    NewArtifactsFound,
    BrokenArtifacts,
    NewUnitsUnlocked,
    NewBuildingsUnlocked,
    NewSpellsUnlocked,
    NewUnitsAvailableForUnlock,
    NewBuildingsAvailableForUnlock,
    NewSpellsAvailableForUnlock,
    UpgradedUnits,
    UpgradedBuildings,
    UpgradedSpells,
    MissingAny,
    MissingAll,
}
