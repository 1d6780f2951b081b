/*
 * Keeps one connection opened through DbSql.OpenConnection and runs stored procedures on it, with
 * positional arguments, returning the rows as a DataTable. The connection stays open across Exec
 * calls until Dispose closes it.
 */
namespace JALDERO.Lite
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using JALDERO.DAL;

    public interface IDb : IDisposable
    {
        IResultSet Exec(string procedure, params object[] args);
    }

    /// <summary>
    /// 存储过程返回的行
    /// </summary>
    public interface IResultSet
    {
        DataTable Table { get; }
    }

    public static class DBHelper
    {
        public static IDb CreateDb(string connectionName)
        {
            return new Db(DbSql.OpenConnection(connectionName));
        }

        private class Db : IDb
        {
            private readonly DbConnection conn;

            public Db(DbConnection conn)
            {
                this.conn = conn;
            }

            /// <summary>
            /// EXEC name @p0, @p1...：参数按位置传入
            /// </summary>
            public IResultSet Exec(string procedure, params object[] args)
            {
                // Each argument gets the positional name p0, p1 and so on; DbSql adds the @ when
                // it binds them.
                IList<KeyValuePair<string, object>> values = args.Select((a, i) => new KeyValuePair<string, object>("p" + i, a)).ToList();
                // Exec("named", "Bob", 10) sends "EXEC named @p0, @p1" with p0 = "Bob" and p1 =
                // 10; with no arguments the text ends after the procedure name.
                return new ResultSet(DbSql.Query(conn, "EXEC " + procedure + " " + string.Join(", ", values.Select(v => "@" + v.Key)), values));
            }

            public void Dispose()
            {
                conn.Dispose();
            }
        }

        private class ResultSet : IResultSet
        {
            public ResultSet(DataTable table)
            {
                Table = table;
            }

            public DataTable Table { get; private set; }
        }
    }
}
