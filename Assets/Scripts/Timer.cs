// A countdown in game time (Time.time): it stops while the match is paused.
using UnityEngine;

public class Timer
{
    private readonly float endTime;

    // A timer made without a duration has already ended.
    public Timer() : this(0f)
    {
    }

    public Timer(float seconds)
    {
        endTime = Time.time + seconds;
    }

    public bool IsEnded()
    {
        return Time.time >= endTime;
    }

    public float Left()
    {
        return Mathf.Max(0f, endTime - Time.time);
    }

    // Minutes and seconds left, "4:05".
    public string LeftString()
    {
        int seconds = Mathf.CeilToInt(Left());
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }
}
