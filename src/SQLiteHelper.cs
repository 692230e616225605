using System;
using System.Collections.Generic;
using System.Globalization;
using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// SQLite数据库操作类
/// One connection at a time, to a database file under persistentDataPath. Statements that this
/// class builds bind their values as parameters: a value is given as the SQL literal that callers
/// write ('text' in quotes, or a bare number) and is bound as the value that literal stands for.
/// Table and column names are placed into the statement as given; operators must be SQL comparisons.
/// </summary>
public class SQLiteHelper : Singleton<SQLiteHelper>
{
    /// <summary>
    /// 列的数据类型
    /// </summary>
    public enum SQLiteDataType
    {
        DT_TEXT
    }

    private SqliteConnection m_connection;
    private SqliteCommand m_command;
    private SqliteDataReader m_reader;

    private SQLiteHelper()
    {
    }

    /// <summary>
    /// 打开数据库连接
    /// Closes the connection in use, then opens the named file under persistentDataPath, creating
    /// an empty database when it does not exist. Returns false when it cannot be opened.
    /// </summary>
    public bool SetCurrentDatabaseConnection(string databaseName)
    {
        CloseConnection();
        string path = Application.persistentDataPath + "/" + databaseName;
        try
        {
            m_connection = new SqliteConnection("URI=file:" + path);
            m_connection.Open();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("打开数据库失败: " + path + " " + e.Message);
            CloseConnection();
            return false;
        }
    }

    /// <summary>
    /// 关闭数据库连接
    /// Closes the last reader and the connection; calling it with nothing open does nothing.
    /// </summary>
    public void CloseConnection()
    {
        CloseReader();
        if (m_connection != null)
        {
            m_connection.Close();
            m_connection.Dispose();
            m_connection = null;
        }
    }

    /// <summary>
    /// 执行SQL语句
    /// Runs the statement as given and returns its reader; statements that return no rows are
    /// already done when this returns.
    /// </summary>
    public SqliteDataReader ExecuteQuery(string queryString)
    {
        return Execute(queryString, null);
    }

    /// <summary>
    /// 读取整张表
    /// </summary>
    public SqliteDataReader ReadFullTable(string tableName)
    {
        return Execute("SELECT * FROM " + tableName, null);
    }

    /// <summary>
    /// 按OR连接的条件查询
    /// SELECT items FROM tables WHERE colNames[0] operations[0] colValues[0] OR ...
    /// </summary>
    public SqliteDataReader ReadTableOR(string[] tableNames, string[] items, string[] colNames, string[] operations, string[] colValues)
    {
        if (colNames.Length != operations.Length || colNames.Length != colValues.Length)
        {
            throw new ArgumentException("colNames.Length != operations.Length != colValues.Length");
        }
        List<object> values = new List<object>();
        string query = "SELECT " + string.Join(", ", items) + " FROM " + string.Join(", ", tableNames);
        for (int i = 0; i < colNames.Length; i++)
        {
            query += (i == 0 ? " WHERE " : " OR ") + colNames[i] + " " + CheckOperation(operations[i]) + " @p" + values.Count;
            values.Add(ParseLiteral(colValues[i]));
        }
        return Execute(query, values);
    }

