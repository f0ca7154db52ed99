// The level's walking graph: every Node of the scene, joined into edges by their links. One per
// level scene (GameLogic finds it).
using System.Collections.Generic;
using UnityEngine;

public class Graph : MonoBehaviour
{
    internal List<Node> nodes = new List<Node>();
    internal List<Edge> edges = new List<Edge>();

    // Collects the scene's nodes (ordered by x, so two peers number them alike) and builds the edges.
    public void Build()
    {
        nodes = new List<Node>((Node[])FindObjectsOfType(typeof(Node)));
        nodes.Sort((a, b) => a.position.x.CompareTo(b.position.x));
        edges.Clear();
        foreach (Node n in nodes)
            n.edges.Clear();
        foreach (Node n in nodes)
        {
            foreach (Node other in n.links)
            {
                if (other == null || other == n || n.GetEdge(other) != null)
                    continue;
                Edge e = new Edge(n, other);
                n.edges.Add(e);
                other.edges.Add(e);
                edges.Add(e);
            }
        }
    }

    public static GraphDirection GetDirection(Vector3 from, Vector3 to)
    {
        return to.x < from.x ? GraphDirection.Left : GraphDirection.Right;
    }

    public static GraphDirection Opposite(GraphDirection direction)
    {
        return direction == GraphDirection.Left ? GraphDirection.Right : GraphDirection.Left;
    }
}
