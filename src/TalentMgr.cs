/*
 * Static talent registry. Init indexes TalentInfo rows by type and records the type list and star
 * order, which the random generators draw from. ChangeTalent installs a role's talents into
 * Talents and TalentData, removes the old set from every registered ITalent, applies the new set
 * and raises OnChangeTalent. TalentInfos turns GetTalentInfo lookups into per-talent values,
 * scaling percentages by 0.01. Types and Talents stay null until Init runs.
 */
using VelroVia;
using System.Collections.Generic;
using UnityEngine;
using Model;
/// <summary>
/// 天赋管理类
/// </summary>
public static class TalentMgr
{
    /// <summary>
    /// 全部天赋类型
    /// </summary>
    public static List<TalentType> Types;
    /// <summary>
    /// 全部天赋信息
    /// </summary>
    public static TalentInfos Infos = new TalentInfos();
    /// <summary>
    /// 天赋改变事件
    /// </summary>
    public static event OnChangeTalentEvent OnChangeTalent;
    /// <summary>
    /// 当前天赋和天赋对应的等级数
    /// </summary>
    public static Dictionary<TalentType, int> Talents { get; private set; }
    /// <summary>
    /// The applied set. It is null until the first ChangeTalent, and RegistEvent, UnRegistEvent and
    /// ChangeTalent check for that.
    /// </summary>
    public static TalentData[] TalentData { get; private set; }

    #region 字典
    private static Dictionary<TalentType, TalentInfo> infosByType = new Dictionary<TalentType, TalentInfo>();

    #endregion

