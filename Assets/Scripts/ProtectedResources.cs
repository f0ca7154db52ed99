// A player's purse: each resource a protected int (pint), so a value changed from outside the game
// is caught on the next read.
using System;

public class ProtectedResources
{
    private readonly pint[] values = new pint[Enum.GetValues(typeof(ResourceType)).Length];

    public ProtectedResources(int wood, int crystal)
    {
        values[(int)ResourceType.Wood] = new pint(wood);
        values[(int)ResourceType.Crystal] = new pint(crystal);
    }

    public int this[ResourceType type]
    {
        get { return values[(int)type].GetValue(); }
        set { values[(int)type] = new pint(value); }
    }
}
