// What a side can see: places within the vision range of its units and buildings; a side with
// the fog lifted sees everything.
using System.Collections.Generic;
using UnityEngine;

public class Vision
{
    private readonly PlayerClass owner;
    private bool fogDisabled;
    private readonly List<KeyValuePair<Transform, float>> extra = new List<KeyValuePair<Transform, float>>();

    public Vision(PlayerClass owner)
    {
        this.owner = owner;
    }

    public void DisableFog()
    {
        fogDisabled = true;
    }

    // Lets the side also see around a transform, within a range.
    public void UpdateVision(Transform watched, float range)
    {
        extra.RemoveAll(e => e.Key == watched);
        extra.Add(new KeyValuePair<Transform, float>(watched, range));
    }

    public bool IsVisible(Vector3 position)
    {
        if (fogDisabled || The.Cells == null)
            return true;
        foreach (KeyValuePair<Transform, float> e in extra)
        {
            if (e.Key != null && Mathf.Abs(e.Key.position.x - position.x) <= e.Value)
                return true;
        }
        foreach (Attackable a in The.Cells.GetFriends(owner))
        {
            if (a.config != null && Mathf.Abs(a.Position.x - position.x) <= a.config.VisionRange)
                return true;
        }
        return false;
    }
}
