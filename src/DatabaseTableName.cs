using UnityEngine;

/// <summary>
/// Names of database tables. This field is also static and not const.
/// </summary>
public class DatabaseTableName {
    /// <summary>
    /// 游戏存档数据表
    /// </summary>
    public static string SaveRole = "SaveRole";
}
