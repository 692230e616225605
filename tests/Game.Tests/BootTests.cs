/*
 * Drives the game from its CheckUpdate scene through the title to the hub, stepping the world
 * frame by frame and acting as a player through StandIn.Player. Title and ToHub share the timing:
 * Title steps until the start button exists and then two more frames, and ToHub waits seventy
 * frames more so the title's guard has passed before it taps. One test copies Assets to a
 * temporary folder so a bundle can change between two runs that share a persistent folder. Another
 * reruns on the same persistent folder to read saved state back. Each test ends by asserting that
 * no errors were logged.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J1, J2, J3, J20, J21: the phone's start, from CheckUpdate through the title to the hub.
public class BootTests
{
    private static string Scene { get { return SceneManager.GetActiveScene().name; } }

    private static GameObject Find(string path) { return StandIn.Player.FindPath(path); }

    /// <summary>Waits for the title after the asset check; the roles' 1 s guard starts there.</summary>
    private static StartScene Title()
    {
        // Both the scene name and the button must be present, within 900 frames; the failure
        // message carries the active scene and the logged errors, so a stuck boot shows where it
        // stopped.
        bool ok = World.StepUntil(() => Scene == "StartScene" && Find("StartScene/StartBtn") != null, 900);
        Assert.True(ok, "In " + Scene + ": " + string.Join("\n", StandIn.Player.Errors));
        World.Step(2);
        return UnityEngine.Object.FindObjectOfType<StartScene>();
    }

    /// <summary>As a player: waits out the title's guard, taps start and waits for the hub.</summary>
    private static void ToHub()
    {
        Title();
        // These seventy frames and Title's two pass the guard; a tap ten frames after Title is
        // ignored, as the title test checks.
        World.Step(70);
        StandIn.Player.Click("StartScene/StartBtn");
        // The hub counts as open once its play button exists under the UI manager's bottom layer.
        Assert.True(World.StepUntil(() => Find("_UIMgr/Bottom/InitialShip/Btn/PlayBtn") != null, 900));
    }

    [Fact]
    public void FirstRunCopiesTheBundlesAndALaterRunReplacesOnlyTheChangedOne()
    {
        // A copy of Assets (by the game's FileHelper), so one bundle can change in its StreamingAssets.
        string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        string assets = Path.Combine(root, "Assets");
        // Scenes.FindAssets gives the Assets path, so its parent holds both Assets and
        // ProjectSettings.
        string repo = Path.GetDirectoryName(Scenes.FindAssets());
        FileHelper.CopyDirectory(Path.Combine(repo, "Assets"), assets);
        FileHelper.CopyDirectory(Path.Combine(repo, "ProjectSettings"), Path.Combine(root, "ProjectSettings"));
        string streaming = Path.Combine(assets, "StreamingAssets");
        string persistent = Path.Combine(root, "persistent");

        // The persistent folder sits under a fresh GUID path, so this first run finds nothing
        // there and must copy every StreamingAssets file, which the loop below compares byte for
        // byte.
        World.Start("CheckUpdate", persistent, assets);
        Title();
        foreach (string f in Directory.GetFiles(streaming))
            Assert.Equal(File.ReadAllBytes(f), File.ReadAllBytes(Path.Combine(persistent, Path.GetFileName(f))));
        Assert.True(File.Exists(Path.Combine(persistent, "GameDb.db")));
        // A first run creates exactly one saved role and starts the wallet at 50.
        Assert.Single(InfoMgr.Instance.GetAllSaveRoleOnlyId());
        Assert.Equal(50, SaveMgr.GetIntFromLocal("Money"));
        Assert.Empty(StandIn.Player.Errors);
        StandIn.Player.Quit();

        // The configs bundle gets new content and a new hash; the others keep theirs.
        string ini = File.ReadAllText(Path.Combine(streaming, "allinfos.ini"));
        // The index is split on CRLF, and the test reads each bundle as a file name two lines
        // above its path and a hash one line below; with the path at index 5, the file name is at
        // 3 and the hash at 6, and forty zeros replace that hash.
        string[] lines = ini.Split("\r\n");
        int at = Array.IndexOf(lines, "assets/art/ab/configs");
        string changed = lines[at - 2];
        lines[at + 1] = new string('0', 40);
        File.WriteAllText(Path.Combine(streaming, "allinfos.ini"), string.Join("\r\n", lines));
        // One appended newline is enough to make this bundle's bytes differ from its persistent
        // copy.
        File.AppendAllText(Path.Combine(streaming, changed), "\n");
        DateTime old = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // All persistent bundles are backdated so that the later check can tell a rewritten bundle
        // from an untouched one by its write time.
        foreach (string f in Directory.GetFiles(persistent, "*.ab")) File.SetLastWriteTimeUtc(f, old);

        World.Start("CheckUpdate", persistent, assets);
        Title();
        Assert.Equal(File.ReadAllBytes(Path.Combine(streaming, changed)), File.ReadAllBytes(Path.Combine(persistent, changed)));
        // The persistent index must equal the rewritten one exactly, including its CRLF joins.
        Assert.Equal(string.Join("\r\n", lines), File.ReadAllText(Path.Combine(persistent, "allinfos.ini")));
        foreach (string f in Directory.GetFiles(persistent, "*.ab"))
            if (Path.GetFileName(f) != changed) Assert.Equal(old, File.GetLastWriteTimeUtc(f));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void TitleIgnoresAClickBeforeItsGuardThenFadesAndLoadsBattle()
    {
        World.Start("CheckUpdate");
        StartScene title = Title();
        foreach (GameObject role in title.Roles)
            Assert.Equal("walk", role.GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name);

        // This tap lands two frames after the title is found, inside the guard: the scene stays
        // and the fade stays clear.
        StandIn.Player.Click("StartScene/StartBtn");
        World.Step(10);
        Assert.Equal("StartScene", Scene);
        Assert.Equal(Color.clear, title.FadeImg.color);
        float pulse = title.PassText.color.a;

        // Sixty more frames end the guard and move the prompt's alpha; this time the tap turns the
        // fade black at once, and Battle must load within 120 frames.
        World.Step(60);
        Assert.NotEqual(pulse, title.PassText.color.a);
        StandIn.Player.Click("StartScene/StartBtn");
        Assert.Equal(Color.black, title.FadeImg.color);
        Assert.True(World.StepUntil(() => Scene == "Battle", 120));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void BattleBootShowsLoadingThenTheHubWithTheGuideAtStart()
    {
        World.Start("CheckUpdate");
        ToHub();
        // The loading cover is still fading over the hub as it opens.
        Assert.NotNull(Find("_UIMgr/TopMost/Loading"));
        Assert.NotNull(Camera.main.GetComponent<CameraFollow>());
        foreach (string b in new[] { "PlayBtn", "CompoundBtn", "AboutBtn" })
            Assert.NotNull(Find("_UIMgr/Bottom/InitialShip/Btn/" + b).GetComponent<ButtonClickAnim>());
        Assert.NotNull(Find("InitialShip/Btn/QuitBtn"));
        // A first play has no role chosen, so only the ship shows.
        Assert.Null(Find("InitialShip/Ship/frame_bg/SkeRole"));

        Assert.True(World.StepUntil(() => Find("_UIMgr/TopMost/Loading") == null, 600));
        // The ship button rides the ship skeleton's "dian" bone.
        Transform ship = Find("InitialShip/Ship").transform;
        Transform skeShip = Find("InitialShip/SkeShip").transform;
        // The ship button's height above the skeleton is checked to three decimal places against
        // 1.8.
        Assert.Equal(1.8f, ship.position.y - skeShip.position.y, 3);

        Assert.Equal(GuidePass.Start, Singleton<GuideMgr>.Instance.CurPart);
        Assert.Equal((int)GuidePass.Start, SaveMgr.GetIntFromLocal("GuidePart"));
        Assert.NotNull(Find("_UIMgr/Top/Guide/GuideItems/Start0"));

        // Each step sleeps 5 ms so that work running on real time rather than frames can progress;
        // 600 steps allow about three seconds of sleep.
        Assert.True(World.StepUntil(() => { System.Threading.Thread.Sleep(5); return NetTime.Instance.Connecting; }, 600));
        Assert.True(MonoSingleton<EnergySystemMgr>.HasInstance);
        Assert.Equal(EnergySystemMgr.Instance.MaxPower, EnergySystemMgr.Instance.CurrentPower);

        bool faded = false;
        UiTransitionMgr.Play(() => faded = true);
        Assert.True(World.StepUntil(() => faded, 120));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void SecondRunReadsBackTheRosterCoinsAndChosenRoleOnTheHub()
    {
        World.Start("CheckUpdate");
        // The persistent path is kept so the second start reads the same saves.
        string persistent = World.Persistent;
        ToHub();
        int onlyId = InfoMgr.Instance.GetAllSaveRoleOnlyId().Single();
        int roleId = InfoMgr.Instance.GetSaveRoleFromOnlyId(onlyId).Info.ID;
        InfoMgr.Instance.InBattle = onlyId;
        // The first run's 50 coins plus these 25 give the 75 that the hub must show after the
        // restart.
        MoneyMgr.Instance.Income(25);
        StandIn.Player.Quit();

        World.Start("CheckUpdate", persistent);
        ToHub();
        Assert.Equal(new[] { onlyId }, InfoMgr.Instance.GetAllSaveRoleOnlyId());
        Assert.Equal(roleId, InfoMgr.Instance.GetSaveRoleFromOnlyId(onlyId).Info.ID);
        Assert.Equal(onlyId, InfoMgr.Instance.InBattle);
        // The hub's money text is polled for up to sixty frames rather than read once.
        Assert.True(World.StepUntil(() => Find("InitialShip/Money/Text").GetComponent<Text>().text == "75", 60));
        SkeletonGraphic role = Find("InitialShip/Ship/frame_bg/SkeRole").GetComponent<SkeletonGraphic>();
        Assert.Equal("idle", role.AnimationState.GetCurrent(0).Animation.Name);
        Assert.Empty(StandIn.Player.Errors);
    }

    private static SoundData Sound(string name)
    {
        // Sound entries are matched by name prefix, and the first match is taken; null means the
        // clip is not loaded yet.
        return SoundMgr.Instance.GetComponentsInChildren<SoundData>(true).FirstOrDefault(s => s.name.StartsWith(name));
    }

    [Fact]
    public void HubMusicPlaysFromItsBundleAndTheMuteSwitchesHold()
    {
        World.Start("CheckUpdate");
        ToHub();
        Assert.True(World.StepUntil(() => Sound("clip_mybg") != null, 60));
        AudioSource music = Sound("clip_mybg").audio;
        Assert.True(music.isPlaying);
        Assert.True(music.loop);
        Assert.Equal("clip_mybg", music.clip.name);
        // The mute switches are stored locally, so the finally block turns both off again even
        // when an assertion fails.
        try
        {
            SoundMgr.Instance.MusicMute = true;
            Assert.True(music.mute);
            Assert.Equal(1, SaveMgr.GetIntFromLocal("MusicMute"));
            // A clip loaded after the switch takes it.
            SoundMgr.Instance.SoundMute = true;
            SoundMgr.Instance.PlayClip("S_1");
            Assert.True(World.StepUntil(() => Sound("S_1") != null, 60));
            Assert.True(Sound("S_1").audio.mute);
        }
        finally
        {
            SoundMgr.Instance.MusicMute = false;
            SoundMgr.Instance.SoundMute = false;
        }
        // A delay is in seconds, replayed or started anew.
        SoundMgr.Instance.PlayMusic("clip_mybg", 1ul, 1f, true, true);
        World.Step(30);
        // The test expects thirty frames to fall short of the one-second delay, so playback time
        // is still zero.
        Assert.Equal(0f, music.time);
        SoundMgr.Instance.Stop("clip_mybg");
        World.Step(1);
        SoundMgr.Instance.PlayMusic("clip_mybg", 1ul);
        // After Stop, the entry is looked up afresh, since it may be gone until the replay loads
        // it again.
        Assert.True(World.StepUntil(() => Sound("clip_mybg") != null, 60));
        World.Step(30);
        Assert.Equal(0f, Sound("clip_mybg").audio.time);
        World.Step(40);
        // Seventy frames after the replay, the delay has passed and the clip's time has moved on.
        Assert.True(Sound("clip_mybg").audio.time > 0f);
        Assert.Empty(StandIn.Player.Errors);
    }
}
