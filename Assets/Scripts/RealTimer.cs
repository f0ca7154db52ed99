// A countdown in real time (Time.realtimeSinceStartup): it keeps running while the game is paused.
using UnityEngine;

public class RealTimer
{
    public float duration;
    private float endTime;

    // A timer made without a duration has already ended.
    public RealTimer() : this(0f)
    {
    }

    public RealTimer(float seconds)
    {
        duration = seconds;
        endTime = Time.realtimeSinceStartup + seconds;
    }

    public bool IsEnded()
    {
        return Time.realtimeSinceStartup >= endTime;
    }

    // Pushes the end later, so a stall of that many seconds does not count.
    public void Shift(float seconds)
    {
        endTime += seconds;
    }
}