    private static List<ITalent> _talents = new List<ITalent>();
    /// <summary>
    /// A copy of SelectStarPanel2.StarArrange. A star's index in it decides how many talents a role
    /// rolls.
    /// </summary>
    private static List<StarType> arrangeStar = new List<StarType>();
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="list">基础属性</param>
    public static void Init(List<TalentInfo> list)
    {
        Talents = new Dictionary<TalentType, int>();
        foreach (TalentInfo item in list)
        {
            // Dictionary.Add throws if the list repeats a type.
            infosByType.Add(item.Type, item);
        }
        Types = new List<TalentType>();
        foreach (var item in list)
        {
            Types.Add(item.Type);
        }
        arrangeStar.AddRange(SelectStarPanel2.StarArrange);
    }
    /// <summary>
    /// 获取随机天赋
    /// </summary>
    /// <returns></returns>
    public static TalentType GetRandomTalent()
    {
        // Picks uniformly, since the int overload of Random.Range excludes Types.Count.
        return Types[Random.Range(0, Types.Count)];
    }
    /// <summary>
    /// 获取随机天赋集合（类型不一样）
    /// </summary>
    /// <param name="count">获取的个数</param>
    /// <returns></returns>
    public static TalentData[] GetRandomTalents(int count, bool repetition = false)
    {
        // Zero or a negative count gives null, not an empty array.
        if (count <= 0)
        {
            return null;
        }
        TalentData[] talents = new TalentData[count];
        if (repetition)
        {
            // With repetition, types may repeat and levels roll 1 to 5 regardless of each talent's
            // MaxLv.
            for (int i = 0; i < talents.Length; i++)
            {
                talents[i] = new TalentData(GetRandomTalent(), Random.Range(1, 6));
            }
        }
        else
        {
            List<TalentType> types = new List<TalentType>(Types);
            // Random types are removed until count remain, in their original order. For example, 8
            // types and count 3 removes 5. A count above Types.Count makes number negative, and
            // types[i] then runs past the end and throws.
            int number = types.Count - count;
            for (int i = 0; i < number; i++)
            {
                types.RemoveAt(Random.Range(0, types.Count));
            }
            for (int i = 0; i < talents.Length; i++)
            {
                // Int Random.Range excludes its upper bound, so MaxLv + 1 rolls 1 to MaxLv.
                talents[i] = new TalentData(types[i], Random.Range(1, infosByType[types[i]].MaxLv + 1));
            }
        }
        return talents;
    }
    public static bool HaveTalent(string talentStr, out string res)
    {
        //反序列化天赋字符串
        TalentData[] targetDatas;
        // If any type was unknown, res gets the repaired array re-serialized; otherwise res is the
        // input string unchanged.
        if (HaveTalent(Tools.DeserializeTalent(talentStr), out targetDatas))
        {
            res = talentStr;
            return true;
        }
        else
        {
            res = Tools.SerializeTalent(targetDatas);
            return false;
        }
    }
    /// <summary>
    /// 是否存在指定天赋
    /// </summary>
    /// <param name="talents">天赋对象</param>
    /// <param name="res">新天赋对象</param>
    /// <returns>是否存在原对象中</returns>
    public static bool HaveTalent(TalentData[] talents, out TalentData[] res)
    {
        res = talents;
        int replaced = 0;
        // Items are changed in place, and res is the same array as talents. An unknown type gets a
        // random known type and has its level clamped to 1..MaxLv of that type, so level 7 with
        // MaxLv 5 becomes 5.
        foreach (TalentData item in talents)
        {
            if (!Types.Contains(item.Talents))
            {
                replaced++;
                item.Talents = GetRandomTalent();
                // GetTalentInfo finds the new type because GetRandomTalent draws from Types, which
                // Init built from the same list as infosByType.
                item.Levels = Mathf.Clamp(item.Levels, 1, GetTalentInfo(item.Talents).MaxLv);
            }
        }
        return replaced == 0;
    }
    /// <summary>
    /// 根据配置随机获取天赋
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public static TalentData[] GetRandomTalents(RoleInfo role)
    {
        // The count is the star's index plus 1, plus 1 more for Humanoid roles, so a Humanoid from
        // the third star gets 2+1+1 = 4 distinct talents. A star missing from arrangeStar gives
        // index -1, so the count is 0 (null) or 1 for Humanoid.
        return GetRandomTalents(arrangeStar.IndexOf(role.FromStar) + 1 + (role.CatchType == RoleInfo.RoleCatchType.Humanoid ? 1 : 0), false);
    }
    /// <summary>
    /// 是否有该天赋
    /// </summary>
    /// <param name="talent">天赋类型</param>
    /// <returns></returns>
    public static bool GetTalentState(TalentType talent)
    {
        return Talents.ContainsKey(talent);
    }
    /// <summary>
    /// 是否有该天赋，out到等级(-1天赋没有开启)
    /// </summary>
    /// <param name="talent">天赋类型</param>
    /// <param name="level">对应天赋等级</param>
    /// <returns></returns>
    public static bool GetTalentState(TalentType talent, out int level)
    {
        level = -1;
        if (Talents.ContainsKey(talent))
        {
            level = Talents[talent];
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 注册为接收天赋的事件对象
    /// </summary>
    public static void RegistEvent(ITalent talent)
    {
        // Duplicates are ignored. A new listener receives the current set at once if one is
        // applied.
        if (_talents.Contains(talent))
        {
            return;
        }
        _talents.Add(talent);
        if (TalentData != null)
        {
            talent.AddTalent(TalentData);
        }
    }
    /// <summary>
    /// 取消注册接收天赋的事件对象
    /// </summary>
    public static void UnRegistEvent(ITalent talent)
    {
        // RemoveTalent still runs on the listener when a set is applied, even if it was never
        // registered.
        if (_talents.Contains(talent))
            _talents.Remove(talent);
        if (TalentData != null)
            talent.RemoveTalent();
    }
    /// <summary>
    /// 改变天赋
    /// </summary>
    /// <param name="role">角色</param>
    public static void ChangeTalent(SaveRoleInfo role)
    {
        // The old set is removed from each listener before Talents is rebuilt, so listeners undo
        // the levels they were given.
        if (TalentData != null)
        {
            foreach (ITalent item in _talents)
            {
                item.RemoveTalent();
            }
        }
        Talents.Clear();
        foreach (TalentData item in role.TalentDatas)
        {
            // Add throws if the role lists the same type twice.
            Talents.Add(item.Talents, item.Levels);
        }
        TalentData = role.TalentDatas;
        foreach (ITalent item in _talents)
        {
            item.AddTalent(TalentData);
        }
        if (OnChangeTalent != null)
        {
            OnChangeTalent.Invoke(TalentData);
        }
    }
    #region 内部方法
    public static string GetTalentName(TalentData data)
    {
        return infosByType[data.Talents].Name_T;
    }
    /// <summary>
    /// Each name is followed by a space, trailing one included, for example "A B ".
    /// </summary>
    public static string GetTalentName(TalentData[] data)
    {
        string str = string.Empty;
        foreach (TalentData item in data)
        {
            str += GetTalentName(item) + " ";
        }
        return str;
    }

    /// <summary>
    /// 获取天赋信息
    /// </summary>
    /// <param name="type">类型</param>
    /// <returns></returns>
    public static TalentInfo GetTalentInfo(TalentType type)
    {
        TalentInfo result = null;
        if (infosByType.TryGetValue(type, out result))
        {
            return result;
        }
        // An unknown type logs an error and returns null, and the TalentInfos getters would then
        // throw on GetAblityFromLv.
        VelroVia.LogDebug.LogError("传入的天赋类型不存在于列表中");
        return result;
    }

    /// <summary>
    /// 天赋数组是否相等
    /// </summary>
    public static bool CheckEquals(this TalentData[] left, TalentData[] right)
    {
        if (left == null || right == null)
        {
            return false;
        }
        if (left.Length != right.Length)
        {
            return false;
        }
        for (int i = 0; i < left.Length; i++)
        {
            // Compares position by position with TalentData's != operator, so the same talents in
            // a different order count as unequal.
            if (left[i] != right[i])
            {
                return false;
            }
        }
        return true;
    }

    public static bool CheckState(this TalentData[] datas, TalentType talent)
    {
        foreach (TalentData item in datas)
        {
            if (item.Talents == talent)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
/// <summary>
/// 天赋基础数据
/// </summary>
public class TalentInfos
{
    public TalentInfos()
    {
    }

    /// <summary>
    /// 获取爆点范围加成
    /// </summary>
    /// <param name="lv"></param>
    /// <returns></returns>
    public float GetExplodeRange(int lv)
    {
        // Scales the configured value by 0.01, so 20 becomes 0.2.
        return TalentMgr.GetTalentInfo(TalentType.ExplodeRange).GetAblityFromLv(lv) * 0.01F;
    }
    /// <summary>
    /// 获取吸血加成(30 - 30)
    /// </summary>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetLeeching(int lv)
    {
        return TalentMgr.GetTalentInfo(TalentType.Leeching).GetAblityFromLv(lv);
    }
    /// <summary>
    /// 获取伤害减免(30 - 30)
    /// </summary>
    /// <returns></returns>
    public int GetReduceDamage(int lv)
    {
        return TalentMgr.GetTalentInfo(TalentType.ReduceDamage).GetAblityFromLv(lv);
    }
    /// <summary>
    /// 获取变小属性(70,0.7)
    /// </summary>
    /// <returns></returns>
    public float GetSmaller()
    {
        // Always reads level 1, whatever level the talent has.
        return TalentMgr.GetTalentInfo(TalentType.Smaller).GetAblityFromLv(1) * 0.01F;
    }
    /// <summary>
    /// 获取吸取金币的距离
    /// </summary>
    /// <returns></returns>
    public int GetAttractDistance(int lv)
    {
        return TalentMgr.GetTalentInfo(TalentType.AttractMoney).GetAblityFromLv(lv);
    }
    /// <summary>
    /// 获取额外获得金币的倍率
    /// </summary>
    /// <returns></returns>
    public float GetAdditionalMoneyRate(int lv)
    {
        return TalentMgr.GetTalentInfo(TalentType.AdditionalMoney).GetAblityFromLv(lv) * 0.01F;
    }
    /// <summary>
    /// 获取回血百分比
    /// </summary>
    /// <returns></returns>
    public float GetRecoverRate(int lv)
    {
        return TalentMgr.GetTalentInfo(TalentType.Recover).GetAblityFromLv(lv) * 0.01F;
    }
    /// <summary>
    /// 获取增加暴击几率(50 - 0.5F, 90 - 0.9F)
    /// </summary>
    /// <returns></returns>
    public float GetIncreaseCritRate(int lv)
    {
        return TalentMgr.GetTalentInfo(TalentType.IncreaseCrit).GetAblityFromLv(lv) * 0.01F;
    }
    /// <summary>
    /// 获取护盾时间
    /// </summary>
    /// <returns></returns>
    public int GetShieldTime(int lv)
    {
        return TalentMgr.GetTalentInfo(TalentType.Shield).GetAblityFromLv(lv);
    }
}
