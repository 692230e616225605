/*
 * Reaches the hub as the player would and tests its play and quit buttons, the star selection
 * screen, ship energy and the dialog box by clicking UI paths and stepping frames. ToHub skips the
 * tutorial only on a fresh start and waits for the network clock to connect. Passing the same
 * persistent directory lets a test quit and start again on saved data. Checks cover dialog and tip
 * texts, energy and the battle role in memory and in local saves, and an empty error log.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J4 hub, J5 star selection, J18 energy, J19 dialog box: from the hub, as the player taps them.
public class HubTests
{
    private const string Ship = "_UIMgr/Bottom/InitialShip";
    private const string Select = "_UIMgr/Bottom/SelectStar2";
    private const string Dialog = "_UIMgr/TopMost/DialogBox";

    private static GameObject Find(string path) { return StandIn.Player.FindPath(path); }

    private static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }

    /// <summary>The tip banner shows the text (after the button's click animation calls its listener).</summary>
    private static void AssertTip(string text)
    {
        // The wait's result is not asserted, so if it times out the equality below reports the
        // text actually shown.
        World.StepUntil(() => TextOf("TipUI/Text") == text, 60);
        Assert.Equal(text, TextOf("TipUI/Text"));
    }

    /// <summary>Boots as the player does, skips the first play's tutorial, waits for the network clock.</summary>
    private static void ToHub(string persistent = null)
    {
        World.ToBattleScene(persistent);
        // The tutorial is skipped only on a fresh start; a restart on saved data waits for the hub
        // directly.
        if (persistent == null)
        {
            Assert.True(World.StepUntil(() => Find("_UIMgr/Top/Guide/SkipBtn") != null, 900));
            StandIn.Player.Click("_UIMgr/Top/Guide/SkipBtn");
        }
        Assert.True(World.StepUntil(() => Find(Ship + "/Btn/PlayBtn") != null && Find("_UIMgr/TopMost/Loading") == null, 900));
        // The clock's request is real: a little wall time a frame.
        Assert.True(World.StepUntil(() => { Thread.Sleep(5); return NetTime.Instance.Connecting; }, 600));
    }

    private static void Answer(bool yes)
    {
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/yesBtn") != null, 120));
        StandIn.Player.Click(Dialog + "/frame/" + (yes ? "yesBtn" : "noBtn"));
        Assert.True(World.StepUntil(() => !DialogBoxPanel.IsInShow, 120));
    }

    private static void OpenStarSelection()
    {
        StandIn.Player.Click(Ship + "/Ship");
        // The error list is the failure message, so a failed wait shows what went wrong.
        Assert.True(World.StepUntil(() => Find(Select + "/Btn/PlayBtn") != null && Find(Ship) == null, 300), string.Join("\n", StandIn.Player.Errors));
    }

    /// <summary>
    /// Single throws unless exactly one role is saved, so this is only valid before more roles are
    /// added.
    /// </summary>
    private static SaveRoleInfo FirstRole { get { return InfoMgr.Instance.GetAllSaveRoles().Single(); } }

    [Fact]
    public void HubPlayAsksForARoleThenSpendsOneEnergyAndHandsTheChosenRoleToTheLoading()
    {
        ToHub();
        StandIn.Player.Click(Ship + "/Btn/PlayBtn");
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/message") != null, 120));
        Assert.StartsWith("最少需要选择一只幼崽", TextOf(Dialog + "/frame/message"));
        Answer(true);
        // Yes on the no-role message spends nothing: energy stays at the full 15.
        Assert.Equal(15u, EnergySystemMgr.Instance.CurrentPower);

        // The ship: tap the role, back to the hub, which now shows it.
        OpenStarSelection();
        StandIn.Player.Click("SelectBattleRole/RoleImg");
        // Tapping the role in the list puts it in battle by its OnlyId, without a drag.
        Assert.Equal(FirstRole.OnlyId, InfoMgr.Instance.InBattle);
        StandIn.Player.Click(Select + "/Btn/ReturnBtn");
        Assert.True(World.StepUntil(() => Find(Ship + "/Ship/frame_bg/SkeRole") != null && Find(Select) == null, 300));

        StandIn.Player.Click(Ship + "/Btn/PlayBtn");
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/message") != null, 120));
        Assert.Equal("是否消耗一格(15/15)飞船能量让" + FirstRole.Nickname + "飞往水果星", TextOf(Dialog + "/frame/message"));
        Answer(true);
        // Yes spends one unit, 15 to 14, both in memory and in the local save.
        Assert.Equal(14u, EnergySystemMgr.Instance.CurrentPower);
        Assert.Equal(14, SaveMgr.GetIntFromLocal("CurrentPower"));
        // The hand-over: the loading cover fades in, and its Loading event takes the hub away.
        Assert.True(World.StepUntil(() => Find("_UIMgr/TopMost/Loading") != null, 120));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void HubQuitAsksAndQuitsOnlyOnYesAndHearsTheNewRoleNote()
    {
        ToHub();
        InfoMgr.Instance.WarnningWhelps.Add(FirstRole.Info.ID);
        EventMgr.Instance.DispatchEvent(eEventType.UpdateShowNote);
        // The hub listens for UpdateShowNote and shows or hides the mark according to
        // WarnningWhelps.
        Assert.NotNull(Find(Ship + "/Btn/AboutBtn/ShowNewRole"));
        InfoMgr.Instance.WarnningWhelps.Clear();
        EventMgr.Instance.DispatchEvent(eEventType.UpdateShowNote);
        Assert.Null(Find(Ship + "/Btn/AboutBtn/ShowNewRole"));

        StandIn.Player.Click(Ship + "/Btn/QuitBtn");
        Answer(false);
        Assert.False(StandIn.Player.QuitRequested);
        StandIn.Player.Click(Ship + "/Btn/QuitBtn");
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/yesBtn") != null, 120));
        StandIn.Player.Click(Dialog + "/frame/yesBtn");
        // Quit is requested on the yes click itself, before the box has closed.
        Assert.True(StandIn.Player.QuitRequested);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void StarSelectionTurnsToALockedStarRefusesItAndLaunchesADraggedRoleInCrazy()
    {
        ToHub();
        OpenStarSelection();
        string starName = Select + "/Main/base/CanvasGroup/starName";
        Assert.True(World.StepUntil(() => TextOf(starName) == "水果星", 60));
        // The status line shows the fuel as current/15 and the network state that ToHub waited
        // for.
        Assert.Equal("飞船燃料：15/15 \n网络状态：已连接", TextOf(Select + "/showText"));

        // The carousel: the axis scrubs the StarMove clip, letting go snaps to the next star.
        StandIn.Player.SetAxis("Horizontal", -10);
        // A negative axis turns toward the next star, Colorful; the positive axis below turns
        // back.
        World.Step(45);
        StandIn.Player.SetAxis("Horizontal", 0);
        Assert.True(World.StepUntil(() => TextOf(starName) == "彩虹星", 60));
        Assert.Equal(StarType.Colorful, SelectStarPanel2Controller.Instance.CurrentSelect);
        StandIn.Player.Click(Select + "/Btn/PlayBtn");
        // Play on a locked star only shows a tip.
        AssertTip("目前该星球尚未解锁！");
        StandIn.Player.SetAxis("Horizontal", 10);
        World.Step(45);
        StandIn.Player.SetAxis("Horizontal", 0);
        Assert.True(World.StepUntil(() => TextOf(starName) == "水果星", 60));
        // With the carousel back on the unlocked star, Play now asks for a role.
        World.Step(150);
        StandIn.Player.Click(Select + "/Btn/PlayBtn");
        AssertTip("请选择出战角色才能出发！");

        // Drag the role from the list onto the battle slot.
        Vector3 from = Find("SelectBattleRole/RoleImg").transform.position;
        Vector3 to = Find(Select + "/Battle/base/0").transform.position;
        StandIn.Player.Drag("SelectBattleRole/RoleImg", to.x - from.x, to.y - from.y, 10, 20);
        Assert.Equal(FirstRole.OnlyId, InfoMgr.Instance.InBattle);
        // The drop sets InBattle and also saves it locally under the same key.
        Assert.Equal(FirstRole.OnlyId, SaveMgr.GetIntFromLocal("InBattle"));
        Assert.Equal(FirstRole.Nickname, TextOf(Select + "/Battle/base/0/1/Name"));

        StandIn.Player.Click(Select + "/Btn/CrazyBtn");
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/message") != null, 120));
        Assert.Equal("是否消耗一格(15/15)飞船能量飞往 水果星", TextOf(Dialog + "/frame/message"));
        Answer(true);
        // Crazy sets the difficulty and spends one energy, just as Play does.
        Assert.Equal(DifficultyType.Crazy, StarMgr.Instance.Difficulty);
        Assert.Equal(14u, EnergySystemMgr.Instance.CurrentPower);
        Assert.True(World.StepUntil(() => Find(Select) == null && Find("_UIMgr/TopMost/Loading") != null, 120));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void StarSelectionPlaysTheUnlockQueueAndPagesTheRolesNineAPage()
    {
        ToHub();
        // Ten more roles (as catches add them) and a star a boss kill left to unlock.
        for (int i = 0; i < 10; i++)
        {
            RoleInfo info = InfoMgr.Instance.GetRoleInfo(2);
            string talents = Tools.SerializeTalent(TalentMgr.GetRandomTalents(info));
            Assert.True(InfoMgr.Instance.AddSaveRole(new SaveRoleToDbInfo { Nickname = info.Name, RoleId = 2, TalentDatas = talents, BombId = 2 }));
        }
        InfoMgr.Instance.WaitForUnLockStar.Add(StarType.Colorful);
        OpenStarSelection();
        Assert.NotNull(Find(Select + "/AllStars/MovePoint/1/lock"));
        // The queued star plays its unlock: the lock child shows at first, then the queue empties,
        // the star joins UnlockStars and the lock goes.
        Assert.True(World.StepUntil(() => InfoMgr.Instance.WaitForUnLockStar.Count == 0, 300));
        Assert.Contains((int)StarType.Colorful, InfoMgr.Instance.UnlockStars);
        Assert.Null(Find(Select + "/AllStars/MovePoint/1/lock"));

        string pages = Select + "/selectRole/switchBtn/";
        Func<int> shown = () => Find(Select + "/selectRole/verticalScroll/Viewport/show").GetComponentsInChildren<SelectBattleRole>().Length;
        // Eleven roles at nine a page: page 1 of 2 shows 9, and page 2 shows 2 with its right
        // button disabled.
        Assert.Equal("<color=#ffffffff>1</color>/<color=#2A0807FF>2</color>", TextOf(pages + "Text"));
        Assert.Equal(9, shown());
        StandIn.Player.Click(pages + "rightBtn");
        Assert.Equal("<color=#ffffffff>2</color>/<color=#2A0807FF>2</color>", TextOf(pages + "Text"));
        Assert.Equal(2, shown());
        Assert.False(Find(pages + "rightBtn").GetComponent<Button>().interactable);

        // The unlock turned the carousel to the star; its role strip: three of its four, then the last three.
        string strip = Select + "/Main/base/CanvasGroup/ShowWhelp/";
        Assert.True(World.StepUntil(() => TextOf(Select + "/Main/base/CanvasGroup/starName") == "彩虹星", 120));
        // The unlock also turned the carousel to Colorful; the 30 frames let its strip fill.
        World.Step(30);
        Assert.Equal("6.png", Find(strip + "1/icon").GetComponent<Image>().sprite.name);
        StandIn.Player.Click(strip + "right_btn");
        StandIn.Player.Click(strip + "right_btn");
        StandIn.Player.Click(strip + "right_btn");
        // Three right taps move the strip to its end, so the third slot holds the star's last
        // role.
        Assert.Equal("9.png", Find(strip + "3/icon").GetComponent<Image>().sprite.name);
        // A star of one role keeps the strip inside its list.
        SelectStarPanel2 view = Find(Select).GetComponent<SelectStarPanel2>();
        // A one-role list is given straight to the view, to check that a right tap leaves the
        // strip on that role.
        view.UpdateStarInfo(InfoMgr.Instance.GetStarInfo(StarType.Fruit), new[] { InfoMgr.Instance.GetRoleInfo(1) });
        StandIn.Player.Click(strip + "right_btn");
        Assert.Equal("1.png", Find(strip + "1/icon").GetComponent<Image>().sprite.name);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void EnergyRefusesALaunchWhenEmptyAndRefillsOneEachSixMinutesOfNetworkTimeOnceAcrossRuns()
    {
        ToHub();
        string persistent = World.Persistent;
        InfoMgr.Instance.InBattle = FirstRole.OnlyId;
        // Zero energy with a role already in battle: Play shows only a tip, with no dialog.
        EnergySystemMgr.Instance.CurrentPower = 0;
        StandIn.Player.Click(Ship + "/Btn/PlayBtn");
        AssertTip("当前飞船能量不足一格！");
        Assert.False(DialogBoxPanel.IsInShow);
        // The last spend was thirteen minutes of network time ago.
        SaveMgr.SaveStringLocal("EnergyTime", DateTime.Now.AddMinutes(-13).ToBinary().ToString());
        StandIn.Player.Quit();

        ToHub(persistent);
        // 13 minutes at 6 minutes a unit refill 2, with 1 minute into the third. SurplusSec is
        // then the 13 missing units × 360 s minus those 60 s, which is 4620, with ±5 s allowed for
        // the time the start takes.
        Assert.Equal(2u, EnergySystemMgr.Instance.CurrentPower);
        Assert.InRange((int)EnergySystemMgr.Instance.SurplusSec, 13 * 360 - 65, 13 * 360 - 55);
        StandIn.Player.Click(Ship + "/Btn/PlayBtn");
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/message") != null, 120));
        Assert.Contains("(2/15)", TextOf(Dialog + "/frame/message"));
        Answer(false);
        Assert.Equal(2u, EnergySystemMgr.Instance.CurrentPower);
        Assert.Empty(StandIn.Player.Errors);

        // A start right after: those minutes were counted once.
        StandIn.Player.Quit();
        ToHub(persistent);
        // Still 2: the elapsed minutes are not counted a second time.
        Assert.Equal(2u, EnergySystemMgr.Instance.CurrentPower);
    }

    [Fact]
    public void DialogBoxHandsYesAndNoToItsCallerAndRefusesASecondBoxUntilTheFirstHasClosed()
    {
        ToHub();
        bool? first = null, second = null;
        // ShowBox returns true when a box opens and false while another is shown; its callback
        // gets true for yes and false for no.
        Assert.True(DialogBoxMgr.ShowBox("first", c => first = c, "ok", "cancel"));
        Assert.False(DialogBoxMgr.ShowBox("second", c => second = c));
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/message") != null, 120));
        Assert.Equal("first", TextOf(Dialog + "/frame/message"));
        Assert.Equal("cancel", TextOf(Dialog + "/frame/noBtn/Text"));
        StandIn.Player.Click(Dialog + "/frame/noBtn");
        StandIn.Player.Click(Dialog + "/frame/yesBtn");
        // The first click decides: no gives false, and the yes that follows leaves it false.
        Assert.False(first);
        // Still closing: refused until the close clip's event.
        Assert.False(DialogBoxMgr.ShowBox("second", c => second = c));
        Assert.True(World.StepUntil(() => !DialogBoxPanel.IsInShow, 60));

        Assert.True(DialogBoxMgr.ShowBox("second", c => second = c));
        Answer(true);
        Assert.True(second);
        // The second box calls only its own callback.
        Assert.False(first);
        // With the last box closed, the dialog view is gone from the tree.
        Assert.Null(Find(Dialog));
        Assert.Empty(StandIn.Player.Errors);
    }
}
