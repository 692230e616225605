using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一次爆炸的结果
/// </summary>
public class ExplodeCallBackInfo
{
    /// <summary>
    /// 每个目标受到的伤害
    /// </summary>
    public List<int> Damages;
}

/// <summary>
/// 存入数据库的角色
/// </summary>
public class SaveRoleToDbInfo
{
    public string Nickname;
    public int RoleId;
    /// <summary>
    /// Tools.SerializeTalent得到的字符串
    /// </summary>
    public string TalentDatas;
    /// <summary>
    /// BombType的数值
    /// </summary>
    public int BombId;
}

/// <summary>
/// 本局结算信息
/// </summary>
public class AccountInfo
{
    /// <summary>
    /// 本局获得的角色ID
    /// </summary>
    public List<int> RoleList;
    public int CatchMoney;
    public int LevelMoney;
    public int AddtionalMoney;
}

/// <summary>
/// 生成敌人的参数
/// </summary>
public class GenerateEnemyInfo
{
    /// <summary>
    /// 是否记录死亡，用于补充敌人和任务计数
    /// </summary>
    public bool addOnDead;
    public Transform targetPoint;
    /// <summary>
    /// 为空时按任务进度选择角色
    /// </summary>
    public RoleInfo info;
}
