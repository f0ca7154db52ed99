// An amount of each match resource: a cost, a drop, a production, a total. A resource it does not
// hold counts as zero.
using System.Collections.Generic;

public class GameResources : Dictionary<ResourceType, int>
{
    public GameResources()
    {
    }

    /// <summary>
    /// Uses Add, so each of the four types is stored once; on a new instance no key can already be
    /// present.
    /// </summary>
    public GameResources(int wood, int crystal, int gold, int energy)
    {
        Add(ResourceType.Wood, wood);
        Add(ResourceType.Crystal, crystal);
        Add(ResourceType.Gold, gold);
        Add(ResourceType.Energy, energy);
    }

    /// <summary>
    /// Hides the dictionary's indexer. A read of a missing type leaves TryGetValue's out value at 0
    /// and returns it, and a write adds or replaces. The hiding only applies through a
    /// GameResources reference; read through a Dictionary reference, a missing key throws.
    /// </summary>
    public new int this[ResourceType type]
    {
        get
        {
            int value;
            TryGetValue(type, out value);
            return value;
        }
        set
        {
            base[type] = value;
        }
    }

    /// <summary>
    /// Sums only the stored entries, and missing types add nothing: wood 3, crystal 0, gold 5,
    /// energy 2 gives 10.
    /// </summary>
    public int GetTotalResources()
    {
        int total = 0;
        foreach (KeyValuePair<ResourceType, int> r in this)
            total += r.Value;
        return total;
    }

    /// <summary>
    /// Each type sets the bit at its enum value, so a type of value 2 adds 4. A set holding values
    /// 0 and 2 gives 1|4 = 5.
    /// </summary>
    public static int ToBitSet(HashSet<ResourceType> types)
    {
        int bits = 0;
        foreach (ResourceType t in types)
            bits |= 1 << (int)t;
        return bits;
    }

    /// <summary>
    /// Compares every enum value through the zero-defaulting indexer, so a missing type equals a
    /// stored 0.
    /// </summary>
    public static bool operator ==(GameResources a, GameResources b)
    {
        if (ReferenceEquals(a, b))
            return true;
        if ((object)a == null || (object)b == null)
            return false;
        foreach (ResourceType t in System.Enum.GetValues(typeof(ResourceType)))
        {
            if (a[t] != b[t])
                return false;
        }
        return true;
    }

    public static bool operator !=(GameResources a, GameResources b)
    {
        return !(a == b);
    }
}
