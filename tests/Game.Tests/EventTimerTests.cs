/*
 * Drives the event bus and the timer manager through frames advanced by World.Step, each test
 * starting from World.Start. The tests cover event delivery, including dispatch and registration
 * from inside a listener, the timer singleton surviving a scene load, and when timers fire: at
 * their interval, on each repeat or only the last, held by scaled time, or dropped by Over.
 */
using System.Collections.Generic;
using UnityEngine;
using VelroVia;
using Xunit;

// J23: the event bus and the timers, run by the engine stand-in's frame loop.
public class EventTimerTests
{
    private class Listener : IEventListner
    {
        public readonly List<string> Heard = new List<string>();
        public Listener Joins;
        public eEventType[] ListenEvts { get { return new[] { eEventType.Test1, eEventType.Test2 }; } }

        public void ReceiveEvent(eEventType evt, params string[] parms)
        {
            Heard.Add(evt + ":" + string.Join(",", parms));
            // A listener may dispatch while the bus is dispatching.
            if (evt == eEventType.Test1) EventMgr.Instance.DispatchEvent(eEventType.Test2, "nested");
            // ...and register another one after that.
            if (evt == eEventType.Test1 && Joins != null) EventMgr.Instance.RegistEvent(Joins);
        }
    }

    [Fact]
    public void EventsReachRegisteredListenersUntilTheyUnregister()
    {
        World.Start();
        Listener l = new Listener(), late = new Listener();
        l.Joins = late;
        EventMgr.Instance.RegistEvent(l);
        EventMgr.Instance.DispatchEvent(eEventType.Test1, "a", "b");
        Assert.Equal(new[] { "Test1:a,b", "Test2:nested" }, l.Heard);
        // late is registered during that dispatch yet hears nothing: the nested Test2 goes out
        // before it joins, and the Test1 already in delivery does not reach it.
        Assert.Empty(late.Heard);

        EventMgr.Instance.UnRegistEvent(l);
        World.Step(2);
        EventMgr.Instance.DispatchEvent(eEventType.Test1);
        // l keeps its first two entries. late records the parameterless Test1 and the Test2 it
        // triggers, and registers nothing because its own Joins is null.
        Assert.Equal(2, l.Heard.Count);
        Assert.Equal(new[] { "Test1:", "Test2:nested" }, late.Heard);
    }

    [Fact]
    public void SingletonIsCreatedOnceAndSurvivesSceneLoads()
    {
        World.Start();
        TimerMgr first = MonoSingleton<TimerMgr>.Instance;
        Assert.Equal("_TimerMgr", first.gameObject.name);
        StandIn.Player.LoadScene("Empty");
        Assert.Same(first, MonoSingleton<TimerMgr>.Instance);
    }

    [Fact]
    public void TimerFiresOnTheFrameItsIntervalIsReached()
    {
        World.Start();
        int calls = 0;
        // Interval 100 with a count of 1: not reached after five frames, reached on the sixth, and
        // never again over the next 30.
        MonoSingleton<TimerMgr>.Instance.AddTimer(100, 1, () => calls++);
        World.Step(5);
        Assert.Equal(0, calls);
        World.Step(1);
        Assert.Equal(1, calls);
        World.Step(30);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void RepeatingTimerCallsEachIntervalOnlyWhenAsked()
    {
        World.Start();
        int each = 0, last = 0;
        // Both run their 3 counts at interval 50 within 60 frames; with true the callback runs on
        // each one, with false only once.
        MonoSingleton<TimerMgr>.Instance.AddTimer(50, 3, () => each++, true);
        MonoSingleton<TimerMgr>.Instance.AddTimer(50, 3, () => last++, false);
        World.Step(60);
        Assert.Equal(3, each);
        Assert.Equal(1, last);
    }

    [Fact]
    public void ScaledTimerStopsWhileTimeIsPaused()
    {
        World.Start();
        int calls = 0;
        // The final false makes this a scaled timer, so timeScale 0 holds it for all 30 frames.
        MonoSingleton<TimerMgr>.Instance.AddTimer(100, 1, () => calls++, false, false);
        Time.timeScale = 0;
        World.Step(30);
        Assert.Equal(0, calls);
        // Time.timeScale is static, so it is put back to 1 here.
        Time.timeScale = 1;
        World.Step(10);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void TimerThatIsOverIsDroppedWithoutFiring()
    {
        World.Start();
        int calls = 0;
        TimerData t = MonoSingleton<TimerMgr>.Instance.AddTimer(100, 1, () => calls++);
        World.Step(3);
        t.Over();
        World.Step(30);
        Assert.Equal(0, calls);
    }
}
