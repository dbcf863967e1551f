// 替身：Access 的 OLE DB 驱动在这里不可用，Mono 的 System.Data.OleDb 只会抛出 "OleDb is not implemented"。
// 这里只写 mod_Link 调用到的成员，交给 SQLite（Mono.Data.Sqlite）执行。
// 类型放在全局命名空间，先于 using System.Data.OleDb 被找到，mod_Link 的代码和 SQL 保持原样。
using System;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

/// <summary>
/// 数据库连接
/// </summary>
public class OleDbConnection
{
    internal SqliteConnection sqliteConnection;

    public OleDbConnection(string sConnectString)
    {
        sqliteConnection = new SqliteConnection(sConnectString);
    }

    public ConnectionState State
    {
        get { return sqliteConnection.State; }
    }

    public void Open()
    {
        sqliteConnection.Open();
    }

    public void Close()
    {
        sqliteConnection.Close();
    }
}

/// <summary>
/// 数据库命令
/// </summary>
public class OleDbCommand
{
    SqliteCommand sqliteCommand;

    public OleDbCommand(string sql, OleDbConnection connection)
    {
        sqliteCommand = new SqliteCommand(ConvertTop(sql), connection.sqliteConnection);
    }

    public CommandType CommandType
    {
        get { return sqliteCommand.CommandType; }
        set { sqliteCommand.CommandType = value; }
    }

    public SqliteParameterCollection Parameters
    {
        get { return sqliteCommand.Parameters; }
    }

    public OleDbDataReader ExecuteReader(CommandBehavior behavior)
    {
        return new OleDbDataReader(sqliteCommand.ExecuteReader(behavior));
    }

    public int ExecuteNonQuery()
    {
        return sqliteCommand.ExecuteNonQuery();
    }

    // Access 的 COUNT(*) 是 Int32，SQLite 给的是 Int64
    public object ExecuteScalar()
    {
        object v = sqliteCommand.ExecuteScalar();
        if (v is long) return Convert.ToInt32(v);
        return v;
    }

    // 把 SELECT TOP n 改为同一个 SELECT 末尾的 LIMIT n，括号中的子查询也一样
    static string ConvertTop(string sql)
    {
        MatchCollection m = Regex.Matches(sql, @"SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
        for (int i = m.Count - 1; i >= 0; i--)
        {
            int pos = m[i].Index + m[i].Length;
            int depth = 0;
            while (pos < sql.Length)
            {
                if (sql[pos] == '(') depth++;
                else if (sql[pos] == ')' && --depth < 0) break;
                pos++;
            }
            // Example: "SELECT TOP 5 a FROM t" becomes "SELECT a FROM t LIMIT 5". In a subquery
            // the scan stops at the unmatched ')'. Working from the last match backwards keeps the
            // positions of earlier matches valid.
            sql = sql.Substring(0, pos) + " LIMIT " + m[i].Groups[1].Value + sql.Substring(pos);
            sql = sql.Remove(m[i].Index, m[i].Length).Insert(m[i].Index, "SELECT ");
        }
        return sql;
    }
}

/// <summary>
/// 数据读取
/// </summary>
public class OleDbDataReader
{
    SqliteDataReader sqliteReader;

    public OleDbDataReader(SqliteDataReader reader)
    {
        sqliteReader = reader;
    }

    public bool Read()
    {
        return sqliteReader.Read();
    }

    public object this[string name]
    {
        get { return sqliteReader[name]; }
    }

    public void Close()
    {
        sqliteReader.Close();
    }
}
