using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J28-J29: the debug scripts and the Spine examples in the host's Tests scene, driven by the keys
// and taps their code reads. BagMgr registers itself once per process (its static constructor),
// so only the first test wakes the Debug objects (testEvent); the others end within UITest's
// one-second wait, before the debug boot wakes them.
public class DebugSceneTests
{
    private static Text TextAt(string path) { return StandIn.Player.FindPath(path).GetComponent<Text>(); }

    /// <summary>The debug scene runs where the game has run once: its debug boot reads the bundles
    /// after one second, while TestCheck's copy of them takes a frame a bundle.</summary>
    private static void StartTests()
    {
        World.Boot();
        World.Start("Tests", World.Persistent);
    }

    [Fact]
    public void DebugBootWakesTheBundleScriptsThatShowViewsSendEventsAndLoadSpritesAndSounds()
    {
        StartTests();
        // TestCheck copies the bundles; UITest reads the bundle table and the infos; then they wake.
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("Debug/testEvent") != null, 300));

        StandIn.Player.PressKey("A");
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("_UIMgr/Bottom/ui_test1") != null, 30));
        StandIn.Player.Click("Evt1");
        StandIn.Player.Click("Evt2");
        Assert.Equal("TestCtrl_1接收到事件:Test1>>>>>逗比\nTestCtrl_1接收到事件:Test2\n", TextAt("ui_test1/Text").text);
        StandIn.Player.PressKey("B");
        World.Step(1);
        Assert.Null(StandIn.Player.FindPath("ui_test1"));
        StandIn.Player.Click("Evt3");
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("_UIMgr/Bottom/ui_test1") != null, 30));
        // TestSound: B played the music; S stops and drops it.
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("_SoundMgr/clip_mybg") != null, 30));
        Assert.True(StandIn.Player.FindPath("_SoundMgr/clip_mybg").GetComponent<AudioSource>().isPlaying);
        StandIn.Player.PressKey("S");
        World.Step(1);
        Assert.Null(StandIn.Player.FindPath("_SoundMgr/clip_mybg"));
        StandIn.Player.PressKey("C");
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("_UIMgr/Bottom/ui_test2") != null, 30));
        StandIn.Player.PressKey("D");
        World.Step(1);
        Assert.Null(StandIn.Player.FindPath("ui_test2"));


        // ABTest: releasing the right button loads the sprite holder; Unload destroys it.
        StandIn.Player.PressKey("Mouse1");
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("_LoadMgr/alt_role") != null, 30));
        Assert.Equal("1.png", StandIn.Player.FindPath("ABTest/Image").GetComponent<Image>().sprite.name);
        StandIn.Player.Click("ABTest/Unload");
        World.Step(1);
        Assert.Null(StandIn.Player.FindPath("_LoadMgr/alt_role"));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void OnScreenLogShowsTheUpdateCheckAndItsButtonAddsEnergy()
    {
        Test.TestText.Clear();
        StartTests();
        PlayerPrefs.SetInt("CurrentPower", 3);
        Assert.True(World.StepUntil(() => Test.TestText.ToString().Contains("MyLog 更新完成"), 50));
        Assert.Null(StandIn.Player.FindPath("TestLog/Text"));

        StandIn.Player.Click("TestLog/ShowLog");
        Assert.Contains("MyLog 拷贝完成", TextAt("TestLog/Text").text);
        StandIn.Player.Click("TestLog/Text/AddEnergy");
        Assert.Equal(4u, MonoSingleton<EnergySystemMgr>.Instance.CurrentPower);
        Assert.Equal(0f, TextAt("TestLog/Text").color.a);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void DatabaseKeysWorkOnTheSqliteFilesInThePersistentFolder()
    {
        string persistent = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(persistent);
        using (SqliteConnection c = new SqliteConnection("URI=file:" + persistent + "/TestDB.db"))
        {
            c.Open();
            using (SqliteCommand cmd = c.CreateCommand()) { cmd.CommandText = "CREATE TABLE table1 (Name TEXT)"; cmd.ExecuteNonQuery(); }
        }
        List<string> log = new List<string>();
        Action<LogType, string> sink = Debug.Sink;
        Debug.Sink = (type, text) => log.Add(type + " " + text);
        try
        {
            World.Start("Tests", persistent);
            World.Step(2);
            // O adds the Names column once; J asks after a column "Nams" that nothing adds.
            StandIn.Player.PressKey("O");
            StandIn.Player.PressKey("O");
            StandIn.Player.PressKey("J");
            Assert.Equal(new[] { "Log false", "Log Successful!", "Log true", "Log Successful!", "Log No!" },
                log.FindAll(l => l == "Log false" || l == "Log true" || l.EndsWith("!")));

            StandIn.Player.PressKey("C");
            Assert.True(File.Exists(persistent + "/Test2Db.db"));
            // S starts the text load; the Android-only path is not found here, so it stops at the error.
            StandIn.Player.PressKey("S");
            World.Step(2);
            Assert.Contains(log, l => l.StartsWith("Error Couldn't open file jar:file://") && l.Contains("TestText.txt"));
        }
        finally { Debug.Sink = sink; }
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void SpaceHitsTheSpineboyAndEmptiesItsGaugeWhileTheRotatorTurns()
    {
        StartTests();
        AttackSpineboy boy = StandIn.Player.FindPath("Spineboy").GetComponent<AttackSpineboy>();
        StandIn.Player.PressKey("Space");
        Assert.Equal("90/100", boy.healthText.text);
        Assert.Equal(0.9f, boy.gauge.fillPercent, 3);
        Assert.Equal("hit", boy.spineboy.AnimationName);
        World.Step(30);
        Assert.Equal("idle", boy.spineboy.AnimationName);
        for (int i = 0; i < 9; i++) StandIn.Player.PressKey("Space");
        Assert.Equal("0/100", boy.healthText.text);
        Assert.Equal(0f, boy.gauge.fillPercent);
        Assert.Equal("death", boy.spineboy.AnimationName);

        // Rotator turns 100 degrees a second about z: 40 frames so far.
        Assert.Equal(100f * 40 / 60, StandIn.Player.FindPath("Rotator").transform.eulerAngles.z, 1);
        Assert.Empty(StandIn.Player.Errors);
    }
}
