// The living units and buildings of a match (The.Cells) and the dead ones (The.DeadCells), with
// the lookups the AI and spells make: by side, friends, enemies, and by distance.
using System.Collections.Generic;
using UnityEngine;

public class UnitContainer
{
    private readonly List<Attackable> all = new List<Attackable>();

    public void Add(Attackable a)
    {
        if (!all.Contains(a))
            all.Add(a);
    }

    public void Remove(Attackable a)
    {
        all.Remove(a);
    }

    // Called each frame by every living unit: drops what has been destroyed meanwhile.
    public void Update(Attackable a)
    {
        if (all.Count > 0 && all[0] == null)
            all.RemoveAll(x => x == null);
    }

    public List<Attackable> GetAllUnits()
    {
        all.RemoveAll(x => x == null);
        return all;
    }

    public IEnumerable<Attackable> GetAllUnitsForPlayer(PlayerClass player)
    {
        foreach (Attackable a in GetAllUnits())
        {
            if (a.player == player)
                yield return a;
        }
    }

    // The units of the player and of its allies.
    public IEnumerable<Attackable> GetFriends(PlayerClass player)
    {
        foreach (Attackable a in GetAllUnits())
        {
            if (a.player != null && (a.player == player || player.IsFriend(a.player)))
                yield return a;
        }
    }

    public IEnumerable<Attackable> GetEnemies(PlayerClass player)
    {
        foreach (Attackable a in GetAllUnits())
        {
            if (a.player != null && player.IsEnemy(a.player))
                yield return a;
        }
    }

    public IEnumerable<Attackable> GetEnemiesInRange(Attackable center, float range)
    {
        Vector3 p = center.Position;
        foreach (Attackable a in GetEnemies(center.player))
        {
            if (a.IsAlive() && Vector3.Distance(a.Position, p) <= range)
                yield return a;
        }
    }

    // Everyone within range of a place: front reaches right of it, back left of it.
    public IEnumerable<Attackable> GetAttackablesInRangeAllPlayers(Vector3 position, float front, float back)
    {
        foreach (Attackable a in GetAllUnits())
        {
            float dx = a.Position.x - position.x;
            if (a.IsAlive() && dx <= front && -dx <= back)
                yield return a;
        }
    }

    // The units of one side within range of a unit: front is measured the way the unit's side
    // walks, back the other way.
    public IEnumerable<Attackable> GetAttackablesInRangeFrontBack(Player side, Attackable center, float front, float back)
    {
        float sign = center.player != null && center.player.DefaultDirection == GraphDirection.Left ? -1f : 1f;
        Vector3 p = center.Position;
        foreach (Attackable a in GetAllUnits())
        {
            if (a.player == null || a.player.player != side || !a.IsAlive())
                continue;
            float dx = (a.Position.x - p.x) * sign;
            if (dx <= front && -dx <= back)
                yield return a;
        }
    }
}
