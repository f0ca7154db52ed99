// Resources a fallen enemy left on the lane: the hero who walks over them gets them.
using UnityEngine;

public class DroppedResource : AbstractDroppedResource
{
    internal ResourceType resourceType;
    internal int amount;

    public override WalkResult Collect(PlayerClass walker)
    {
        if (!collected)
        {
            collected = true;
            walker.Increase(resourceType, amount);
            if (walker == The.Players.Local)
            {
                GameResources got = new GameResources();
                got[resourceType] = amount;
                GuiBase.SpawnYellowText(transform.position, got);
            }
            Destroy(gameObject, 0.1f);
        }
        return WalkResult.Destroyed;
    }
}
