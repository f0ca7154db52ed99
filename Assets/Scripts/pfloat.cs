// A float kept masked in memory (hit points, energy), so a memory editor cannot find the value; it
// reads and writes as a plain float.
using System;

public class pfloat
{
    private static readonly int Key = new Random().Next(1, int.MaxValue);
    private readonly int masked;

    private pfloat(float value)
    {
        masked = BitConverter.SingleToInt32Bits(value) ^ Key;
    }

    public float GetValue()
    {
        return BitConverter.Int32BitsToSingle(masked ^ Key);
    }

    public static implicit operator pfloat(float value)
    {
        return new pfloat(value);
    }

    public static implicit operator float(pfloat value)
    {
        return value.GetValue();
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }
}
