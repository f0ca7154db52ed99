// Holds units that walk over it. Put on an edge (Edge.AddObject) it stands at its own place; on a
// unit it moves with the unit, offsetDistance behind it in offsetDirection. It holds units walking
// in blockDirection whose category has includeCategory and not skipCategory: the local player's
// side when blockFriendlies, its enemies otherwise.
using System.Collections.Generic;
using UnityEngine;

public class Blocker : MonoBehaviour
{
    public GraphDirection blockDirection;
    public bool blockFriendlies;
    public UnitCategory includeCategory;
    public UnitCategory skipCategory;
    public GraphDirection offsetDirection;
    public float offsetDistance;

    private static readonly List<Blocker> onUnits = new List<Blocker>();
    private GraphTraveler carrier;

    private void OnEnable()
    {
        carrier = GetComponent<GraphTraveler>();
        if (carrier != null)
            onUnits.Add(this);
    }

    private void OnDisable()
    {
        onUnits.Remove(this);
    }

    public Vector3 Position
    {
        get
        {
            Vector3 p = carrier != null ? carrier.WorldPosition : transform.position;
            return p + (offsetDirection == GraphDirection.Left ? Vector3.left : Vector3.right) * offsetDistance;
        }
    }

    public bool Holds(GraphTraveler traveler, GraphDirection direction)
    {
        if (!enabled || traveler == null || traveler == carrier || direction != blockDirection)
            return false;
        Attackable a = traveler.attackable;
        if (a == null || a.player == null || The.Players == null)
            return false;
        if (includeCategory != UnitCategory.None && !a.HasCategory(includeCategory))
            return false;
        if (skipCategory != UnitCategory.None && a.HasCategory(skipCategory))
            return false;
        bool friend = !The.Players.Local.IsEnemy(a.player);
        return friend == blockFriendlies;
    }

    // Whether a blocker on the way from a place, over a step in a direction, holds the traveler;
    // blockAt is the distance along the place's edge where it has to stop.
    public static bool FindOnEdge(GraphPosition pos, float step, GraphDirection direction, GraphTraveler traveler, out float blockAt)
    {
        blockAt = float.PositiveInfinity;
        bool found = false;
        foreach (MonoBehaviour o in pos.Edge.objects)
            found |= Check(o as Blocker, pos, step, direction, traveler, ref blockAt);
        foreach (Blocker b in onUnits)
            found |= Check(b, pos, step, direction, traveler, ref blockAt);
        return found;
    }

    private static bool Check(Blocker b, GraphPosition pos, float step, GraphDirection direction, GraphTraveler traveler, ref float blockAt)
    {
        if (b == null || !b.Holds(traveler, direction))
            return false;
        Vector3 from = pos.From.position;
        Vector3 to = pos.To.position;
        float length = pos.Edge.Length;
        if (length < 0.0001f)
            return false;
        // The blocker's place along this edge, by its x between the edge's ends.
        float dx = to.x - from.x;
        if (Mathf.Abs(dx) < 0.0001f)
            return false;
        float t = (b.Position.x - from.x) / dx;
        if (t < 0f || t > 1f)
            return false;
        float at = t * length;
        if (at < pos.Distance - 0.01f || at > pos.Distance + step)
            return false;
        blockAt = Mathf.Min(blockAt, at);
        return true;
    }
}
