// A player's purse, kept masked in memory with a check value: a value changed from outside the
// game is caught on the next read and marks the session hacked (GameLogic.WasHacked).
using System;

public class ProtectedResources
{
    private readonly int[] masked;
    private readonly int[] check;
    private readonly int key;

    public ProtectedResources(int wood, int crystal)
    {
        int count = Enum.GetValues(typeof(ResourceType)).Length;
        masked = new int[count];
        check = new int[count];
        key = new Random().Next(1, int.MaxValue);
        for (int i = 0; i < count; i++)
            Set((ResourceType)i, 0);
        Set(ResourceType.Wood, wood);
        Set(ResourceType.Crystal, crystal);
    }

    public int this[ResourceType type]
    {
        get
        {
            int i = (int)type;
            int value = masked[i] ^ key;
            if ((value * 31 + key) != check[i])
            {
                GameLogic.WasHacked = true;
            }
            return value;
        }
        set
        {
            Set(type, value);
        }
    }

    private void Set(ResourceType type, int value)
    {
        int i = (int)type;
        masked[i] = value ^ key;
        check[i] = value * 31 + key;
    }
}
