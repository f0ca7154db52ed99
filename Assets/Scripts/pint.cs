// A protected int: kept masked in memory with a check value (a value changed from outside the game
// marks the session hacked), and written to saves masked by the save's key and the member path
// ({"e": masked, "c": check}, or {"v": value} for a plain text), so an edited number is caught.
using Boomlagoon.JSON;

public struct pint
{
    private static readonly int MemKey = GlobalSetup.pintRandom4 ^ (int)System.DateTime.Now.Ticks;

    private int masked;
    private int check;
    private bool set;

    public pint(int value)
    {
        masked = value ^ MemKey;
        check = MemCheck(value);
        set = true;
    }

    private static int MemCheck(int value)
    {
        return (value * GlobalSetup.pintRandom1 + GlobalSetup.pintRandom2) ^ MemKey;
    }

    public int GetValue()
    {
        if (!set)
        {
            return 0;
        }
        int value = masked ^ MemKey;
        if (GlobalSetup.CheckMemoryHacking && check != MemCheck(value))
        {
            JsonHelper.Hacked("pint in memory");
        }
        return value;
    }

    // The save form, read and written by name by the reflective JSON binder too.
    public int e
    {
        get { return GetValue() ^ JsonHelper.Mask(); }
        set { this = new pint(value ^ JsonHelper.Mask()); }
    }

    public int c
    {
        get { return JsonHelper.Check(GetValue()); }
        set
        {
            if (JsonHelper.CheckSave && value != JsonHelper.Check(GetValue()))
            {
                JsonHelper.Hacked(JsonHelper.Path);
            }
        }
    }

    public JsonObject GetForSave()
    {
        var result = new JsonObject();
        if (JsonHelper.EncryptPint)
        {
            result.Add("e", e);
            result.Add("c", c);
        }
        else
        {
            result.Add("v", GetValue());
        }
        return result;
    }

    public static pint Parse(JsonObject source)
    {
        if (source == null)
        {
            return new pint(0);
        }
        if (source.ContainsKey("v"))
        {
            // A plain number where a masked one belongs is accepted only when not checking.
            if (JsonHelper.CheckSave)
            {
                JsonHelper.Hacked(JsonHelper.Path);
            }
            return new pint((int)source.GetLong("v"));
        }
        var result = new pint();
        result.e = (int)source.GetLong("e");
        result.c = (int)source.GetLong("c");
        return result;
    }

    public static implicit operator pint(int value)
    {
        return new pint(value);
    }

    public static implicit operator int(pint value)
    {
        return value.GetValue();
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }
}
