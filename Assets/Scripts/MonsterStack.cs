// The monsters of one kind in a group: their hits are applied together.
using System.Collections.Generic;

public class MonsterStack : List<Monster>
{
    public bool IsEmpty()
    {
        RemoveAll(m => m == null);
        return Count == 0;
    }

    public void ApplyHit()
    {
        foreach (Monster m in ToArray())
        {
            if (m != null && m.attackable.IsAlive())
                m.attackable.ApplyHit();
        }
    }
}
