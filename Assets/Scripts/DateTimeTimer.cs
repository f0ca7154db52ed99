// A countdown on the wall clock (UTC), for timers that run on between sessions.
using System;

public class DateTimeTimer
{
    public DateTime endTime;

    public DateTimeTimer(float seconds)
    {
        endTime = DateTime.UtcNow.AddSeconds(seconds);
    }

    public bool IsEnded()
    {
        return DateTime.UtcNow >= endTime;
    }

    public float Left()
    {
        return Math.Max(0f, (float)(endTime - DateTime.UtcNow).TotalSeconds);
    }
}
