// A number that grows with a level: A at level 1, plus B per level and C per level squared past 1,
// plus every Curve that covers the level (and the difficulty). A plain number converts to one.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class lfloat : IEnumerable<Curve>
{
    private readonly float a;
    private readonly float b;
    private readonly float c;
    private readonly List<Curve> curves = new List<Curve>();

    public lfloat()
    {
    }

    public lfloat(float atLevel1, float perLevel = 0, float perLevelSquared = 0)
    {
        a = atLevel1;
        b = perLevel;
        c = perLevelSquared;
    }

    public void Add(Curve curve)
    {
        curves.Add(curve);
    }

    public float GetValue(int level, DifficultyLevel? difficulty = null)
    {
        float n = level - 1;
        float result = a + b * n + c * n * n;
        foreach (Curve curve in curves)
        {
            if (curve.Covers(level, difficulty))
            {
                result += curve.GetValue(level);
            }
        }
        return result;
    }

    public int GetIntValue(int level, DifficultyLevel? difficulty = null)
    {
        return Mathf.RoundToInt(GetValue(level, difficulty));
    }

    public static implicit operator lfloat(float value)
    {
        return new lfloat(value);
    }

    public IEnumerator<Curve> GetEnumerator()
    {
        return curves.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return curves.GetEnumerator();
    }
}
