// A number that exists only at some levels: the sum of the Curves that cover the level, or null
// where none does (ExpSetup.MandatorySkillsForLevelup: levels at which a skill must be offered).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class nfloat : IEnumerable<Curve>
{
    private readonly List<Curve> curves = new List<Curve>();

    public void Add(Curve curve)
    {
        curves.Add(curve);
    }

    public float? GetValue(int level, DifficultyLevel? difficulty = null)
    {
        float? result = null;
        foreach (Curve curve in curves)
        {
            if (curve.Covers(level, difficulty))
            {
                result = (result ?? 0) + curve.GetValue(level);
            }
        }
        return result;
    }

    public int? GetIntValue(int level, DifficultyLevel? difficulty = null)
    {
        float? value = GetValue(level, difficulty);
        return value.HasValue ? Mathf.RoundToInt(value.Value) : (int?)null;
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
