// Carries a unit along its player's graph: walking in a direction, to a place or node, or behind a
// leader, held by blockers, and picking up what lies on the edges it walks over.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each frame, Update runs one stepper chosen by goal. Every stepper moves graphPosition and passes
/// the covered stretch to Pass before the transform is placed.
/// </summary>
public class GraphTraveler : MonoBehaviour
{
    internal PlayerClass player;
    internal PlayerGraph graph;
    internal GraphPosition graphPosition;
    internal Attackable attackable;
    /// <summary>
    /// Set only by SetGraphPosition, where an edge is present. While false, Update does nothing and
    /// WorldPosition reports the transform.
    /// </summary>
    internal bool attached;

    public pfloat Speed = 1f;

    private enum Goal { None, Direction, Place, Leader }
    private Goal goal;
    private GraphDirection direction;
    private GraphPosition place;
    private GraphTraveler leader;
    private float leaderDistance;
    /// <summary>
    /// Nodes still to reach on the way to place, with path[0] next. MoveTo clears it, so the next
    /// step asks the graph again.
    /// </summary>
    private List<Node> path = new List<Node>();
    private float velocityX;

    public bool IsMoving
    {
        get { return goal != Goal.None; }
    }

    public Vector3 WorldPosition
    {
        get { return attached ? graphPosition.GetRealPosition() : transform.position; }
    }

    private void Awake()
    {
        attackable = GetComponent<Attackable>();
    }

    public void SetSpeed(float speed)
    {
        Speed = speed;
    }

    public float GetSpeed()
    {
        return Speed;
    }

    public float GetVelocityX()
    {
        return velocityX;
    }

    public void SetGraphPosition(GraphPosition position)
    {
        graphPosition = position;
        // A position without an edge detaches the unit and leaves the transform where it is.
        attached = position.Edge != null;
        if (attached)
            transform.position = position.GetRealPosition();
    }

    // Leaves the graph: the unit stays where it is until put back (SetGraphPosition).
    public void Detach()
    {
        Stop();
        attached = false;
    }

    public void MoveInDirection(GraphDirection dir)
    {
        goal = Goal.Direction;
        direction = dir;
    }

    public void MoveTo(GraphPosition target)
    {
        goal = Goal.Place;
        place = target;
        path.Clear();
    }

    public void MoveTo(Node target)
    {
        // A distance of 0 from target on any of its edges is the node itself.
        MoveTo(new GraphPosition(target.GetAnyEdge(), target, 0f));
    }

    public void Follow(GraphTraveler target, float distance)
    {
        goal = Goal.Leader;
        leader = target;
        leaderDistance = distance;
    }

    public void Stop()
    {
        goal = Goal.None;
        velocityX = 0f;
    }

    private void Update()
    {
        if (!attached || graph == null)
            return;
        if (attackable != null && !attackable.IsAlive())
            return;
        float before = WorldPosition.x;
        // With Speed 2 and a 0.02 s frame, the step is 0.04 units. velocityX is then the x change
        // over the frame time, and 0 while time is stopped.
        float step = Speed * Time.deltaTime;
        switch (goal)
        {
            case Goal.Direction:
                StepTowards(direction, step, null);
                break;
            case Goal.Place:
                StepToPlace(step);
                break;
            case Goal.Leader:
                StepBehindLeader(step);
                break;
        }
        transform.position = graphPosition.GetRealPosition();
        velocityX = Time.deltaTime > 0f ? (WorldPosition.x - before) / Time.deltaTime : 0f;
    }

    private void StepTowards(GraphDirection dir, float step, Node stopAt)
    {
        bool reachedEnd;
        GraphPosition next = graph.GetShiftedPosition(graphPosition, dir, step, stopAt, true, this, out reachedEnd);
        Pass(graphPosition, next);
        graphPosition = next;
    }

