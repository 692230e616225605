using System;
using strange.extensions.context.impl;
using UnityEngine;
using VelroVia;
using Xunit;

// J27: a SweetContextView placed as a scene places it starts SweetContext, whose StartSignal runs
// StartCommand (SoundMgr takes the saved mute settings) once only.
public class StartContextTests
{
    [Fact]
    public void StartSignalRunsStartCommandOnce()
    {
        World.Start();
        int logs = 0;
        Action<LogType, string> sink = Debug.Sink;
        Debug.Sink = (t, s) => { if (s == "Strangeioc Initialized!") logs++; sink(t, s); };
        try
        {
            Singleton<SettingMgr>.Instance.MusicMute = true;
            Singleton<SettingMgr>.Instance.SoundMute = true;
            Assert.False(MonoSingleton<SoundMgr>.Instance.MusicMute);

            SweetContextView view = new GameObject("SweetContextView").AddComponent<SweetContextView>();
            World.Step(2);
            Assert.Equal(1, logs);
            Assert.True(MonoSingleton<SoundMgr>.Instance.MusicMute);
            Assert.True(MonoSingleton<SoundMgr>.Instance.SoundMute);

            // A second dispatch finds the Once binding gone.
            Singleton<SettingMgr>.Instance.MusicMute = false;
            ((MVCSContext)view.context).injectionBinder.GetInstance<StartSignal>().Dispatch();
            Assert.Equal(1, logs);
            Assert.True(MonoSingleton<SoundMgr>.Instance.MusicMute);
        }
        finally
        {
            Debug.Sink = sink;
            Singleton<SettingMgr>.Instance.MusicMute = false;
            Singleton<SettingMgr>.Instance.SoundMute = false;
        }
    }
}
