/*
 * Tests SFTimerManager timers and animators and SFEventDelegator listeners. StartLogoScene resets
 * the session and loads the logo scene, and time is then advanced with Run or with single
 * Engine.Step frames. Timers are checked across a scene load and under a zero time scale, and
 * listeners across a scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Program;

public class TimerAndEventTests
{
    private static void StartLogoScene()
    {
        Session.Fresh();
        Scenes.Register();
        Application.LoadLevel("logo");
        Engine.Step();
    }

    [Fact]
    public void TimerFiresOnceAfterDelayAndOnUnscaledTimeWhilePaused()
    {
        StartLogoScene();
        var fired = 0;
        SFTimerManager.GetInstance().AddTimer(0.5f, () => fired++);
        Run(0.4f);
        Assert.Equal(0, fired);
        // The timer survives loading main: 0.4 plus 0.2 seconds passes its 0.5-second delay, so it
        // fires once and never again.
        Application.LoadLevel("main");
        Run(0.2f);
        Assert.Equal(1, fired);
        Run(1f);
        Assert.Equal(1, fired);

        var scaled = 0;
        var unscaled = 0;
        Time.timeScale = 0f;
        SFTimerManager.GetInstance().AddTimer(0.5f, () => scaled++);
        // The true argument makes this timer count unscaled time, so it is the only one that fires
        // while timeScale is 0.
        SFTimerManager.GetInstance().AddTimer(0.5f, () => unscaled++, true, "pause");
        Run(0.6f);
        Assert.Equal(0, scaled);
        Assert.Equal(1, unscaled);
    }

    [Fact]
    public void AnimatorEndsOnExactlyItsTarget()
    {
        StartLogoScene();
        var values = new List<float>();
        var ended = false;
        // Animates from 0.1 to 0.7 over 0.5 seconds; values never decrease and the last one is
        // exactly 0.7.
        SFTimerManager.GetInstance().AddAnimator(0.1f, 0.7f, 0.5f, v => values.Add(v), false, 0f, "fade", false, () => ended = true);
        Run(1f);
        Assert.True(ended);
        Assert.Equal(0.7f, values[values.Count - 1]);
        Assert.True(values.Count > 10);
        for (var i = 1; i < values.Count; i++)
        {
            Assert.True(values[i] >= values[i - 1]);
        }
    }

    [Fact]
    public void ListenerIsDroppedOnSceneLoadUnlessPermanent()
    {
        StartLogoScene();
        var plain = 0;
        var permanent = 0;
        SFCallback.SFCallbackHandler onPermanent = () => permanent++;
        // The event type is marked permanent before its listener is added.
        SFEventDelegator.MarkAsPermanent(SFEventTypes.MovementEnded);
        SFEventDelegator.AddListener(SFEventTypes.MovementStarted, () => plain++);
        SFEventDelegator.AddListener(SFEventTypes.MovementEnded, onPermanent);
        SFEventDelegator.Broadcast(SFEventTypes.MovementStarted);
        SFEventDelegator.Broadcast(SFEventTypes.MovementEnded);

        // Loading a scene drops the plain listener, so plain stays at 1 while the permanent one
        // reaches 2 on the next broadcast.
        Application.LoadLevel("main");
        Engine.Step();
        SFEventDelegator.Broadcast(SFEventTypes.MovementStarted);
        SFEventDelegator.Broadcast(SFEventTypes.MovementEnded);
        // A broadcast carrying an int does not reach a parameterless listener.
        SFEventDelegator.Broadcast<int>(SFEventTypes.MovementEnded, 1);
        SFEventDelegator.RemoveListener(SFEventTypes.MovementEnded, onPermanent);
        // A second removal of the same listener is tolerated, and afterwards the broadcast reaches
        // no one.
        SFEventDelegator.RemoveListener(SFEventTypes.MovementEnded, onPermanent);
        SFEventDelegator.Broadcast(SFEventTypes.MovementEnded);

        Assert.Equal(1, plain);
        Assert.Equal(2, permanent);
    }
}
