using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J17: the tutorial (view Guide) from a first play to Over, and its progress across starts.
public class TutorialTests
{
    private static GameObject Find(string path) { return StandIn.Player.FindPath(path); }

    private static string Dialog { get { return Find("_UIMgr/Top/Guide/DialogBg/DialogText").GetComponent<Text>().text; } }

    private static GuideMgr Guide { get { return Singleton<GuideMgr>.Instance; } }

    /// <summary>As a player: boots, waits out the title's guard, taps start and waits for the hub's Guide.</summary>
    private static void ToHub(string persistent = null)
    {
        World.Boot(persistent);
        World.Step(80);
        StandIn.Player.Click("StartScene/StartBtn");
        Assert.True(World.StepUntil(() => Find("_UIMgr/Top/Guide") != null, 900), string.Join("\n", StandIn.Player.Errors));
    }

    /// <summary>Waits until the page's dialogue is typed in full and its click delay has passed.</summary>
    private static void ClickThrough(string page, string next)
    {
        Assert.NotNull(Find("Guide/GuideItems/" + page));
        World.Step(120);
        StandIn.Player.Click("_UIMgr/Top/Guide/Bg");
        Assert.True(World.StepUntil(() => next == null ? Find("Guide/Bg") == null : Find("Guide/GuideItems/" + next) != null, 300), page);
    }

    [Fact]
    public void FirstPlayTypesStartClicksThroughToTheShipAndTheGameEventsLeadToOver()
    {
        ToHub();
        Assert.True(World.StepUntil(() => Find("Guide/GuideItems/Start0") != null, 600));
        Assert.NotNull(Find("_UIMgr/Top/Guide/SkipBtn"));
        // The dialogue is typed one character at a time.
        Assert.True(World.StepUntil(() => Dialog.Length > 0, 60));
        string typed = Dialog;
        Assert.StartsWith(typed, Find("Guide/GuideItems/Start0").GetComponent<GuideItem>().Dialog);
        World.Step(6);
        Assert.True(Dialog.Length > typed.Length);

        ClickThrough("Start0", "Start1");
        Assert.Null(Find("_UIMgr/Top/Guide/SkipBtn"));
        // Start1 points at the ship: the click passes through the backdrop to it, and the part ends.
        ClickThrough("Start1", null);
        Assert.True(World.StepUntil(() => Find("_UIMgr/Bottom/SelectStar2/Btn/PlayBtn") != null, 300));
        Assert.Equal(GuidePass.SeeEnemy, Guide.CurPart);
        Assert.Equal((int)GuidePass.SeeEnemy, SaveMgr.GetIntFromLocal("GuidePart"));

        // An enemy's skeleton carries CheckVisible (SimpleMove.InitEnemy); in the camera's view it raises SeeEnemy.
        GameObject enemy = new GameObject("Role");
        enemy.transform.position = Camera.main.transform.position + new Vector3(3f, 1f, 10f);
        enemy.AddComponent<CheckVisible>();
        Assert.True(World.StepUntil(() => Find("Guide/GuideItems/SeeEnemy0") != null, 60));
        Assert.Null(enemy.GetComponent<CheckVisible>());
        // The part stops the game's time until it is clicked away.
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Find("Guide/CtrlTip"));
        ClickThrough("SeeEnemy0", null);
        Assert.Equal(1f, Time.timeScale);

        // An event of a later part is ignored until its part comes up.
        EventMgr.Instance.DispatchEvent(eEventType.CompoundSuccess);
        World.Step(2);
        Assert.Null(Find("Guide/Bg"));
        // The hero hit, raised as Move.Injured raises it.
        EventMgr.Instance.DispatchEvent(eEventType.BeInjured, new string[0]);
        Assert.True(World.StepUntil(() => Find("Guide/GuideItems/BeInjured0") != null, 60));
        ClickThrough("BeInjured0", null);
        // An easy battle's end with five kills catches a role (TaskMgr.TaskOver).
        StarMgr.CurrentStarType = StarType.Fruit;
        StarMgr.Instance.Difficulty = DifficultyType.Easy;
        for (int i = 0; i < 5; i++) Singleton<TaskMgr>.Instance.OnEnemyDead();
        Singleton<TaskMgr>.Instance.TaskOver();
        Assert.Equal(2, InfoMgr.Instance.GetAllSaveRoles().Length);
        Assert.True(World.StepUntil(() => Find("Guide/GuideItems/AwareRole0") != null, 60));
        ClickThrough("AwareRole0", null);
        // A merge shown, raised as MianBaoJiEvent.OnShow raises it; its page is the last.
        EventMgr.Instance.DispatchEvent(eEventType.CompoundSuccess);
        Assert.True(World.StepUntil(() => Find("Guide/GuideItems/CompoundSuccess0") != null, 60));
        ClickThrough("CompoundSuccess0", null);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GuidePass.Over, Guide.CurPart);
        Assert.Equal((int)GuidePass.Over, SaveMgr.GetIntFromLocal("GuidePart"));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void SkipSavesTheNextPartALaterStartWaitsThereAndAnOverPlayerNeverSeesTheGuide()
    {
        ToHub();
        Assert.True(World.StepUntil(() => Find("Guide/SkipBtn") != null, 600));
        World.Step(60);
        StandIn.Player.Click("Guide/SkipBtn");
        Assert.True(World.StepUntil(() => Find("Guide/Bg") == null, 120));
        Assert.Equal((int)GuidePass.SeeEnemy, SaveMgr.GetIntFromLocal("GuidePart"));
        string persistent = World.Persistent;
        StandIn.Player.Quit();

        // A later start opens the Guide at the saved part, which waits for its event.
        ToHub(persistent);
        World.Step(120);
        Assert.Equal(GuidePass.SeeEnemy, Guide.CurPart);
        Assert.False(Guide.Over);
        Assert.Null(Find("Guide/Bg"));
        SaveMgr.SaveInt2Local("GuidePart", (int)GuidePass.Over);
        StandIn.Player.Quit();

        World.Boot(persistent);
        World.Step(80);
        StandIn.Player.Click("StartScene/StartBtn");
        Assert.True(World.StepUntil(() => Find("_UIMgr/Bottom/InitialShip/Btn/PlayBtn") != null, 900));
        World.Step(300);
        Assert.True(Guide.Over);
        Assert.Null(Find("_UIMgr/Top/Guide"));
        Assert.Empty(StandIn.Player.Errors);
    }
}
