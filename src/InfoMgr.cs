/*
 * Loads the game's fixed data (stars, roles, talents and bombs) from JSON bundles into lookup
 * dictionaries, and keeps the player's owned roles in a SQLite table that SaveRoles mirrors in
 * memory. Init must run before anything else: it loads the talent and bomb tables first, then the
 * star, role and boss dictionaries, then either seeds a new player record and database on first
 * play or restores PlayerInfo from local storage. After that it links roles to stars and level
 * buckets and reads the owned roles from the database. Adding or removing an owned role writes the
 * database first and changes SaveRoles only when that call returns true. Bundles used for JSON
 * stay retained by this object until OnDestroy releases them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelroVia;
using System.Linq;
using Spine.Unity;
using System.IO;

/// <summary>
/// 角色系统管理类，加载角色存储角色数据的类
/// </summary>
public class InfoMgr : MonoSingleton<InfoMgr>
{
    /// <summary>
    /// 当前选择的星球
    /// </summary>
    public StarType LastSelectStar { get { return _lastSelectStar; } set { _lastSelectStar = value; SaveMgr.SaveStringLocal("LastSelectStar", _lastSelectStar.ToString()); } }
    /// <summary>
    /// Backing field, written directly by InitProperty so that restoring it does not save it again.
    /// The setter stores the enum name through ToString, which InitProperty reads back with
    /// EnumParse.
    /// </summary>
    private StarType _lastSelectStar;

    /// <summary>
    /// 星球总数
    /// </summary>
    public int StarCount { get; private set; }

    /// <summary>
    /// 角色总数
    /// </summary>
    public int RoleCount { get; private set; }

    /// <summary>
    /// 当前最大关卡数
    /// </summary>
    public int MaxLevel { get; private set; }
    /// <summary>
    /// 正在战斗中角色的OnlyID
    /// </summary>
    public int InBattle
    {
        get
        {
            // If the stored id is not among the owned roles, for example after that role was
            // removed, the getter resets it to -1 through the setter, which also saves -1.
            // SaveRoles is only filled during Init, so a read before then finds no entry and
            // clears the saved id.
            if (!SaveRoles.ContainsKey(_inBattle))
            {
                InBattle = -1;
            }
            return _inBattle;
        }
        set
        {
            // Only -1 (no role in battle) or an OnlyId present in SaveRoles is accepted. Any other
            // value is ignored without notice and the previous id stays.
            if (!SaveRoles.ContainsKey(value) && value != -1) return;
            _inBattle = value;
            SaveMgr.SaveInt2Local("InBattle", _inBattle);
        }
    }

    /// <summary>
    /// 解锁星球
    /// </summary>
    public List<StarType> WaitForUnLockStar { get { return Infos.WaitForUnLockStar; } }
    /// <summary>
    /// Stars are stored as int casts of StarType, as in Init's first-play branch. These
    /// pass-through properties dereference Infos, which is null until Init has created or loaded
    /// it.
    /// </summary>
    public List<int> UnlockStars { get { return Infos.UnlockStars; } }
    /// <summary>
    /// 幼崽图鉴
    /// </summary>
    public List<int> UnlockWhelps { get { return Infos.UnlockWhelps; } }

    /// <summary>
    /// 图鉴警报
    /// </summary>
    public List<int> WarnningWhelps { get { return Infos.WarnningWhelps; } }

    #region 变量
    //星球列表
    private Dictionary<StarType, StarInfo> StarInfos = new Dictionary<StarType, StarInfo>();
    //幼崽角色信息列表
    private Dictionary<int, RoleInfo> RoleInfos = new Dictionary<int, RoleInfo>(); 
    //Boss角色信息列表
    private Dictionary<StarType, RoleInfo> BossInfos = new Dictionary<StarType, RoleInfo>();
    //便于生成关卡的包含所有幼崽的列表
    private Dictionary<int, List<RoleInfo>> allLevels = new Dictionary<int, List<RoleInfo>>();
    //Boss小奶怪列表
    private Dictionary<StarType, RoleInfo> BossWelpInfos = new Dictionary<StarType, RoleInfo>();
    //用户拥有的角色列表
    private Dictionary<int, SaveRoleInfo> SaveRoles = new Dictionary<int, SaveRoleInfo>();
    //玩家记录
    PlayerInfo Infos;
    //标记是否第一次游玩
    private bool IsFirstPlay = true;

    //加载所用到的包，为了保证包的存活期与此类的声明周期一致
    private List<BundleInfo> bis = new List<BundleInfo>();
    /// <summary>
    /// 编号
    /// </summary>
    private int _inBattle = -1;
    #endregion

    #region 数据表名
    //角色数据加密密钥
    private const string Des3Key = "CHANGEME";
    //数据库中表的列名
    string[] Ordinals = { "OnlyID", "NickName", "Talent", "RoleID", "BombID" };
    //向表中添加一行
    string _insertRole = "insert into {0}({1},{2},{3},{4})values('{5}','{6}','{7}','{8}');";
    //删除制定表指定行
    string _removeRole = "DELETE FROM {0} WHERE {1} = {2};";
    //创建数据表
    string _creatTable = @"CREATE TABLE {0} ({1} INTEGER PRIMARY KEY ASC AUTOINCREMENT UNIQUE NOT NULL, {2} TEXT NOT NULL DEFAULT NickName, {3} TEXT, {4} TEXT NOT NULL DEFAULT (1), {5} TEXT DEFAULT (0) NOT NULL);";
    //添加唯一索引
    string _addIndex = "CREATE UNIQUE INDEX Only ON {0} ({1} ASC);";
    #endregion
    #region 共有属性
    /// <summary>
    /// 关卡概念索引表
    /// </summary>
    public Dictionary<int, List<RoleInfo>> AllLevels { get { return allLevels; } }
    /// <summary>
    /// 幼崽图鉴列表（游戏中实际的存在列表，和按Level组织的列表不同）
    /// </summary>
    public List<RoleInfo> IllustrationsList { get; private set; }

    #endregion
    #region 公有方法
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(Action callback)
    {
        //加载相关集中信息的json，仅在加载时查看，之后不作更改，只读模式
        InitIllustrations();
        //加载存储的一些属性
        InitProperty();

        //加载星球信息
        StarInfoJson starjson = LoadJsonInfo<StarInfoJson>("StarInfoJson");
        // A duplicate star Type in the JSON makes Dictionary.Add in AddStarInfo throw, which
        // aborts Init before the callback runs.
        foreach (StarInfo item in starjson.infos)
        {
            AddStarInfo(item);
            StarCount++;
        }

        // Rebuilt on every Init. It holds every role except Boss roles, so normal whelps and
        // LittleBoss roles are both listed.
        IllustrationsList = new List<RoleInfo>();
        //加载角色信息
        RoleInfoJson roleJson = LoadJsonInfo<RoleInfoJson>("RoleInfoJson");
        foreach (RoleInfo item in roleJson.infos)
        {
            AddRoleInfo(item);
            RoleCount++;

            // MaxLevel becomes the highest Level of any role, bosses included. It starts at 0, so
            // roles with level 0 or below never raise it.
            if (item.Level > MaxLevel)
            {
                MaxLevel = item.Level;
            }

            // Both boss tables use the indexer rather than Add, so when two roles of the same kind
            // share a FromStar, the later one in the JSON replaces the earlier one.
            if (item.CatchType == RoleInfo.RoleCatchType.LittleBoss)
            {
                BossWelpInfos[item.FromStar] = item;
            }

            if (item.CatchType == RoleInfo.RoleCatchType.Boss)
            {
                BossInfos[item.FromStar] = item;
            }
            else
            {
                // A LittleBoss is also caught by the first check, so it ends up in both
                // BossWelpInfos and IllustrationsList.
                IllustrationsList.Add(item);
            }
        }

        //当重新开始游戏（相当于覆盖安装）且实现覆盖沙盒成功时加载初始数据
        if (SaveMgr.GetIntFromLocal("IsFirstPlay") == 0)
        {
            // First-play branch: a new PlayerInfo must exist before AddInitRole runs, because
            // AddInitRole writes unlocked whelps into Infos.
            IsFirstPlay = true;
            Infos = new PlayerInfo();
            // Unlocks the first star of SelectStarPanel2.StarArrange, the same star InitProperty
            // uses as the default LastSelectStar.
            Infos.UnlockStars.Add((int)SelectStarPanel2.StarArrange[0]);
            // Trim sets the balance to exactly 50, replacing any saved amount rather than adding
            // to it.
            MoneyMgr.Instance.Trim(50);
            const int initRoleCount = 1;
            // Creation returns false when the database file already exists. In that case no
            // starting role is inserted here, and the existing rows are read later by
            // LoadSaveRoleFromDB.
            if (!CreatDatadaseAndAddTable(DatabaseFileName.GameDb, DatabaseTableName.SaveRole))
                LogDebug.LogError("数据库创建失败，数据库已经存在，是否发生覆盖安装！");
            else
            {
                LogDebug.Log("初始化数据库，并加入默认角色");
                // Inserts the starting role into the table only. SaveRoles is filled afterwards,
                // when LoadSaveRoleFromDB reads the table.
                AddInitRole(initRoleCount);
            }
            // The flag and PlayerInfo are saved together and flushed, so the next launch takes the
            // else branch and finds a PlayerInfo to load.
            SaveMgr.SaveInt2Local("IsFirstPlay", 1);
            SaveMgr.SaveStringLocal("PlayerInfo", JsonUtility.ToJson(Infos));
            PlayerPrefs.Save();
        }
        else
        {
            IsFirstPlay = false;
            // Depends on the first-play branch having saved PlayerInfo under the same key.
            Infos = JsonUtility.FromJson<PlayerInfo>(SaveMgr.GetStringFromLocal("PlayerInfo"));
        }

        //更新星球所包含的角色信息
        UpdateStarReferences();
        // Must come after InitIllustrations, because loading checks each row's bomb and talent
        // against BombMgr and TalentMgr.
        LoadSaveRoleFromDB(DatabaseFileName.GameDb);

        //排序图鉴
        SortUnlockWelp();

        //玩家的融合逻辑
        CompoundMgr.Instance.Init();

        // Called synchronously at the end. An exception in any earlier step, such as LoadJsonInfo
        // failing to find a file, means it never runs.
        callback();
    }
    /// <summary>
    /// 初次进入游戏或数据库被修改时的初始角色
    /// </summary>
    /// <param name="count"></param>
    void AddInitRole(int count)
    {
        // The table is emptied before seeding, so every existing owned role is replaced. The
        // connection is closed again because AddSaveRoleIntoDb opens its own.
        if (!SQLiteHelper.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb))
            return;
        SQLiteHelper.Instance.ExecuteQuery("delete from SaveRole;");
        SQLiteHelper.Instance.CloseConnection();
        RoleInfo _info = null;
        int _newOnlyId = 0;
        // Seeds role ids 1 through count in order. With count 1, only role 1 is added, and only if
        // it is not a Boss.
        for (int i = 1; i <= count; i++)
        {
            _info = GetRoleInfo(i);
            if (_info.CatchType == RoleInfo.RoleCatchType.Boss) continue;
            var sriToDb = new SaveRoleToDbInfo
            {
                Nickname = _info.Name,
                TalentDatas = Tools.SerializeTalent(TalentMgr.GetRandomTalents(_info)),
                RoleId = _info.ID,
                BombId = (int)BombMgr.GetRandomType()
            };
            // The returned OnlyId is not used here. The new row reaches SaveRoles only when
            // LoadSaveRoleFromDB reads the table.
            AddSaveRoleIntoDb(sriToDb, out _newOnlyId);
            // Unlocks the whelp without adding it to WarnningWhelps, unlike AddSaveRole.
            if (!Infos.UnlockWhelps.Contains(sriToDb.RoleId))
                Infos.UnlockWhelps.Add(sriToDb.RoleId);
        }
    }

    /// <summary>
    /// 存储当前的数据到本地
    /// </summary>
    public void Save()
    {
        // Only Infos is written here. Owned roles are already in the database, since each add or
        // remove writes the table immediately.
        SaveMgr.SaveStringLocal("PlayerInfo", JsonUtility.ToJson(Infos));
        PlayerPrefs.Save();
    }
    /// <summary>
    /// 加载游戏信息的类
    /// </summary>
    /// <param name="jsonName"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T LoadJsonInfo<T>(string jsonName)
    {
        //加载游戏信息的json文件
        BundleInfo bundle;
        // LoadMgr returns the parsed object and, through the out parameter, the bundle it came
        // from (which may be null).
        T jsonObj = MonoSingleton<LoadMgr>.Instance.LoadJson<T>(jsonName, out bundle);

        if (bundle != null)
        {
            // Retaining with this object as owner keeps the bundle alive for as long as the
            // manager exists. OnDestroy releases every bundle in bis.
            bundle.Retain(this);
            bis.Add(bundle);
        }

        // The bundle is retained even when parsing gave null. The exception that follows is what
        // stops Init on a missing or empty file.
        if (jsonObj == null)
        {
            LogDebug.LogError("读取" + jsonName + ".json数据出错，数据为空或没有找到json文件");
            throw (new NullReferenceException("读取" + jsonName + ".json数据出错，数据为空或没有找到json文件"));
        }
        return jsonObj;
    }

    /// <summary>
    /// 更新所有引用
    /// </summary>
    private void UpdateStarReferences()
    {
        //添加每个星球的角色信息
        foreach (var item in RoleInfos.Values)
        {
            // Every role, bosses included, is added to its star. A FromStar with no StarInfo entry
            // makes the indexer throw KeyNotFoundException.
            StarInfos[item.FromStar].AddRole(item);

            //将幼崽信息按关卡的级别分组
            if (item.CatchType == RoleInfo.RoleCatchType.Boss || item.CatchType == RoleInfo.RoleCatchType.LittleBoss)
                continue;
            // Only non-boss roles are grouped by Level. For example, two whelps with Level 3 both
            // end up in allLevels[3], in RoleInfos enumeration order. Running this a second time
            // would append every role again.
            if (!allLevels.ContainsKey(item.Level))
            {
                List<RoleInfo> _levelList = new List<RoleInfo>();
                allLevels.Add(item.Level, _levelList);
            }
            allLevels[item.Level].Add(item);
        }
    }
    /// <summary>
    /// 添加星球信息
    /// </summary>
    /// <param name="info"></param>
    private void AddStarInfo(StarInfo info)
    {
        if (info == null)
        {
            LogDebug.Log("添加星球信息失败，传入的星球为空");
            return;
        }

        // Keyed by star Type, so duplicates throw here instead of replacing the earlier entry.
        StarInfos.Add(info.Type, info);
    }
    /// <summary>
    /// 添加角色信息
    /// </summary>
    /// <param name="info"></param>
    private void AddRoleInfo(RoleInfo info)
    {
        if (info == null)
        {
            LogDebug.Log("添加角色信息失败，传入的角色为空");
            return;
        }

        // Keyed by role ID. A repeated ID throws, and GetRoleInfo relies on IDs being unique.
        RoleInfos.Add(info.ID, info);
    }

    /// <summary>
    /// 根据星球类型获得星球信息
    /// </summary>
    /// <returns></returns>
    public StarInfo GetStarInfo(StarType type)
    {
        // A null result from TryGet is treated as not found: it is logged and null is returned to
        // the caller.
        var val = StarInfos.TryGet(type);
        if (val == null)
        {
            LogDebug.Log("获取星球信息失败，传入的星球类型： " + type + " 可能不在InfoMgr.Instance.StarInfos中");
            return null;
        }
        return val;
    }
    /// <summary>
    /// 根据ID获得角色信息
    /// </summary>
    /// <returns></returns>
    public RoleInfo GetRoleInfo(int id)
    {
        var val = RoleInfos.TryGet(id);
        if (val == null)
        {
            LogDebug.Log("获取角色信息失败，传入的角色id： " + id + " 可能不在InfoMgr.Instance.RoleInfos中");
            return null;
        }
        return val;
    }
    /// <summary>
    /// 以当前的数组形式获得当前所有幼崽的基本信息
    /// </summary>
    /// <returns></returns>
    public RoleInfo[] GetAllRoleInfos()
    {
        RoleInfo[] _info = new RoleInfo[RoleInfos.Values.Count];
        RoleInfos.Values.CopyTo(_info, 0);
        return _info;
    }
    /// <summary>
    /// 以当前的数组形式获取指定星球的幼崽
    /// </summary>
    /// <param name="star"></param>
    /// <returns></returns>
    public RoleInfo[] GetAllRoleInfosFromStar(StarType star)
    {
        // Entries follow the order of the star's WhelpID list. An id missing from RoleInfos gives
        // a null element instead of being skipped.
        var starInfo = GetStarInfo(star);
        RoleInfo[] _info = new RoleInfo[starInfo.WhelpID.Count];
        for (int i = 0; i < _info.Length; i++)
        {
            _info[i] = GetRoleInfo(starInfo.WhelpID[i]);
        }
        return _info;
    }
    /// <summary>
    /// 获取指定等级的角色列表
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool GetRolesFormLevel(int level, out List<RoleInfo> roles)
    {
        // Returns false with roles set to null when no non-boss role has that level, for example a
        // level that only a Boss uses.
        return allLevels.TryGetValue(level, out roles);
    }

    /// <summary>
    /// 根据星球类型获得Boss信息
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public RoleInfo GetBossInfo(StarType star)
    {
        // Unlike GetStarInfo, this lookup logs nothing when the star has no boss.
        return BossInfos.TryGet(star);
    }
    /// <summary>
    /// 获得Boss战中Boss创造的小怪的信息
    /// </summary>
    /// <returns></returns>
    public RoleInfo GetBossWelpInfo(StarType star)
    {
        return BossWelpInfos.TryGet(star);
    }
    /// <summary>
    /// Returns a new array on each call, so later adds or removes do not change it, but its
    /// elements are the same objects held in SaveRoles.
    /// </summary>
    public SaveRoleInfo[] GetAllSaveRoles()
    {
        return SaveRoles.Values.ToArray();
    }
    public SaveRoleInfo GetSaveRoleFromOnlyId(int onlyId)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown id, including -1.
        return SaveRoles[onlyId];
    }

    /// <summary>
    /// 添加玩家拥有的角色信息
    /// </summary>
    /// <param name="info"></param>
    /// <param name="newRole"></param>
    /// <returns></returns>
    public bool AddSaveRole(SaveRoleToDbInfo info, out SaveRoleInfo newRole)
    {
        // The database insert comes first. newRole stays null and the method returns false if the
        // connection cannot be opened.
        newRole = null;
        int newId;
        if (AddSaveRoleIntoDb(info, out newId))
        {
            newRole = new SaveRoleInfo();
            // The in-memory role is built from the values passed in, not read back from the table,
            // using the OnlyID assigned by the insert.
            newRole.InitRoleFromDb(newId, info.Nickname, info.TalentDatas, info.RoleId, info.BombId);
            SaveRoles.Add(newRole.OnlyId, newRole);
            // The first time a role id is owned, it is both unlocked and flagged in
            // WarnningWhelps. Later copies change neither list. Both changes are saved only by
            // Save.
            if(!Infos.UnlockWhelps.Contains(newRole.Info.ID))
            {
                Infos.UnlockWhelps.Add(newRole.Info.ID);
                Infos.WarnningWhelps.Add(newRole.Info.ID);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 添加玩家拥有的角色信息
    /// </summary>
    /// <param name="info"></param>
    /// <param name="newRole"></param>
    /// <returns></returns>
    public bool AddSaveRole(SaveRoleToDbInfo info)
    {
        SaveRoleInfo newRole;
        // Overload for callers that only need to know whether the insert succeeded.
        return AddSaveRole(info, out newRole);
    }
    /// <summary>
    /// 根据指定的Only移除玩家拥有的角色信息
    /// </summary>
    /// <param name="onlyId"></param>
    /// <returns></returns>
    public bool RemoveSaveRole(int onlyId)
    {
        // The role is removed from memory only after the delete was issued. If InBattle pointed to
        // it, the next read of InBattle resets it to -1.
        if (RemoveSaveRoleFromDb(onlyId))
        {
            SaveRoles.Remove(onlyId);
            return true;
        }
        return false;
    }
    /// <summary>
    /// 根据指定的幼崽信息移除玩家拥有的角色信息
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public bool RemoveSaveRole(SaveRoleInfo role)
    {
        // Reads role.OnlyId, so a null role throws before any database work.
        return RemoveSaveRole(role.OnlyId);
    }
    /// <summary>
    /// 以数组形式获取玩家拥有的每个角色的OnlyID
    /// </summary>
    /// <returns></returns>
    public int[] GetAllSaveRoleOnlyId()
    {
        // The order follows dictionary enumeration, not OnlyId order.
        int[] res = new int[SaveRoles.Count];
        SaveRoles.Keys.CopyTo(res, 0);
        return res;
    }
    /// <summary>
    /// 排序图鉴列表
    /// </summary>
    public void SortUnlockWelp()
    {
        //当前关卡中的图鉴排序
        IllustrationsList.Sort();
    }
    #endregion
    #region 初始化
    /// <summary>
    /// 从本地加载记录的属性
    /// </summary>
    void InitProperty()
    {
        // Without a stored key, the battle role defaults to -1, meaning none. The field is set
        // directly because the setter's ownership check cannot pass yet: SaveRoles is still empty
        // at this point.
        if (PlayerPrefs.HasKey("InBattle"))
            _inBattle = SaveMgr.GetIntFromLocal("InBattle");
        else
            _inBattle = -1;
        // A saved star name is parsed back to StarType. Otherwise the first star of
        // SelectStarPanel2.StarArrange is used, the same star first play unlocks.
        if (PlayerPrefs.HasKey("LastSelectStar"))
            _lastSelectStar = SaveMgr.GetStringFromLocal("LastSelectStar").EnumParse<StarType>();
        else
            _lastSelectStar = SelectStarPanel2.StarArrange[0];
    }
    #endregion

    #region 加载工作
    /// <summary>
    /// 初始化两个大类文件
    /// </summary>
    public void InitIllustrations()
    {
        // Must run before any role is seeded or loaded, because AddInitRole and LoadSaveRoleFromDB
        // call into TalentMgr and BombMgr.
        IllustrationsJson jsonObj = LoadJsonInfo<IllustrationsJson>("IllustrationsJson");
        TalentMgr.Init(jsonObj.Tinfos);
        BombMgr.Init(jsonObj.Binfos);
    }

    //从数据库中读取用户拥有的角色信息
    private void LoadSaveRoleFromDB(string databaseName)
    {
        //检查是否存在数据库，不存在则初始化一个数据库
        if (!File.Exists(Application.persistentDataPath + "/" + databaseName))
        {
            // Covers a launch where the first-play flag is already set but the database file is
            // missing: the table is recreated and one starting role is seeded before reading.
            CreatDatadaseAndAddTable(databaseName, DatabaseTableName.SaveRole);
            AddInitRole(1);
        }

        //加载数据库
        if (!SQLiteHelper.Instance.SetCurrentDatabaseConnection(databaseName)) return;
        //获得表信息
        System.Data.IDataReader reader = SQLiteHelper.Instance.ReadFullTable("SaveRole");
        // Problem rows are only collected while the reader is open. Their rewrites run after the
        // loop.
        SaveRoleInfo _info = null;
        //创建新的SaveRoleInfo
        List<int> nobomb = new List<int>();
        List<int> notalent = new List<int>();
        while (reader.Read())
        {
            _info = new SaveRoleInfo();
            // Columns are looked up by name through Ordinals, so the order of columns in the table
            // does not matter.
            int _onlyID = reader.GetInt32(reader.GetOrdinal(Ordinals[0]));
            // Values written with ConvertO4T are read back with ConvertT4O, both using Des3Key.
            string _nickname = reader.GetString(reader.GetOrdinal(Ordinals[1])).ConvertT4O(Des3Key);
            string _talentDatas = reader.GetString(reader.GetOrdinal(Ordinals[2])).ConvertT4O(Des3Key);
            // int.Parse throws FormatException if the converted text is not a number, which stops
            // the load partway.
            int _roleId = int.Parse(reader.GetString(reader.GetOrdinal(Ordinals[3])).ConvertT4O(Des3Key));
            int _bobId = int.Parse(reader.GetString(reader.GetOrdinal(Ordinals[4])).ConvertT4O(Des3Key));

            // The numeric bomb id is turned into BombType by parsing its text form.
            BombType type = _bobId.ToString().EnumParse<BombType>();
            // A bomb that BombMgr does not know is replaced by a random one, and the row is marked
            // so the new value is written back.
            if (!BombMgr.HaveBomb(type))
            {
                _bobId = (int)BombMgr.GetRandomType();
                nobomb.Add(_onlyID);
            }
                

            // HaveTalent returns the talent string to keep through its out parameter. When it
            // returns false, the row is marked for a Talent rewrite.
            if(!TalentMgr.HaveTalent(_talentDatas, out _talentDatas))
                notalent.Add(_onlyID);

            // The role object gets the corrected bomb and talent values, so memory matches what
            // the rewrites below store.
            _info.InitRoleFromDb(_onlyID, _nickname, _talentDatas, _roleId, _bobId);

            //存储SaveRole对象
            SaveRoles.Add(_info.OnlyId, _info);
        }
        // Rewrites go through ExecuteUpdateSaveRoleIntoDb on the connection that is still open.
        // Index 4 is BombID in Ordinals.
        foreach(int onlyId in nobomb)
        {
            ExecuteUpdateSaveRoleIntoDb(SaveRoles[onlyId], new int[] { 4 });
        }
        // Index 2 is Talent in Ordinals.
        foreach (int onlyId in notalent)
        {
            ExecuteUpdateSaveRoleIntoDb(SaveRoles[onlyId], new int[] { 2 });
        }

        // The connection is closed only after both rewrite passes have run.
        SQLiteHelper.Instance.CloseConnection();
    }
    /// <summary>
    /// 添加一个角色到数据库
    /// </summary>
    /// <param name="dbInfo"></param>
    /// <param name="onlyId"></param>
    /// <returns></returns>
    private bool AddSaveRoleIntoDb(SaveRoleToDbInfo dbInfo, out int onlyId)
    {
        // Set to -1 first, so a failed connection leaves the caller with -1.
        onlyId = -1;

        // The only path that returns false is a connection that cannot be opened.
        if (!SQLiteHelper.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb)) return false;
        // OnlyID is left out of the insert so AUTOINCREMENT assigns it. The other four values are
        // each converted with ConvertO4T and wrapped in quotes by the template.
        SQLiteHelper.Instance.ExecuteQuery(string.Format(_insertRole, DatabaseTableName.SaveRole,
            Ordinals[1], Ordinals[2], Ordinals[3], Ordinals[4], dbInfo.Nickname.ConvertO4T(Des3Key),
            dbInfo.TalentDatas.ConvertO4T(Des3Key), dbInfo.RoleId.ToString().ConvertO4T(Des3Key), dbInfo.BombId.ToString().ConvertO4T(Des3Key)));

        //获取刚插入的数据的主键OnlyID
        System.Data.IDataReader reader = SQLiteHelper.Instance.ExecuteQuery("select last_insert_rowid() from SaveRole");
        // last_insert_rowid() on the same connection gives the OnlyID of the row just inserted.
        if (reader.Read())
            onlyId = reader.GetInt32(0);

        SQLiteHelper.Instance.CloseConnection();

        // Returns true whenever the connection opened.
        return true;
    }
    /// <summary>
    /// Opens and closes its own connection around the shared writer, for callers that have no
    /// connection open.
    /// </summary>
    private bool UpdateSaveRoleIntoDb(SaveRoleInfo info, int[] ordinals)
    {
        if (!SQLiteHelper.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb)) return false;
        ExecuteUpdateSaveRoleIntoDb(info, ordinals);
        SQLiteHelper.Instance.CloseConnection();
        return true;
    }
    /// <summary>
    /// Assumes a connection is already open. The callers here either opened it themselves or run
    /// inside LoadSaveRoleFromDB's connection.
    /// </summary>
    private void ExecuteUpdateSaveRoleIntoDb(SaveRoleInfo info, int[] ordinals)
    {
        //列名
        string[] keys = new string[ordinals.Length];
        //数据
        string[] values = new string[ordinals.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            // Each entry of ordinals is an index into Ordinals. For example, {4} gives keys
            // ["BombID"] and a values entry of the converted bomb id wrapped in single quotes.
            keys[i] = Ordinals[ordinals[i]];
            values[i] = "'";
            switch (keys[i])
            {
                case "NickName": values[i] += info.Nickname.ConvertO4T(Des3Key); break;
                // Talents are serialized with Tools.SerializeTalent before conversion, the same
                // form AddInitRole stores on insert.
                case "Talent": values[i] += Tools.SerializeTalent(info.TalentDatas).ConvertO4T(Des3Key); break;
                case "RoleID": values[i] += info.RoleId.ToString().ConvertO4T(Des3Key); break;
                // The bomb is stored as its numeric enum value in text form, which
                // LoadSaveRoleFromDB parses back with EnumParse.
                case "BombID": values[i] += ((int)info.Bomb).ToString().ConvertO4T(Des3Key); break;
                default: break;
            }
            values[i] += "'";
        }

        //写入数据库
        SQLiteHelper.Instance.UpdateValues(DatabaseTableName.SaveRole, keys, values, Ordinals[0], "=", info.OnlyId.ToString());
    }
    /// <summary>
    /// 从数据库中移除指定记录
    /// </summary>
    /// <param name="onlyId"></param>
    /// <returns></returns>
    private bool RemoveSaveRoleFromDb(int onlyId)
    {
        if (!SQLiteHelper.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb)) return false;
        // onlyId is inserted unquoted as an integer. Returning true only means the statement was
        // issued, not that a row matched.
        SQLiteHelper.Instance.ExecuteQuery(string.Format(_removeRole, DatabaseTableName.SaveRole, Ordinals[0], onlyId));
        SQLiteHelper.Instance.CloseConnection();
        return true;
    }

    /// <summary>
    /// 创建数据库和表
    /// </summary>
    /// <param name="dbName"></param>
    /// <param name="tableName"></param>
    private bool CreatDatadaseAndAddTable(string databaseName, string tableName)
    {
        //当存在这个数据库时创建失败
        if (File.Exists(Application.persistentDataPath + "/" + databaseName)) return false;

        //在加载数据库时如果有文件失败则写入一个文件
        if (!SQLiteHelper.Instance.SetCurrentDatabaseConnection(databaseName)) return false;

        //创建数据表
        SQLiteHelper.Instance.ExecuteQuery(string.Format(_creatTable,
            tableName, Ordinals[0], Ordinals[1], Ordinals[2], Ordinals[3], Ordinals[4]));
        //添加唯一键约束
        SQLiteHelper.Instance.ExecuteQuery(string.Format(_addIndex, tableName, Ordinals[0]));
        //关闭数据库
        SQLiteHelper.Instance.CloseConnection();
        // The table is created with OnlyID as an autoincrement primary key and a unique index
        // named Only on that column. True means both statements were issued on a file that did not
        // exist before.
        return true;
    }


    #endregion

    #region 销毁
    public void OnDestroy()
    {
        // Releases each bundle retained in LoadJsonInfo, using this object as the owner.
        foreach (var item in bis)
        {
            item.UnRetain(this);
        }
        // Clearing the list means a second call releases nothing again.
        bis.Clear();
    }
    #endregion
}
