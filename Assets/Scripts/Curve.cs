// One piece of a level table (lfloat, nfloat): from level From to level To (and only at Difficulty,
// when one is given) it adds Value plus PerLevel for each level past From.
public class Curve
{
    public readonly DifficultyLevel Difficulty;
    public readonly int From;
    public readonly int To;
    public readonly float Value;
    public readonly float PerLevel;

    public Curve(int from, int to, float value, float perLevel = 0)
        : this(DifficultyLevel.None, from, to, value, perLevel)
    {
    }

    public Curve(DifficultyLevel difficulty, int from, int to, float value, float perLevel)
    {
        Difficulty = difficulty;
        From = from;
        To = to;
        Value = value;
        PerLevel = perLevel;
    }

    public bool Covers(int level, DifficultyLevel? difficulty)
    {
        if (level < From || level > To)
        {
            return false;
        }
        return Difficulty == DifficultyLevel.None || (difficulty.HasValue && difficulty.Value == Difficulty);
    }

    public float GetValue(int level)
    {
        return Value + PerLevel * ((long)level - From);
    }
}

namespace CurveExtended
{
}
