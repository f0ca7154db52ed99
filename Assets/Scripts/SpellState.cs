// State of a spell (Idle, Casting, Cooldown) and of its action-bar button (Locked .. Researched).
public enum SpellState
{
    Locked,
    Unlocked,
    Researching,
    Researched,
    Idle,
    Casting,
    Cooldown
}
