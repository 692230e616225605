using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using VelroVia;
using Xunit;

/// <summary>
/// A start of the game as a new process sees it: the game's static state (static classes,
/// Singleton / BaseMgr / MonoSingleton instances) back to its initial values. The boot's managers
/// are meant to start once a process (TalentMgr.Init, BombMgr.Init and CompoundMgr.Init add keys),
/// so a test that boots, or boots twice, starts from here.
/// </summary>
public static class GameProcess
{
    public static void Start(string scene = null, string persistent = null)
    {
        ResetStatics();
        World.Start(scene, persistent);
    }

    /// <summary>Runs the boot scene until InfoMgr's callback asks for the title scene.</summary>
    public static void Boot(string persistent = null)
    {
        Start("CheckUpdate", persistent);
        Assert.True(World.StepUntil(() => SceneManager.GetActiveScene().name == "StartScene", 600), "the boot never reached StartScene: " + string.Join("\n", StandIn.Player.Errors));
    }

    /// <summary>Static classes whose state the boot and the battle build.</summary>
    private static readonly Type[] StaticState = { typeof(TalentMgr), typeof(BombMgr), typeof(StarMgr), typeof(HpSliderUi) };

    private static void ResetStatics()
    {
        const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        Assembly game = typeof(InfoMgr).Assembly;
        foreach (Type t in StaticState)
            foreach (FieldInfo f in t.GetFields(all))
            {
                // Their initializers ran once: collections are emptied, plain values and events reset.
                object v = f.GetValue(null);
                if (v is IDictionary) ((IDictionary)v).Clear();
                else if (v is IList && !((IList)v).IsFixedSize) ((IList)v).Clear();
                else if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType.IsArray || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        // The singleton bases closed over each game type hold its instance.
        foreach (Type t in game.GetTypes())
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.Assembly == game && !b.ContainsGenericParameters) Clear(b, all);
        // Singletons of their own.
        foreach (Type t in new[] { typeof(MoneyMgr), typeof(UIManager) })
            t.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    private static void Clear(Type t, BindingFlags all)
    {
        foreach (FieldInfo f in t.GetFields(all))
            if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
    }
}

// Issue 7 and J20: the first-run record and the saved data read back by a second start.
public class FirstRunTests
{
    [Fact]
    public void FirstRunUnlocksTheQuickBattleStarAndASecondStartReadsTheRecordBack()
    {
        GameProcess.Boot();
        string persistent = World.Persistent;
        Assert.Empty(StandIn.Player.Errors);
        // The check InitialShipPanelController.QuickBattle makes first.
        Assert.Contains((int)InfoMgr.Instance.LastSelectStar, InfoMgr.Instance.UnlockStars);
        Assert.Equal(50, MoneyMgr.Instance.Current);
        SaveRoleInfo first = Assert.Single(InfoMgr.Instance.GetAllSaveRoles());
        Assert.Equal(1, first.RoleId);
        Assert.True(File.Exists(Path.Combine(persistent, DatabaseFileName.GameDb)));

        // A caught role, a purchase, and the hub's save.
        RoleInfo banana = InfoMgr.Instance.GetRoleInfo(2);
        string talents = Tools.SerializeTalent(TalentMgr.GetRandomTalents(banana));
        Assert.True(InfoMgr.Instance.AddSaveRole(new SaveRoleToDbInfo { Nickname = banana.Name, RoleId = 2, TalentDatas = talents, BombId = (int)BombType.ViscidityBomb }));
        Assert.True(MoneyMgr.Instance.SpendMoney(20));
        InfoMgr.Instance.Save();

        // The columns are stored encrypted.
        SQLiteHelper.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb);
        System.Data.IDataReader raw = SQLiteHelper.Instance.ReadFullTable("SaveRole");
        Assert.True(raw.Read() && raw.Read());
        Assert.NotEqual(banana.Name, raw.GetString(raw.GetOrdinal("NickName")));
        SQLiteHelper.Instance.CloseConnection();

        GameProcess.Boot(persistent);
        Assert.Empty(StandIn.Player.Errors);
        Assert.Contains((int)InfoMgr.Instance.LastSelectStar, InfoMgr.Instance.UnlockStars);
        Assert.Equal(30, MoneyMgr.Instance.Current);
        Assert.Contains(2, InfoMgr.Instance.UnlockWhelps);
        SaveRoleInfo[] roles = InfoMgr.Instance.GetAllSaveRoles().OrderBy(r => r.OnlyId).ToArray();
        Assert.Equal(new[] { 1, 2 }, roles.Select(r => r.RoleId));
        Assert.Equal(first.Nickname, roles[0].Nickname);
        Assert.Equal(banana.Name, roles[1].Nickname);
        Assert.Equal(BombType.ViscidityBomb, roles[1].Bomb);
        Assert.Equal(talents, Tools.SerializeTalent(roles[1].TalentDatas));
    }

    [Fact]
    public void LostDatabaseIsRebuiltWithTheStartingRoleAndTheRecordKept()
    {
        GameProcess.Boot();
        string persistent = World.Persistent;
        Assert.True(MoneyMgr.Instance.SpendMoney(5));
        StandIn.Player.Quit();
        File.Delete(Path.Combine(persistent, DatabaseFileName.GameDb));

        GameProcess.Boot(persistent);
        Assert.Empty(StandIn.Player.Errors);
        Assert.Equal(1, Assert.Single(InfoMgr.Instance.GetAllSaveRoles()).RoleId);
        Assert.Equal(45, MoneyMgr.Instance.Current);
    }
}
