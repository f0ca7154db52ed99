// Monster.IsAlive() as the game calls it: on the monster a reference holds, which may be none yet
// (a side's hero before it is spawned) or destroyed; such a monster is not alive.
public static class MonsterExtensions
{
    public static bool IsAlive(this Monster monster)
    {
        return Monster.IsAlive(monster);
    }
}
