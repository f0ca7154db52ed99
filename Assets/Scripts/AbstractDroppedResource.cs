// Something lying on the lane for a hero to pick up (resources, artifacts): it sits on an edge of
// the graph until a hero walks over it or the match collects everything.
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractDroppedResource : MonoBehaviour
{
    internal static readonly List<AbstractDroppedResource> lying = new List<AbstractDroppedResource>();

    protected bool collected;
    protected Animation childAnimation;
    private Edge edge;

    // Puts it on the graph at a place; the index spreads several drops of one death apart.
    public void ManualStart(GraphPosition graphPosition, int index)
    {
        childAnimation = GetComponentInChildren<Animation>();
        if (childAnimation == null)
            childAnimation = gameObject.AddComponent<Animation>();
        GraphPosition at = graphPosition;
        if (at.Edge != null)
        {
            at.Distance = Mathf.Clamp(at.Distance + (index % 2 == 0 ? 1 : -1) * 0.5f * ((index + 1) / 2), 0f, at.Edge.Length);
            edge = at.Edge;
            edge.AddObject(this);
        }
        transform.position = at.GetRealPosition();
        lying.Add(this);
    }

    public abstract WalkResult Collect(PlayerClass walker);

    private void OnDestroy()
    {
        lying.Remove(this);
        if (edge != null)
            edge.RemoveObject(this);
    }
}
