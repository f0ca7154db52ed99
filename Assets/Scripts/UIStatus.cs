// The match interface's mode.
public enum UIStatus
{
    Null,
    Normal,
    BuildingMode,
    WaitForSpellTarget,
    Popup,
    RemovedGameGui,
}
