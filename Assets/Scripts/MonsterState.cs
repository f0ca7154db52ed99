// What a unit is doing.
public enum MonsterState
{
    Idle,
    Walk,
}
