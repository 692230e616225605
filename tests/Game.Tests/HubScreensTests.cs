/*
 * Plays the hub's merge, collection and settings screens by clicking paths under the UI manager
 * and stepping frames until each view appears or goes. Every test reaches the hub with ToHub,
 * which skips the first-run tutorial, and adds roles with Catch as a battle reward would. The
 * tests then check what the screens show and the state behind them: coins, saved roles and their
 * database rows, new-role marks and mute flags. Each test ends by requiring an empty error log.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J6 merge (Compound2), J7 collection (Illustrations, ShowRoleInfo), J8 settings and J9 help from
// them: from the hub, as the player taps them.
public class HubScreensTests
{
    private const string Compound = "_UIMgr/Bottom/Compound2";
    private const string Setting = "_UIMgr/Bottom/Setting";
    private const string Book = "_UIMgr/Top/Illustrations";
    private const string Dialog = "_UIMgr/TopMost/DialogBox";
    /// <summary>
    /// Ends with a slash so a card's name such as CompoundRole#1 can be appended; the numbers after
    /// # count from 1.
    /// </summary>
    private const string Cards = Compound + "/selectRole/verticalScroll/Viewport/show/";

    private static GameObject Find(string path) { return StandIn.Player.FindPath(path); }

    private static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }

    /// <summary>Boots as the player does and skips the first play's tutorial.</summary>
    private static void ToHub()
    {
        World.ToBattleScene();
        Assert.True(World.StepUntil(() => Find("_UIMgr/Top/Guide/SkipBtn") != null, 900));
        StandIn.Player.Click("_UIMgr/Top/Guide/SkipBtn");
        // The hub counts as ready only once its merge button exists and the loading cover is gone;
        // each wait is limited to 900 frames.
        Assert.True(World.StepUntil(() => Find("InitialShip/Btn/CompoundBtn") != null && Find("_UIMgr/TopMost/Loading") == null, 900));
    }

    /// <summary>A role caught as the battle's reward adds it (InfoMgr.AddSaveRole).</summary>
    private static SaveRoleInfo Catch(int roleId)
    {
        RoleInfo info = InfoMgr.Instance.GetRoleInfo(roleId);
        SaveRoleInfo role;
        // The out overload hands back the stored role, so tests can read its id and name; bomb 1
        // is fixed and the talents are random.
        Assert.True(InfoMgr.Instance.AddSaveRole(new SaveRoleToDbInfo { Nickname = info.Name, RoleId = roleId, TalentDatas = Tools.SerializeTalent(TalentMgr.GetRandomTalents(info)), BombId = 1 }, out role));
        return role;
    }

    /// <summary>A tap, then the frames that a springy button's squash takes before its listener runs.</summary>
    private static void Tap(string path)
    {
        StandIn.Player.Click(path);
        World.Step(20);
    }

    private static void Open(string button, string view)
    {
        StandIn.Player.Click(button);
        Assert.True(World.StepUntil(() => Find(view) != null, 300));
        // Once the view appears, 30 more frames pass before the next click.
        World.Step(30);
    }

    private static void Answer(bool yes)
    {
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/yesBtn") != null, 120));
        StandIn.Player.Click(Dialog + "/frame/" + (yes ? "yesBtn" : "noBtn"));
        // Waits until the box reports it is no longer shown, because a new box is refused while
        // the previous one is still closing.
        Assert.True(World.StepUntil(() => !DialogBoxPanel.IsInShow, 120));
    }

    private static int SavedRows()
    {
        // Counts SaveRole rows straight from the database file, to compare with what InfoMgr holds
        // in memory.
        SQLiteHelper.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb);
        System.Data.IDataReader r = SQLiteHelper.Instance.ExecuteQuery("select count(*) from SaveRole");
        r.Read();
        int n = r.GetInt32(0);
        SQLiteHelper.Instance.CloseConnection();
        return n;
    }

    [Fact]
    public void MergeTakesADraggedAndATappedRoleSpendsTheCoinsAndShowsTheNewRole()
    {
        ToHub();
        Catch(1);
        // Catch(1) next to the starting role gives two level-1 cards of role 1, so the list has
        // CompoundRole#1 and #2 on a single page.
        Open("InitialShip/Btn/CompoundBtn", Cards + "CompoundRole#2");
        Assert.Equal("<color=#ffffffff>1</color>/<color=#2A0807FF>1</color>", TextOf(Compound + "/selectRole/switchBtn/Text"));

        // The first card dragged (held past 0.2 s) onto the left slot.
        Vector3 from = Find(Cards + "CompoundRole#1/RoleImg").transform.position;
        Vector3 to = Find(Compound + "/mianbaoji/collider/left").transform.position;
        StandIn.Player.Drag(Cards + "CompoundRole#1/RoleImg", to.x - from.x, to.y - from.y, 10, 20);
        // InShowID[0] is the left slot; -1 means empty.
        Assert.NotEqual(-1, CompoundRole.InShowID[0]);
        // One slot empty: the merge button does nothing.
        StandIn.Player.Click(Compound + "/mianbaoji/base/compound_btn");
        World.Step(30);
        Assert.Null(Find(Dialog));

        // The second card tapped fills the free slot: two level-1 roles cost 20 + 20 for level 2 at 90%.
        StandIn.Player.Click(Cards + "CompoundRole#2/RoleImg");
        Assert.Contains("40", TextOf(Compound + "/mianbaoji/compound_txt"));
        Assert.Equal("成功率：<size=90>90%</size>", TextOf(Compound + "/mianbaoji/base/light/probabilitys"));
        Assert.Equal("2", TextOf(Compound + "/mianbaoji/base/light/probabilitys/level/Text"));

        StandIn.Player.Click(Compound + "/mianbaoji/base/compound_btn");
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/message") != null, 120));
        Assert.Contains("40", TextOf(Dialog + "/frame/message"));
        // Seeding here fixes the roll that is made when yes is pressed.
        UnityEngine.Random.InitState(1);  // the roll under 0.9
        Answer(true);
        // 50 - 40 = 10 coins, and the two roles became one level-2 role with one database row,
        // marked new in WarnningWhelps.
        Assert.Equal(10, MoneyMgr.Instance.Current);
        SaveRoleInfo made = InfoMgr.Instance.GetAllSaveRoles().Single();
        Assert.Equal(2, made.Level);
        Assert.Equal(1, SavedRows());
        Assert.Contains(made.RoleId, InfoMgr.Instance.WarnningWhelps);

        // The machine shakes, the smoke bursts, the candidates flash, then the new role shows; a
        // tap after 3 s goes back to the machine.
        Assert.NotNull(Find(Compound + "/mianbaojiAnim"));
        Assert.Equal(made.Nickname, TextOf(Compound + "/mianbaojiAnim/Show/NameText"));
        // Up to 400 frames for the show effect; by then the smoke has gone.
        Assert.True(World.StepUntil(() => Find("fx_ShowWhelp2") != null, 400));
        Assert.Null(Find(Compound + "/mianbaojiAnim/MianBaoJi/Smoke"));
        World.Step(190);
        StandIn.Player.Click(Compound + "/mianbaojiAnim/FadeBg");
        Assert.True(World.StepUntil(() => Find(Compound + "/mianbaoji") != null && Find(Compound + "/mianbaojiAnim") == null, 60));
        // Leaving the animation resets the slots to -1.
        Assert.Equal(-1, CompoundRole.InShowID[0]);
        // Empty slots show no price or chance.
        Assert.Null(Find(Compound + "/mianbaoji/compound_txt"));
        Assert.Null(Find(Compound + "/mianbaoji/base/light/probabilitys"));

        StandIn.Player.Click(Compound + "/btn/returnBtn");
        // Back at the hub, the About button carries the new-role mark for the merged role.
        Assert.True(World.StepUntil(() => Find("InitialShip/Btn/AboutBtn/ShowNewRole") != null && Find(Compound) == null, 300));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void AFailedMergeKeepsTheRolesAndTooFewCoinsIsRefused()
    {
        ToHub();
        Catch(1);
        Open("InitialShip/Btn/CompoundBtn", Cards + "CompoundRole#2");
        StandIn.Player.Click(Cards + "CompoundRole#1/RoleImg");
        StandIn.Player.Click(Cards + "CompoundRole#2/RoleImg");
        StandIn.Player.Click(Compound + "/mianbaoji/base/compound_btn");
        // A roll over 0.9 fails: the coins are spent, both roles stay and the box says so.
        UnityEngine.Random.InitState(Enumerable.Range(0, 100).First(s => new System.Random(s).NextDouble() >= 0.9));
        Answer(true);
        Assert.Equal(10, MoneyMgr.Instance.Current);
        // Coins are spent even on failure, 50 - 40 = 10, and both rows stay.
        Assert.Equal(2, SavedRows());
        Assert.True(World.StepUntil(() => Find(Dialog + "/frame/message") != null, 300));
        Assert.Equal("合成失败！请再接再厉", TextOf(Dialog + "/frame/message"));
        Assert.Null(Find(Compound + "/mianbaojiAnim"));
        // This yes only closes the failure message; the roles remain in their slots.
        Answer(true);

        // The pair stays in the slots; again it costs 40 of the 10 coins left.
        Assert.NotNull(Find(Compound + "/mianbaoji"));
        StandIn.Player.Click(Compound + "/mianbaoji/base/compound_btn");
        // After yes, the price of 40 is refused against the 10 coins left: only the tip shows,
        // nothing is spent and both roles stay.
        Answer(true);
        Assert.Equal("金币不足！", TextOf("TipUI/Text"));
        Assert.Equal(10, MoneyMgr.Instance.Current);
        Assert.Equal(2, InfoMgr.Instance.GetAllSaveRoles().Length);

        // With the coins, the next merge plays from the start: the smoke bursts and the role shows.
        MoneyMgr.Instance.Income(30);
        StandIn.Player.Click(Compound + "/mianbaoji/base/compound_btn");
        UnityEngine.Random.InitState(1);
        Answer(true);
        Assert.True(World.StepUntil(() => Find(Compound + "/mianbaojiAnim/MianBaoJi/Smoke") != null, 60));
        Assert.True(World.StepUntil(() => Find("fx_ShowWhelp2") != null, 400));
        Assert.Single(InfoMgr.Instance.GetAllSaveRoles());
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void CollectionShowsANewRoleAndClearsItsMarkOnTheBadges()
    {
        ToHub();
        SaveRoleInfo caught = Catch(6);
        Open("InitialShip/Btn/AboutBtn", Setting + "/IllustrationsBtn/NoteImg");
        Open(Setting + "/IllustrationsBtn", Book + "/RoleGroup");
        IllustrationsRole[] roles = Find(Book + "/RoleGroup").GetComponentsInChildren<IllustrationsRole>();
        // Eight entries on the first page and two page buttons.
        Assert.Equal(8, roles.Length);
        Assert.Equal(2, Find(Book + "/SwitchGroup").transform.childCount);

        // A locked role is a black silhouette and opens nothing.
        IllustrationsRole locked = roles.First(r => !r.IsUnlock);
        Assert.Equal(Color.black, locked.RoleImg.color);
        Assert.Equal("****", locked.NameText.text);
        // Entry names count from 1, so the array index gets 1 added.
        int at = Array.IndexOf(roles, locked) + 1;
        StandIn.Player.Click(Book + "/RoleGroup/IllustrationsRole#" + at + "/frame");
        World.Step(30);
        Assert.Null(Find("_UIMgr/Top/ShowRoleInfo"));

        // The caught role wears its new mark until it is opened.
        at = Array.FindIndex(roles, r => r.RoleID == caught.RoleId) + 1;
        string entry = Book + "/RoleGroup/IllustrationsRole#" + at;
        Assert.NotNull(Find(entry + "/Note"));
        StandIn.Player.Click(entry + "/frame");
        Assert.True(World.StepUntil(() => ShowRoleInfoPanelController.Showing, 120));
        Assert.Equal(caught.Info.Name, TextOf("ShowRoleInfo/frame/infos/name"));
        Assert.True(World.OnTop("ShowRoleInfo/frame/closeBtn", "ShowRoleInfo"));
        Assert.Equal("攻击：" + caught.Info.Attack, TextOf("ShowRoleInfo/frame/infos/atk"));
        // Opening the entry cleared three marks at once: the entry's Note, the WarnningWhelps list
        // and the settings button's NoteImg.
        Assert.Null(Find(entry + "/Note"));
        Assert.Empty(InfoMgr.Instance.WarnningWhelps);
        Assert.Null(Find(Setting + "/IllustrationsBtn/NoteImg"));

        StandIn.Player.Click("ShowRoleInfo/frame/closeBtn");
        // Both the view and the Showing flag must be gone before the next tab tap.
        Assert.True(World.StepUntil(() => Find("_UIMgr/Top/ShowRoleInfo") == null && !ShowRoleInfoPanelController.Showing, 120));

        // The talent tab pages its ten talents four at a time.
        Tap(Book + "/TagGroup/tagBtn#2");
        // Ten talents at four a page give 3 pages of 4, 4 and 2, so page 3 shows 2.
        Assert.Equal(3, Find(Book + "/SwitchGroup").transform.childCount);
        Tap(Book + "/SwitchGroup/SwitchBtn#3");
        Assert.Equal(2, Find(Book + "/ShowInfoGroup").GetComponentsInChildren<IllustrationsInfo1>().Length);
        Tap(Book + "/TagGroup/tagBtn#3");
        // The third tab shows 4 entries on its first page.
        Assert.Equal(4, Find(Book + "/ShowInfoGroup").GetComponentsInChildren<IllustrationsInfo1>().Length);

        Tap(Book + "/ReturnBtn");
        Assert.True(World.StepUntil(() => Find(Book) == null, 120));
        // Return removes the book but leaves the settings view it was opened from.
        Assert.NotNull(Find(Setting));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void SettingsSwitchTheSoundsOpenHelpAndGoBack()
    {
        ToHub();
        Open("InitialShip/Btn/AboutBtn", Setting + "/music");
        // The sprite name shows the state: icon_on_music before the tap and icon_off_music after.
        Assert.Equal("icon_on_music.png", Find(Setting + "/music").GetComponent<Image>().sprite.name);

        Tap(Setting + "/music");
        // One tap mutes in three places: SoundMgr's flag, the local save MusicMute as 1, and the
        // audio of the clip whose name starts with clip_mybg.
        Assert.True(SoundMgr.Instance.MusicMute);
        Assert.Equal(1, SaveMgr.GetIntFromLocal("MusicMute"));
        Assert.True(SoundMgr.Instance.GetComponentsInChildren<SoundData>(true).First(s => s.name.StartsWith("clip_mybg")).audio.mute);
        Assert.Equal("icon_off_music.png", Find(Setting + "/music").GetComponent<Image>().sprite.name);
        Tap(Setting + "/sound");
        // Sound mute is kept by SettingMgr, not by SoundMgr.
        Assert.True(Singleton<SettingMgr>.Instance.SoundMute);
        Assert.Equal("icon_off_sound.png", Find(Setting + "/sound").GetComponent<Image>().sprite.name);

        Tap(Setting + "/team");
        Assert.NotNull(Find(Setting + "/team/infos"));
        // The team button toggles its infos child on and then off.
        Tap(Setting + "/team");
        Assert.Null(Find(Setting + "/team/infos"));

        Open(Setting + "/help", "_UIMgr/Top/Help/Return");
        Tap("Help/Return");
        Assert.True(World.StepUntil(() => Find("_UIMgr/Top/Help") == null, 120));

        Tap(Setting + "/ReturnBtn");
        Assert.True(World.StepUntil(() => Find("_UIMgr/Bottom/InitialShip/Btn/AboutBtn") != null && Find(Setting) == null, 300));
        Assert.Empty(StandIn.Player.Errors);
    }
}
