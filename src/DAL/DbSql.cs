/*
 * Every command opens its own connection and disposes it before returning. The exception is Query
 * with a connection argument, which borrows a connection the caller keeps open, and OpenConnection
 * itself hands its open connection to the caller. Named values become @-prefixed parameters, while
 * table names, conditions and whole commands are joined into the SQL text as given. Results come
 * back as affected-row counts, a DataTable or a DataSet.
 */
namespace JALDERO.DAL
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// 执行 SQL 语句；连接取自配置 connectionStrings 中的 ConnString，其 providerName 由调用程序注册
    /// </summary>
    public class DbSql
    {
        internal static DbConnection OpenConnection(string connectionName = "ConnString")
        {
            // A connection name missing from the configuration leaves cs null, and the next line
            // then throws NullReferenceException.
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[connectionName];
            // GetFactory throws ArgumentException if no factory has been registered under the
            // provider name.
            DbConnection conn = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
            conn.ConnectionString = cs.ConnectionString;
            conn.Open();
            return conn;
        }

        private static DbCommand CreateCommand(DbConnection conn, string sql, IEnumerable<KeyValuePair<string, object>> values)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            // Null values means a command without parameters.
            foreach (KeyValuePair<string, object> v in values ?? new KeyValuePair<string, object>[0])
            {
                DbParameter p = cmd.CreateParameter();
                // Keys are given without the @, which is added here: key name becomes @name,
                // matching the @name placeholders DialectFactory writes.
                p.ParameterName = "@" + v.Key;
                // ADO.NET takes DBNull.Value, not null, as SQL NULL.
                p.Value = v.Value ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        internal static int Execute(string sql, IEnumerable<KeyValuePair<string, object>> values = null)
        {
            using (DbConnection conn = OpenConnection())
            using (DbCommand cmd = CreateCommand(conn, sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        internal static DataTable Query(DbConnection conn, string sql, IEnumerable<KeyValuePair<string, object>> values = null)
        {
            using (DbCommand cmd = CreateCommand(conn, sql, values))
            using (DbDataReader r = cmd.ExecuteReader())
            {
                DataTable dt = new DataTable();
                // Load reads the whole result set before the reader and command are disposed, so
                // the table stays usable after the connection closes.
                dt.Load(r);
                return dt;
            }
        }

        internal static DataTable Query(string sql)
        {
            using (DbConnection conn = OpenConnection())
            {
                return Query(conn, sql);
            }
        }

        public int RunSqlCommand(string SqlCommand)
        {
            return Execute(SqlCommand);
        }

        /// <summary>
        /// 在事务中执行，出错时回滚并抛出
        /// </summary>
        public int ExecuteSqlTran(string SqlCommand)
        {
            using (DbConnection conn = OpenConnection())
            using (DbTransaction tran = conn.BeginTransaction())
            using (DbCommand cmd = CreateCommand(conn, SqlCommand, null))
            {
                // A command is not joined to the connection's transaction automatically, so it is
                // set here before the command runs.
                cmd.Transaction = tran;
                try
                {
                    int rows = cmd.ExecuteNonQuery();
                    tran.Commit();
                    return rows;
                }
                catch
                {
                    // Rollback undoes the statement's work, and throw; rethrows the original
                    // exception with its stack.
                    tran.Rollback();
                    throw;
                }
            }
        }

        public int GetRowCount(string tableName, string Condition)
        {
            // For example, ("customer", "amount > 1.5") gives "select count(*) from customer where
            // amount > 1.5"; a null or empty condition counts every row.
            DataTable dt = Query("select count(*) from " + tableName + (string.IsNullOrEmpty(Condition) ? "" : " where " + Condition));
            // Convert.ToInt32 accepts whichever integer type the provider returns for count(*).
            return Convert.ToInt32(dt.Rows[0][0]);
        }

        /// <summary>
        /// 执行存储过程，返回其结果集
        /// </summary>
        public DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, bool returnDataSet)
        {
            using (DbConnection conn = OpenConnection())
            using (DbCommand cmd = CreateCommand(conn, storedProcName, null))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // The caller's parameter objects are added as they are; a null array throws here.
                foreach (IDataParameter p in parameters)
                {
                    cmd.Parameters.Add(p);
                }
                DataSet ds = new DataSet();
                using (DbDataReader r = cmd.ExecuteReader())
                {
                    // Each result set the procedure returns becomes a table, and the first one is
                    // named after the procedure.
                    ds.Load(r, LoadOption.OverwriteChanges, storedProcName);
                }
                return ds;
            }
        }
    }
}
