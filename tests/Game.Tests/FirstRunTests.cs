/*
 * Boots the game twice against the same persistent directory to check what a first run creates and
 * what a later start reads back. The first test checks the unlocked star, 50 coins and one role,
 * then adds a role, spends, saves, confirms the stored names are encrypted and boots again. The
 * second deletes the database file and expects it rebuilt while the coin count survives.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using VelroVia;
using Xunit;

// Issue 7 and J20: the first-run record and the saved data read back by a second start.
public class FirstRunTests
{
    [Fact]
    public void FirstRunUnlocksTheQuickBattleStarAndASecondStartReadsTheRecordBack()
    {
        World.Boot();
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
        // Talents are random, so their serialized text is kept to compare after the reload.
        string talents = Tools.SerializeTalent(TalentMgr.GetRandomTalents(banana));
        Assert.True(InfoMgr.Instance.AddSaveRole(new SaveRoleToDbInfo { Nickname = banana.Name, RoleId = 2, TalentDatas = talents, BombId = (int)BombType.ViscidityBomb }));
        Assert.True(MoneyMgr.Instance.SpendMoney(20));
        InfoMgr.Instance.Save();

        // The columns are stored encrypted.
        SQLiteHelper.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb);
        // Two rows are expected, the starting role and the one just added, and the stored NickName
        // must differ from the plain name.
        System.Data.IDataReader raw = SQLiteHelper.Instance.ReadFullTable("SaveRole");
        Assert.True(raw.Read() && raw.Read());
        Assert.NotEqual(banana.Name, raw.GetString(raw.GetOrdinal("NickName")));
        SQLiteHelper.Instance.CloseConnection();

        World.Boot(persistent);
        Assert.Empty(StandIn.Player.Errors);
        Assert.Contains((int)InfoMgr.Instance.LastSelectStar, InfoMgr.Instance.UnlockStars);
        // 50 minus the 20 spent.
        Assert.Equal(30, MoneyMgr.Instance.Current);
        Assert.Contains(2, InfoMgr.Instance.UnlockWhelps);
        SaveRoleInfo[] roles = InfoMgr.Instance.GetAllSaveRoles().OrderBy(r => r.OnlyId).ToArray();
        Assert.Equal(new[] { 1, 2 }, roles.Select(r => r.RoleId));
        Assert.Equal(first.Nickname, roles[0].Nickname);
        Assert.Equal(banana.Name, roles[1].Nickname);
        Assert.Equal(BombType.ViscidityBomb, roles[1].Bomb);
        // The reloaded talents are serialized again so both sides compare as text.
        Assert.Equal(talents, Tools.SerializeTalent(roles[1].TalentDatas));
    }

    [Fact]
    public void LostDatabaseIsRebuiltWithTheStartingRoleAndTheRecordKept()
    {
        World.Boot();
        string persistent = World.Persistent;
        Assert.True(MoneyMgr.Instance.SpendMoney(5));
        StandIn.Player.Quit();
        File.Delete(Path.Combine(persistent, DatabaseFileName.GameDb));

        World.Boot(persistent);
        Assert.Empty(StandIn.Player.Errors);
        Assert.Equal(1, Assert.Single(InfoMgr.Instance.GetAllSaveRoles()).RoleId);
        // 50 minus 5: the coins outlive the deleted database file, so they are not stored in it.
        Assert.Equal(45, MoneyMgr.Instance.Current);
    }
}
