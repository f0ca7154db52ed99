// Hit effects a spell deals and a unit shows (flags; Attackable.CrossDamageEffect picks the shared one).
[System.Flags]
public enum DamageEffect
{
    None = 0,
    Blood = 1,
    Sparks = 2,
    Fire = 4
}
