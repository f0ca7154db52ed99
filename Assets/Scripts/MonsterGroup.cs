// A band of one side's monsters walking close together, by kind; spells can pick a kind of the
// band as their target.
using System.Collections.Generic;
using UnityEngine;

public class MonsterGroup : Dictionary<MonsterKind, MonsterStack>
{
    // The monster furthest ahead marks where the band is.
    public Transform GetPosition()
    {
        Monster lead = null;
        foreach (MonsterStack stack in Values)
        {
            foreach (Monster m in stack)
            {
                if (m == null)
                    continue;
                if (lead == null || Ahead(m, lead))
                    lead = m;
            }
        }
        return lead != null ? lead.transform : null;
    }

    private static bool Ahead(Monster a, Monster b)
    {
        bool right = a.attackable.player == null || a.attackable.player.DefaultDirection == GraphDirection.Right;
        return right ? a.transform.position.x > b.transform.position.x : a.transform.position.x < b.transform.position.x;
    }

    internal void Add(Monster m)
    {
        MonsterStack stack;
        if (!TryGetValue(m.MonsterKind, out stack))
        {
            stack = new MonsterStack();
            Add(m.MonsterKind, stack);
        }
        stack.Add(m);
        m.Group = this;
    }
}
