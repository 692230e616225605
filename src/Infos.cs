/*
 * Holds the data records read from JSON through Unity's serialization callbacks, plus the rules
 * for combining two roles into a higher level. Most records keep raw numeric fields and derive
 * enum, colour, visibility or per-level values from them in OnAfterDeserialize, keeping the
 * derived fields out of serialization. OnBeforeSerialize does nothing, so changes made to derived
 * fields are not written back. SaveRoleInfo pairs a saved role with its RoleInfo. CompoundMgr
 * groups every RoleInfo by level to decide the level, the chance and the resulting role when two
 * saved roles are combined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Model;
using VelroVia;

[Serializable]
public class BombInfo : ISerializationCallbackReceiver
{
    [NonSerialized]
    public BombType Type;
    [NonSerialized]
    public Color BombColor = Color.white;
    [NonSerialized]
    public bool IsHide;
    public string Color_B;
    public int ID_B;
    public string Name_B;
    public string Introduce_B;
    [SerializeField]
    private int Type_B;
    [SerializeField]
    private int IsHideNum_B;
        
    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        // Type comes from the decimal text of Type_B. IsHide is true when IsHideNum_B is 0, so 0
        // marks a hidden entry.
        Type = Type_B.ToString().EnumParse<BombType>();
        IsHide = IsHideNum_B == 0;
        // If Color_B is not a valid HTML color string, BombColor keeps the white default.
        Color color;
        if (ColorUtility.TryParseHtmlString(Color_B, out color))
            BombColor = color;
    }
}

[Serializable]
public class IllustrationsJson : ISerializationCallbackReceiver
{
    public string Key;
    public List<BombInfo> Binfos = new List<BombInfo>();
    public List<TalentInfo> Tinfos = new List<TalentInfo>();

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        // Drops bombs and talents whose IsHide flag is set, so after this callback both lists hold
        // only visible entries.
        var listB = new List<BombInfo>();
        foreach (BombInfo info in this.Binfos)
        {
            if (!info.IsHide)
            {
                listB.Add(info);
            }
        }
        this.Binfos = listB;

        var listT = new List<TalentInfo>();
        foreach (TalentInfo info in this.Tinfos)
        {
            if (!info.IsHide)
            {
                listT.Add(info);
            }
        }
        this.Tinfos = listT;
    }
}

[Serializable]
public class CollisionInfo
{
    public int index;
    public CollisionType collisionType;
    public float radius;
    public Vector2 size;
    public Vector2 offset;
    public CapsuleDirection2D direction;
    public Vector2[] points;
}

[Serializable]
public class CollisionOtherInfo
{
    public Vector3 shadePos;
    public Vector3 shadeScale;
}

[Serializable]
public class CollisionInfoList
{
    public List<CollisionInfo> list = new List<CollisionInfo>();
}

[Serializable]
public class CollisionInfoJson
{
    /// <summary>
    /// Three parallel lists: the same index in names, infos and otherInfos belongs to one skeleton
    /// name, so the three must always change together.
    /// </summary>
    public List<string> names = new List<string>();
    public List<CollisionInfoList> infos = new List<CollisionInfoList>();
    public List<CollisionOtherInfo> otherInfos = new List<CollisionOtherInfo>();

    /// <summary>
    /// Replaces the entry in place when the name already exists; otherwise it appends to all three
    /// lists, keeping their indices aligned.
    /// </summary>
    public void TryAdd(string skename, CollisionInfoList list, CollisionOtherInfo oInfo)
    {
        if (names.Contains(skename))
        {
            var index = names.IndexOf(skename);
            infos[index] = list;
            otherInfos[index] = oInfo;
            UnityEngine.Debug.Log("修改----> " + skename);
        }
        else
        {
            names.Add(skename);
            infos.Add(list);
            otherInfos.Add(oInfo);
            UnityEngine.Debug.Log("新增----> " + skename);
        }
    }
}

[Serializable]
public class PlayerInfo
{
    public List<StarType> WaitForUnLockStar = new List<StarType>();
    public List<int> UnlockStars = new List<int>();
    public List<int> UnlockWhelps = new List<int>();
    public List<int> WarnningWhelps = new List<int>();
    public PlayerInfo()
    {
    }
}

[Serializable]
public class RoleInfo : ISerializationCallbackReceiver,IComparable
{
    [NonSerialized]
    public StarType FromStar;
    [NonSerialized]
    public RoleCatchType CatchType;
    [NonSerialized]
    public RoleState State;

    public int ID;
    public int HP;
    public int Attack;
    public string Name;
    public int Level;
    public int CatchTypeId;
    public string Introduce;
    public int StarType;
    public string SkeletonDataAssetName;
    public string Skin;

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        // FromStar and CatchType are parsed from the decimal text of their integer fields; State
        // is never set from data.
        FromStar = (StarType)Enum.Parse(typeof(StarType), StarType.ToString());
        CatchType = (RoleCatchType)Enum.Parse(typeof(RoleCatchType), CatchTypeId.ToString());
    }

    /// <summary>
    /// Orders ascending by Level, then by HP. A null or non-RoleInfo argument logs an error and
    /// sorts this instance after it.
    /// </summary>
    public int CompareTo(object obj)
    {
        RoleInfo other = obj as RoleInfo;
        if (other == null)
        {
            LogDebug.LogError("比较RoleInfo出现错误，传入为空！");
            return 1;
        }
        if (this.Level > other.Level)
        {
            return 1;
        }
        else if (this.Level < other.Level)
        {
            return -1;
        }
        if (this.HP > other.HP)
        {
            return 1;
        }
        else if (this.HP < other.HP)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    public enum RoleCatchType
    {
        Wild = 0, 
        Compound = 1, 
        LittleBoss = 2, 
        Boss = 3, 
        Humanoid = 4, 
    }

    public enum RoleState
    {
        NonCatch = 0, 
        Catched = 1, 
        InContingents = 2, 
        InBattle = 3, 
        Crytialing = 4, 
        InCareCenter = 5, 
    }
}

[Serializable]
public class TalentData
{
    [SerializeField]
    public TalentType Talents;
    public int Levels = 1;

    /// <summary>
    /// The parameterless constructor is private, so code outside the class can only build instances
    /// through the constructor that checks the level.
    /// </summary>
    private TalentData()
    {
    }

    public TalentData(TalentType talent, int lv)
    {
        this.Talents = talent;
        // Levels below 1 become 1; for example, new TalentData(t, 0) has Levels 1.
        if (lv < 1)
        {
            lv = 1;
        }
        this.Levels = lv;
    }

    #region 比较

    /// <summary>
    /// Two nulls compare equal and a null against an instance unequal, so Equals(null) is false.
    /// </summary>
    public static bool operator == (TalentData left, TalentData right)
    {
        if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
        {
            return ReferenceEquals(left, right);
        }
        try
        {
            if (left.Talents != right.Talents)
            {
                return false;
            }
            if (left.Levels != right.Levels)
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            return false;
        }
        return true;
    }

    public static bool operator != (TalentData left, TalentData right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        return this == (TalentData)obj;
    }

    /// <summary>
    /// From the talent and its level, so two instances that are equal under == hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        // For example, a talent value of 2 at level 3 gives 794 ^ 3, which is 793.
        return (int)Talents * 397 ^ Levels;
    }

    #endregion

}

[Serializable]
public class RoleInfoJson
{
    public string Key;
    public List<RoleInfo> infos = new List<RoleInfo>();
}


public class SaveRoleInfo : IComparable<SaveRoleInfo>
{
    /// <summary>
    /// Set by InitRoleFromDb so that a second call leaves the first load unchanged. InitRole
    /// neither checks nor sets it.
    /// </summary>
    private bool _IsInit = false;
    public int OnlyId
    {
        get;
        private set;
    }

    public int RoleId
    {
        get;
        private set;
    }
    public int HP
    {
        get;
        private set;
    }
    public int ATK
    {
        get;
        private set;
    }
    public int Level
    {
        get;
        private set;
    }
    public string Nickname
    {
        get;
        private set;
    }

    public TalentData[] TalentDatas
    {
        get;
        private set;
    }

    public RoleInfo Info
    {
        get;
        private set;
    }

    public BombType Bomb
    {
        get;
        private set;
    }

    /// <summary>
    /// Loads a saved role. An empty talent string gives null TalentDatas. HP, ATK and Level are
    /// copied from the RoleInfo looked up by roleId rather than stored per save.
    /// </summary>
    public void InitRoleFromDb(int onlyId, string nickName, string talent, int roleId, int bombId)
    {
        if (_IsInit) return;
        this.OnlyId = onlyId;
        this.Nickname = nickName;
        if (talent == string.Empty)
        {
            this.TalentDatas = null;
        }
        else
        {
            this.TalentDatas = talent.DeserializeTalent();
        }
        this.RoleId = roleId;
        this.Info = MonoSingleton<InfoMgr>.Instance.GetRoleInfo(roleId);
        this.Bomb = bombId.ToString().EnumParse<BombType>();
        this.HP = this.Info.HP;
        this.ATK = this.Info.Attack;
        this.Level = this.Info.Level;
        _IsInit = true;
    }

    /// <summary>
    /// Builds a role straight from a RoleInfo. OnlyId and Bomb keep their defaults, and the
    /// nickname is taken from the role's name.
    /// </summary>
    public void InitRole(RoleInfo info, TalentData[] talentDatas)
    {
        this.Nickname = info.Name;
        this.RoleId = info.ID;
        this.HP = info.HP;
        this.ATK = info.Attack;
        this.Level = info.Level;
        this.TalentDatas = talentDatas;
        this.Info = info;
    }

    #region SaveRoleInfo consist

    /// <summary>
    /// Sorts strongest first: a higher Level, then a higher HP, comes earlier. A null other is
    /// placed after this instance. This is the reverse of RoleInfo's order.
    /// </summary>
    public int CompareTo(SaveRoleInfo other)
    {
        if (other == null)
        {
            return -1;
        }
        if (this.Level > other.Level)
        {
            return -1;
        }
        else if (this.Level < other.Level)
        {
            return 1;
        }
        if (this.HP > other.HP)
        {
            return -1;
        }
        else if (this.HP < other.HP)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    #endregion
}

[Serializable]
public class StarInfo : ISerializationCallbackReceiver
{
    [NonSerialized]
    public StarType Type;
    [NonSerialized]
    public List<int> WhelpID = new List<int>();
    [NonSerialized]
    public List<int> CandyID = new List<int>();
    [NonSerialized]
    public List<int> UnlockWhelpID = new List<int>();
    [NonSerialized]
    public List<int> WildWhelpID = new List<int>();
    [NonSerialized]
    public List<int> CompoundWhelpID = new List<int>();
    [NonSerialized]
    public int BossWhelpID = -1;
    [NonSerialized]
    public int BossID = -1;
    [NonSerialized]
    public List<int> Levels = new List<int>();

    public int Key;
    public string StarName;
    public string StarIntroduce;
    public int EnemyNum;
    public int AwardMoney;

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        // Type is parsed from the decimal text of Key.
        this.Type = (StarType)Enum.Parse(typeof(StarType), Key.ToString());
    }

    /// <summary>
    /// Files a role under this star by catch type. Wild, compound and little-boss roles join
    /// WhelpID, and a little boss replaces any earlier BossWhelpID. A boss sets only BossID, and a
    /// humanoid touches only Levels and UnlockWhelpID. UnlockWhelpID reflects InfoMgr's unlocked
    /// list at the time of the call.
    /// </summary>
    public void AddRole(RoleInfo role)
    {
        switch (role.CatchType)
        {
            case RoleInfo.RoleCatchType.Wild:
                WildWhelpID.Add(role.ID);
                WhelpID.Add(role.ID);
                break;
            case RoleInfo.RoleCatchType.Compound:
                CompoundWhelpID.Add(role.ID);
                WhelpID.Add(role.ID);
                break;
            case RoleInfo.RoleCatchType.LittleBoss:
                BossWhelpID = role.ID;
                WhelpID.Add(role.ID);
                break;
            case RoleInfo.RoleCatchType.Boss:
                BossID = role.ID;
                break;
            case RoleInfo.RoleCatchType.Humanoid:
                break;
            default:
                break;
        }
        Levels.TryAdd(role.Level);
        if(MonoSingleton<InfoMgr>.Instance.UnlockWhelps.Contains(role.ID))UnlockWhelpID.Add(role.ID);
    }
}

[Serializable]
public class StarInfoJson
{
    public string Key;
    public List<StarInfo> infos = new List<StarInfo>();
}

[Serializable]
public class TalentInfo : ISerializationCallbackReceiver
{
    [NonSerialized]
    public TalentType Type;
    [NonSerialized]
    public bool IsHide;
    public int ID_T;
    public string Name_T;
    public string Introduce_T;
    public string HeadStr_T;
    public int MaxLv;
    [SerializeField]
    private int Type_T;
    [SerializeField]
    private int OriginalValue;
    [SerializeField]
    private int IncreaseValue;
    [SerializeField]
    private int IsHideNum_T;

    private int[] AblityFromLv;

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        Type = Type_T.ToString().EnumParse<TalentType>();
        // One value per level from 1 to MaxLv, rising by IncreaseValue each level. For example,
        // OriginalValue 10, IncreaseValue 5 and MaxLv 3 give 10, 15, 20.
        AblityFromLv = new int[MaxLv];
        for (int i = 0; i < AblityFromLv.Length; i++)
        {
            AblityFromLv[i] = OriginalValue + (i * IncreaseValue);
        }
        IsHide = IsHideNum_T == 0;
    }

    public int GetAblityFromLv(int lv)
    {
        // Out-of-range levels are clamped, so with the values above, level 0 reads 10 and level 7
        // reads 20.
        lv = Mathf.Clamp(lv, 1, MaxLv);
        return AblityFromLv[lv - 1];
    }
}

/// <summary>
/// 合成管理器
/// </summary>
public class CompoundMgr : Singleton<CompoundMgr>
{
    /// <summary>
    /// Non-humanoid roles grouped by level; this is the pool a combine draws an ordinary result
    /// from.
    /// </summary>
    Dictionary<int, List<RoleInfo>> AllLv = new Dictionary<int, List<RoleInfo>>();
    /// <summary>
    /// Holds at most one humanoid per level; a second humanoid at the same level makes Add throw.
    /// </summary>
    Dictionary<int, RoleInfo> HumanoidWhelp = new Dictionary<int, RoleInfo>();
    Dictionary<int, float> HumanoidWhelpProbability = new Dictionary<int, float>();

    private CompoundMgr()
    {
    }

    /// <summary>
    /// Needs InfoMgr's levels already loaded, and runs once, since a second call would throw on the
    /// repeated dictionary keys.
    /// </summary>
    public void Init()
    {
        foreach (var item in MonoSingleton<InfoMgr>.Instance.AllLevels.Keys)
        {
            AllLv.Add(item, new List<RoleInfo>());
        }
        foreach (var roles in MonoSingleton<InfoMgr>.Instance.AllLevels.Values)
        {
            foreach (var role in roles)
            {
                if (role.CatchType == RoleInfo.RoleCatchType.Humanoid)
                {
                    HumanoidWhelp.Add(role.Level, role);
                }
                else
                {
                    AllLv[role.Level].Add(role);
                }
            }
        }
        var hRate = 1f;
        var wRate = 1f;
        foreach (var item in HumanoidWhelp.Keys)
        {
            // With both rates at 1, the humanoid chance at a level is 1/(n+1) for n ordinary roles
            // there; for example, 3 ordinary roles give 0.25.
            HumanoidWhelpProbability.Add(item, hRate / (AllLv[item].Count * wRate + hRate));
        }
    }
    /// <summary>
    /// 合成两个崽崽，返回是否成功，同时把结果生成的信息传出到参数res中
    /// </summary>
    public bool Compound(SaveRoleInfo role1, SaveRoleInfo role2, out RoleInfo res)
    {
        int level;
        float probability;
        return Compound(role1, role2, out level, out probability, out res);
    }
    /// <summary>
    /// 合成两个崽崽，返回是否成功，同时把结果生成的信息传出到参数res中
    /// </summary>
    /// <param name="tarLv">将会合成的等级</param>
    /// <param name="probability">合成的概率</param>
    public bool Compound(SaveRoleInfo role1, SaveRoleInfo role2, out int tarLv, out float probability, out RoleInfo res)
    {
        res = null;
        tarLv = 0;
        probability = 0;
        if (role1 == null || role2 == null)
        {
            LogDebug.LogErrorFormat("合成错误，传入的Role1: {0},Role2: {1} 有误", role1, role2);
            return false;
        }
        // On a failed roll, tarLv is reset to 0, so callers see 0 rather than the level that was
        // attempted. probability still holds the chance that was used.
        GetProbabilitys(role1.Level, role2.Level, out tarLv, out probability);
        var random = Tools.GetRandom();
        if (random >= probability)
        {
            tarLv = 0;
        }
        if (tarLv == 0)
        {
            res = null;
            return false;
        }
        // A level that has a humanoid first rolls the humanoid's own chance, then falls back to a
        // random ordinary role of that level.
        if (HumanoidWhelpProbability.ContainsKey(tarLv)) //存在人形
        {
            if (Tools.GetRandom() < HumanoidWhelpProbability[tarLv])
            {
                res = HumanoidWhelp[tarLv];
                return true;
            }
        }
        res = AllLv[tarLv][UnityEngine.Random.Range(0, AllLv[tarLv].Count)];
        return true;
    }
    /// <summary>
    /// 计算概率与合成结果
    /// </summary>
    public bool GetProbabilitys(int lv1, int lv2, out int tarLv, out float probability)
    {
        // Equal levels try to move up one. The chance is 0.9 at level 1 and falls by 0.16 per
        // level, so level 3 gives 0.58, reaching 0.1 at level 6. It stays at 0.1 above that
        // because Mathf.Lerp clamps its factor. At the top level the result is the same level at
        // chance 1.
        if (lv1 == lv2)
        {
            if (MonoSingleton<InfoMgr>.Instance.AllLevels.ContainsKey(lv1 + 1))
            {
                var probab = Mathf.Lerp(0.9f, 0.1f, (lv1 - 1) / 5f);
                probab = Mathf.Clamp(probab, 0f, 1f);
                probability = probab;
                tarLv = lv1 + 1;
                return true;
            }
            else
            {
                tarLv = lv1;
                probability = 1f;
                return true;
            }
        }
        else
        {
            // Different levels give one below the higher level, never less than 1. For example,
            // levels 5 and 3 give level 4 at chance 1.
            var max = lv1 > lv2 ? lv1 : lv2;
            max = Mathf.Clamp(max - 1, 1, 99);
            tarLv = max;
            probability = 1f;
            return true;
        }
    }
    /// <summary>
    /// 测试合成效率
    /// </summary>
    /// <param name="time">次数</param>
    public bool TestCompound(int time, int lv1 = 1, int lv2 = 1)
    {
        // Combines the first role of each given level repeatedly, with talents left null, and logs
        // how many combines succeeded and how many of those gave a humanoid.
        List<RoleInfo> list;
        SaveRoleInfo r1 = new SaveRoleInfo();
        MonoSingleton<InfoMgr>.Instance.GetRolesFormLevel(lv1, out list);
        r1.InitRole(list[0], null);
        SaveRoleInfo r2 = new SaveRoleInfo();
        MonoSingleton<InfoMgr>.Instance.GetRolesFormLevel(lv2, out list);
        r2.InitRole(list[0], null);
        RoleInfo res;
        int succ = 0;
        int hum = 0;
        for (int i = 0; i < time; i++)
        {
            if (Singleton<CompoundMgr>.Instance.Compound(r1, r2, out res))
            {
                succ++;
                if (res.CatchType == RoleInfo.RoleCatchType.Humanoid)
                {
                    hum++;
                }
            }
        }
        LogDebug.Log(time + "次合成结果： 成功： " + succ + " 人形： " + hum);
        return true;
    }
}
