// A place on the walking graph: an edge, the node it is measured from, and the distance from it.
using UnityEngine;

public struct GraphPosition
{
    public Edge Edge;
    public Node From;
    public float Distance;

    public GraphPosition(Edge edge, Node from, float distance)
    {
        Edge = edge;
        From = from;
        Distance = distance;
    }

    public Node To
    {
        get { return Edge.Other(From); }
    }

    public Vector3 GetRealPosition()
    {
        return Edge == null ? From.position : Edge.PointAt(From, Distance);
    }

    // The same place measured from the node at the edge's other end.
    public GraphPosition Reversed()
    {
        return new GraphPosition(Edge, To, Mathf.Max(0f, Edge.Length - Distance));
    }
}
