// A point of the level's walking graph. The scene links each node to its neighbours (links); the
// Graph turns the links into edges, which units walk along.
using System.Collections.Generic;
using UnityEngine;

public class Node : MonoBehaviour
{
    public List<Node> links = new List<Node>();
    public NodeKind NodeKind;

    internal readonly List<Edge> edges = new List<Edge>();
    internal int id;

    public Vector3 position
    {
        get { return transform.position; }
    }

    public Edge GetAnyEdge()
    {
        return edges.Count > 0 ? edges[0] : null;
    }

    public Edge GetEdge(Node other)
    {
        foreach (Edge e in edges)
        {
            if (e.Other(this) == other)
                return e;
        }
        return null;
    }

    // The position at this node, on any of its edges.
    public GraphPosition GetAnyGraphPosition()
    {
        return new GraphPosition(GetAnyEdge(), this, 0f);
    }

    // Both peers number the nodes the same way (by place), so network messages can name them.
    public void SyncronizeId()
    {
        id = The.Graph.nodes.IndexOf(this);
    }
}
