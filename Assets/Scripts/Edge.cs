// A stretch of the walking graph between two nodes. Objects put on it (blockers, dropped
// resources) meet the units that walk over them.
using System.Collections.Generic;
using UnityEngine;

public class Edge
{
    public readonly Node A;
    public readonly Node B;
    public bool AllowTouchSpells = true;
    internal readonly List<MonoBehaviour> objects = new List<MonoBehaviour>();

    public Edge(Node a, Node b)
    {
        A = a;
        B = b;
    }

    public float Length
    {
        get { return Vector3.Distance(A.position, B.position); }
    }

    public Node Other(Node node)
    {
        return node == A ? B : A;
    }

    public void AddObject(MonoBehaviour o)
    {
        if (!objects.Contains(o))
            objects.Add(o);
    }

    public void RemoveObject(MonoBehaviour o)
    {
        objects.Remove(o);
    }

    // The point at distance d from node 'from' towards the other end.
    public Vector3 PointAt(Node from, float d)
    {
        float length = Length;
        return length < 0.0001f ? from.position : Vector3.Lerp(from.position, Other(from).position, d / length);
    }
}
