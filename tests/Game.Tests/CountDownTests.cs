// CountDown, the first commit's timer label, run by the engine's frame loop and NGUI's real-time
// delta: it keeps counting while the game is paused and runs its action once at zero.
using System;
using UnityEngine;
using Xunit;

public class CountDownTests : IDisposable
{
    public CountDownTests()
    {
        GameStatics.Reset();
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
    }

    [Fact]
    public void CountsDownInRealTimeAndActsOnceAtZero()
    {
        var timer = new GameObject("Timer");
        UILabel label = timer.AddComponent<UILabel>();
        CountDown countDown = timer.AddComponent<CountDown>();
        int done = 0;
        countDown.action = () => done++;
        countDown.SetTimer(3725);
        Time.timeScale = 0;

        Engine.Run(5);
        Assert.Equal("1:01:59", label.text);

        countDown.SetTimer(2);
        Engine.Run(3);
        Assert.Equal("0:00", label.text);
        Assert.Equal(1, done);
    }
}