    /// <summary>
    /// 插入一行，values按列的顺序
    /// </summary>
    public SqliteDataReader InsertValues(string tableName, string[] values)
    {
        List<object> args = new List<object>();
        string[] names = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            names[i] = "@p" + i;
            args.Add(ParseLiteral(values[i]));
        }
        return Execute("INSERT INTO " + tableName + " VALUES (" + string.Join(", ", names) + ")", args);
    }

    /// <summary>
    /// 更新数据
    /// UPDATE tableName SET colNames[i] = colValues[i] WHERE key operation value
    /// </summary>
    public SqliteDataReader UpdateValues(string tableName, string[] colNames, string[] colValues, string key, string operation, string value)
    {
        if (colNames.Length != colValues.Length)
        {
            throw new ArgumentException("colNames.Length != colValues.Length");
        }
        List<object> args = new List<object>();
        string[] sets = new string[colNames.Length];
        for (int i = 0; i < colNames.Length; i++)
        {
            sets[i] = colNames[i] + " = @p" + args.Count;
            args.Add(ParseLiteral(colValues[i]));
        }
        string query = "UPDATE " + tableName + " SET " + string.Join(", ", sets) + " WHERE " + key + " " + CheckOperation(operation) + " @p" + args.Count;
        args.Add(ParseLiteral(value));
        return Execute(query, args);
    }

    /// <summary>
    /// 写入二进制数据
    /// UPDATE tableName SET colName = blob WHERE key operation value
    /// </summary>
    public SqliteDataReader UpdateBlob(string tableName, string colName, byte[] blob, string key, string operation, string value)
    {
        List<object> args = new List<object>();
        args.Add(blob);
        args.Add(ParseLiteral(value));
        return Execute("UPDATE " + tableName + " SET " + colName + " = @p0 WHERE " + key + " " + CheckOperation(operation) + " @p1", args);
    }

    /// <summary>
    /// 检查表中是否有该列
    /// False also for a table that does not exist.
    /// </summary>
    public bool ExamineTableColumn(string tableName, string colName)
    {
        SqliteDataReader reader = Execute("PRAGMA table_info(" + tableName + ")", null);
        bool found = false;
        while (reader.Read())
        {
            if (string.Equals(reader.GetString(reader.GetOrdinal("name")), colName, StringComparison.OrdinalIgnoreCase))
            {
                found = true;
                break;
            }
        }
        CloseReader();
        return found;
    }

    /// <summary>
    /// 给表添加一列
    /// </summary>
    public SqliteDataReader AddTableColumn(string tableName, string colName, SQLiteDataType dataType)
    {
        // DT_TEXT gives the SQLite type TEXT.
        string type = dataType.ToString().Substring(3);
        return Execute("ALTER TABLE " + tableName + " ADD COLUMN " + colName + " " + type, null);
    }

    /// <summary>
    /// Runs one statement on the open connection. The previous reader is closed first, since
    /// every caller has finished with it by then.
    /// </summary>
    private SqliteDataReader Execute(string query, List<object> values)
    {
        if (m_connection == null)
        {
            throw new InvalidOperationException("数据库没有连接，先调用SetCurrentDatabaseConnection");
        }
        CloseReader();
        m_command = m_connection.CreateCommand();
        m_command.CommandText = query;
        if (values != null)
        {
            for (int i = 0; i < values.Count; i++)
            {
                m_command.Parameters.Add(new SqliteParameter("@p" + i, values[i] ?? DBNull.Value));
            }
        }
        m_reader = m_command.ExecuteReader();
        return m_reader;
    }

    private void CloseReader()
    {
        if (m_reader != null)
        {
            m_reader.Close();
            m_reader = null;
        }
        if (m_command != null)
        {
            m_command.Dispose();
            m_command = null;
        }
    }

    /// <summary>
    /// The value that a SQL literal stands for: 'it''s' gives the text it's, 12 a whole number,
    /// 1.5 a real, NULL gives null. Anything else is taken as text.
    /// </summary>
    private static object ParseLiteral(string literal)
    {
        if (literal == null)
        {
            return null;
        }
        string s = literal.Trim();
        if (s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'')
        {
            string inner = s.Substring(1, s.Length - 2);
            // A lone quote inside means more than one literal, which is kept as text.
            if (inner.Replace("''", string.Empty).IndexOf('\'') < 0)
            {
                return inner.Replace("''", "'");
            }
            return literal;
        }
        if (string.Equals(s, "NULL", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        long l;
        if (long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
        {
            return l;
        }
        double d;
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
        {
            return d;
        }
        return literal;
    }

    /// <summary>
    /// Only SQL's comparison operators may stand between a column and its value.
    /// </summary>
    private static string CheckOperation(string operation)
    {
        string op = operation.Trim().ToUpperInvariant();
        switch (op)
        {
            case "=":
            case "==":
            case "!=":
            case "<>":
            case "<":
            case "<=":
            case ">":
            case ">=":
            case "LIKE":
            case "GLOB":
            case "IS":
            case "IS NOT":
                return op;
            default:
                throw new ArgumentException("不支持的比较符: " + operation);
        }
    }
}
