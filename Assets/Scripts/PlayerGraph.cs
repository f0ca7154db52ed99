// The walkable part of the level graph as one side (or everyone: The.AllGraph) sees it: its end
// nodes, its spawn, and the ways to find and shift places along it. Camera nodes are left out.
using System.Collections.Generic;
using UnityEngine;

public class PlayerGraph
{
    private readonly Graph graph;
    private readonly GraphDirection? side;
    internal readonly List<Node> nodes = new List<Node>();
    internal readonly List<Edge> edges = new List<Edge>();

    public Node Left { get; private set; }
    public Node Right { get; private set; }
    // Where this side's units come from: the end node on its side (the leftmost for a side that
    // walks right).
    public Node Spawn { get; private set; }

    // side: the direction this side's units walk; null for the graph of everyone.
    public PlayerGraph(Graph graph, GraphDirection? side)
    {
        this.graph = graph;
        this.side = side;
        BuildGraph();
    }

    public void BuildGraph()
    {
        nodes.Clear();
        edges.Clear();
        Left = Right = null;
        foreach (Edge e in graph.edges)
        {
            if (e.A.NodeKind == NodeKind.Camera || e.B.NodeKind == NodeKind.Camera)
                continue;
            edges.Add(e);
            foreach (Node node in new[] { e.A, e.B })
            {
                if (nodes.Contains(node))
                    continue;
                nodes.Add(node);
                if (Left == null || node.position.x < Left.position.x)
                    Left = node;
                if (Right == null || node.position.x > Right.position.x)
                    Right = node;
            }
        }
        Spawn = side == GraphDirection.Left ? Right : Left;
    }

    public bool Own(Edge edge)
    {
        return edge != null && edges.Contains(edge);
    }

