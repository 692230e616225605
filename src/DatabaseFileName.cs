using UnityEngine;

/// <summary>
/// File names of the local databases. The fields are static but not const, so they can be
/// reassigned at runtime.
/// </summary>
public class DatabaseFileName {
    /// <summary>
    /// 游戏存档数据库
    /// </summary>
    public static string GameDb = "GameDb.db";

    /// <summary>
    /// 测试1数据库
    /// </summary>
    public static string TestDb = "TestDB.db";

    /// <summary>
    /// 测试2数据库
    /// </summary>
    public static string Test2Db = "Test2Db.db";

    /// <summary>
    /// PlayerPrefsDB
    /// </summary>
    public static string PlayerPrefsDB = "PlayerPrefsDB.db";
}