    private void StepToPlace(float step)
    {
        GraphPosition next;
        // The target is measured from the same end as the unit, so the distances compare directly.
        // From 1.0 towards 3.0 with step 0.5 the unit moves to 1.5; within 0.5 of 3.0 it snaps to
        // 3.0 and stops, unless a blocker held it.
        if (graphPosition.Edge == place.Edge)
        {
            GraphPosition target = place.From == graphPosition.From ? place : place.Reversed();
            bool arrive = Mathf.Abs(target.Distance - graphPosition.Distance) <= step;
            next = graphPosition;
            next.Distance = arrive ? target.Distance : next.Distance + Mathf.Sign(target.Distance - next.Distance) * step;
            if (Walk(next) && arrive)
                Stop();
            return;
        }
        // The path is recomputed when it is empty or when its next node is not an end of the
        // current edge, which happens after being pushed off course. No path stops the unit.
        if (path.Count == 0 || (graphPosition.From != path[0] && graphPosition.To != path[0]))
        {
            path = graph.FindPath(graphPosition, place.From);
            if (path.Count == 0)
            {
                Stop();
                return;
            }
        }
        Node node = path[0];
        // Reversing makes Distance grow towards path[0].
        if (graphPosition.From == node)
            graphPosition = graphPosition.Reversed();
        float left = graphPosition.Edge.Length - graphPosition.Distance;
        next = graphPosition;
        // The step is cut at the edge's end: on length 4 at 3.7 with step 0.5, left is 0.3, so the
        // unit reaches 4.0 and the node.
        next.Distance += Mathf.Min(step, left);
        if (Walk(next) && step >= left)
        {
            path.RemoveAt(0);
            // At a reached node the unit moves onto the edge to the next path node. With the path
            // done, it moves onto place's edge if that edge touches the node; otherwise it stays
            // at the current edge's end.
            Edge on = path.Count > 0 ? node.GetEdge(path[0]) : (place.Edge.A == node || place.Edge.B == node ? place.Edge : null);
            if (on != null)
                graphPosition = new GraphPosition(on, node, 0f);
        }
    }

    // Moves along the current edge to a place on it unless a blocker holds the unit first; true
    // when the place was reached.
    private bool Walk(GraphPosition next)
    {
        GraphDirection dir = Graph.GetDirection(graphPosition.GetRealPosition(), next.GetRealPosition());
        // Both places are expressed from one end so their distances compare. Only a move that
        // increases Distance is checked for blockers, and a block never moves the unit backwards.
        GraphPosition forward = graphPosition.From == next.From ? graphPosition : graphPosition.Reversed();
        GraphPosition target = next.From == forward.From ? next : next.Reversed();
        float blockAt;
        if (target.Distance > forward.Distance && Blocker.FindOnEdge(forward, target.Distance - forward.Distance, dir, this, out blockAt) && blockAt < target.Distance)
        {
            forward.Distance = Mathf.Max(forward.Distance, blockAt);
            Pass(graphPosition, forward);
            graphPosition = forward;
            return false;
        }
        Pass(graphPosition, next);
        graphPosition = next;
        return true;
    }

    private void StepBehindLeader(float step)
    {
        // A missing, detached or dead leader ends following.
        if (leader == null || !leader.attached || (leader.attackable != null && !leader.attackable.IsAlive()))
        {
            Stop();
            return;
        }
        // The spot lies leaderDistance behind the leader, against its player's default direction
        // (Right without a player). Within 0.05 in x the unit waits; otherwise it steps towards
        // the spot without overshooting.
        GraphDirection back = Graph.Opposite(leader.player != null ? leader.player.DefaultDirection : GraphDirection.Right);
        bool reachedEnd;
        GraphPosition spot = graph.GetShiftedPosition(leader.graphPosition, back, leaderDistance, null, false, this, out reachedEnd);
        Vector3 target = spot.GetRealPosition();
        float toTarget = Mathf.Abs(target.x - WorldPosition.x);
        if (toTarget < 0.05f)
            return;
        StepTowards(Graph.GetDirection(WorldPosition, target), Mathf.Min(step, toTarget), null);
    }

    // Meets the objects lying on the edge between two places: a hero picks up dropped resources.
    private void Pass(GraphPosition from, GraphPosition to)
    {
        // Only the local player's hero collects. The covered x range widens by 0.5 on each side,
        // so a move from 2 to 3 collects drops between 1.5 and 3.5.
        if (attackable == null || !attackable.IsHero() || player == null || player != The.Players.Local)
            return;
        float x0 = Mathf.Min(from.GetRealPosition().x, to.GetRealPosition().x) - 0.5f;
        float x1 = Mathf.Max(from.GetRealPosition().x, to.GetRealPosition().x) + 0.5f;
        foreach (Edge e in new[] { from.Edge, to.Edge })
        {
            // The loop runs over ToArray's result, so RemoveObject can change the edge's objects
            // during it. A drop leaves the edge only when Collect reports Destroyed.
            foreach (MonoBehaviour o in e.objects.ToArray())
            {
                AbstractDroppedResource drop = o as AbstractDroppedResource;
                if (drop == null)
                    continue;
                float x = drop.transform.position.x;
                if (x >= x0 && x <= x1 && drop.Collect(player) == WalkResult.Destroyed)
                    e.RemoveObject(drop);
            }
        }
    }
}
