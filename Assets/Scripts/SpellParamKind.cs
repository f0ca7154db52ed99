// Spell parameters an item can raise.
public enum SpellParamKind
{
    AttackDamage,
    AttackRange,
    CooldownDelay,
    Duration,
    Special1,
}