    // The place on this graph closest to a point, measured from the node that lies against the
    // given direction (so moving in that direction makes the distance grow).
    public GraphPosition GetNearestPosition(Vector3 point, GraphDirection direction)
    {
        GraphPosition best = default(GraphPosition);
        float bestDistance = float.PositiveInfinity;
        foreach (Edge e in edges)
        {
            float t = ClosestOnSegment(e.A.position, e.B.position, point);
            Vector3 onEdge = Vector3.Lerp(e.A.position, e.B.position, t);
            float distance = Vector3.Distance(onEdge, point);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = new GraphPosition(e, e.A, t * e.Length);
            }
        }
        if (best.Edge != null && Graph.GetDirection(best.From.position, best.To.position) != direction)
            best = best.Reversed();
        return best;
    }

    // Candidate places for a touch: on each edge, the point nearest to the ray among those within
    // range of the center (or the point nearest to the ray when none is), closest to the ray first.
    public List<KeyValuePair<GraphPosition, float>> GetNearesetPositionToRay(Ray ray, Vector3 center, float range)
    {
        List<KeyValuePair<GraphPosition, float>> result = new List<KeyValuePair<GraphPosition, float>>();
        foreach (Edge e in edges)
        {
            Vector3 a = e.A.position;
            Vector3 b = e.B.position;
            float t = ClosestToRay(a, b, ray);
            float tMin, tMax;
            if (SegmentWithinSphere(a, b, center, range, out tMin, out tMax))
                t = Mathf.Clamp(t, tMin, tMax);
            Vector3 onEdge = Vector3.Lerp(a, b, t);
            float toRay = Vector3.Cross(ray.direction, onEdge - ray.origin).magnitude;
            result.Add(new KeyValuePair<GraphPosition, float>(new GraphPosition(e, e.A, t * e.Length), toRay));
        }
        result.Sort((x, y) => x.Value.CompareTo(y.Value));
        return result;
    }

    // Walks from a place in a direction for a distance, choosing at each node the edge that goes
    // furthest that way. It stops early at stopAt, at the graph's end (reachedEnd) or, when asked,
    // at a blocker that holds the traveler.
    public GraphPosition GetShiftedPosition(GraphPosition from, GraphDirection direction, float distance,
        Node stopAt, bool stopAtBlockers, GraphTraveler traveler, out bool reachedEnd)
    {
        reachedEnd = false;
        GraphPosition pos = from;
        if (Graph.GetDirection(pos.From.position, pos.To.position) != direction)
            pos = pos.Reversed();
        while (true)
        {
            float left = pos.Edge.Length - pos.Distance;
            float step = Mathf.Min(left, distance);
            if (stopAtBlockers)
            {
                float blockAt;
                if (Blocker.FindOnEdge(pos, step, direction, traveler, out blockAt))
                {
                    pos.Distance = Mathf.Max(pos.Distance, blockAt);
                    return pos;
                }
            }
            if (distance < left)
            {
                pos.Distance += distance;
                return pos;
            }
            distance -= left;
            Node at = pos.To;
            pos = new GraphPosition(pos.Edge, at, 0f);
            if (at == stopAt)
                return pos;
            Edge next = NextEdge(at, pos.Edge, direction);
            if (next == null)
            {
                reachedEnd = true;
                return pos;
            }
            pos = new GraphPosition(next, at, 0f);
        }
    }

    // The edge out of a node that goes furthest in a direction, other than the one arrived by.
    public Edge NextEdge(Node at, Edge arrivedBy, GraphDirection direction)
    {
        Edge best = null;
        float bestDx = 0f;
        foreach (Edge e in at.edges)
        {
            if (e == arrivedBy || !edges.Contains(e))
                continue;
            float dx = e.Other(at).position.x - at.position.x;
            if (direction == GraphDirection.Left)
                dx = -dx;
            if (dx > bestDx)
            {
                bestDx = dx;
                best = e;
            }
        }
        return best;
    }

    // The nodes to pass, in order, to go from a place to a node along the shortest way.
    public List<Node> FindPath(GraphPosition from, Node target)
    {
        Dictionary<Node, float> cost = new Dictionary<Node, float>();
        Dictionary<Node, Node> previous = new Dictionary<Node, Node>();
        List<Node> open = new List<Node>();
        cost[from.From] = from.Distance;
        cost[from.To] = from.Edge.Length - from.Distance;
        open.Add(from.From);
        open.Add(from.To);
        while (open.Count > 0)
        {
            open.Sort((x, y) => cost[x].CompareTo(cost[y]));
            Node node = open[0];
            open.RemoveAt(0);
            if (node == target)
                break;
            foreach (Edge e in node.edges)
            {
                if (!edges.Contains(e))
                    continue;
                Node neighbour = e.Other(node);
                float newCost = cost[node] + e.Length;
                float old;
                if (!cost.TryGetValue(neighbour, out old) || newCost < old)
                {
                    cost[neighbour] = newCost;
                    previous[neighbour] = node;
                    if (!open.Contains(neighbour))
                        open.Add(neighbour);
                }
            }
        }
        List<Node> path = new List<Node>();
        if (!cost.ContainsKey(target))
            return path;
        for (Node node = target; node != null; )
        {
            path.Insert(0, node);
            Node prev;
            node = previous.TryGetValue(node, out prev) ? prev : null;
        }
        return path;
    }

    private static float ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
    {
        Vector3 ab = b - a;
        float len2 = Vector3.Dot(ab, ab);
        return len2 < 0.000001f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
    }

    private static float ClosestToRay(Vector3 a, Vector3 b, Ray ray)
    {
        Vector3 u = b - a;
        Vector3 v = ray.direction;
        Vector3 w = a - ray.origin;
        float uu = Vector3.Dot(u, u), uv = Vector3.Dot(u, v), vv = Vector3.Dot(v, v);
        float uw = Vector3.Dot(u, w), vw = Vector3.Dot(v, w);
        float d = uu * vv - uv * uv;
        if (uu < 0.000001f || Mathf.Abs(d) < 0.000001f)
            return ClosestOnSegment(a, b, ray.origin);
        return Mathf.Clamp01((uv * vw - vv * uw) / d);
    }

    private static bool SegmentWithinSphere(Vector3 a, Vector3 b, Vector3 c, float r, out float tMin, out float tMax)
    {
        Vector3 u = b - a;
        Vector3 w = a - c;
        float qa = Vector3.Dot(u, u), qb = 2 * Vector3.Dot(u, w), qc = Vector3.Dot(w, w) - r * r;
        tMin = tMax = 0f;
        if (qa < 0.000001f)
            return qc <= 0f;
        float disc = qb * qb - 4 * qa * qc;
        if (disc < 0f)
            return false;
        float s = Mathf.Sqrt(disc);
        tMin = Mathf.Max(0f, (-qb - s) / (2 * qa));
        tMax = Mathf.Min(1f, (-qb + s) / (2 * qa));
        return tMin <= tMax;
    }
}
