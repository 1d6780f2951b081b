// SQL Server stand-in: not SQL Server, and not part of the library. SQL Server can't run here, so the tests and the
// example register this DbProviderFactory under SQL Server's provider name. It hands on to Microsoft.Data.Sqlite and
// runs the T-SQL the library sends: a leading "select top N ..." runs as "... limit N"; the view V_TableInfoStruc
// serves every table; "CREATE PROCEDURE name @a type, @b type AS body" is kept in the database file and its body runs
// for a command of CommandType.StoredProcedure (named parameters) or "EXEC name @x, @y" (by position); Guid values are
// bound as lowercase text. Nothing else.
namespace SqlServerStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Microsoft.Data.Sqlite;

    /// <summary>
    /// Only connections and parameters are produced here. CreateCommand and the other factory
    /// methods keep the DbProviderFactory defaults, which return null, unlike SqlClientFactory,
    /// which returns a SqlCommand.
    /// </summary>
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }
    }

    public sealed class StandInConnection : DbConnection
    {
        private const string TableInfoView =
            "create temp view if not exists V_TableInfoStruc as select m.name as TableName, p.name as ColName, " +
            "case when instr(p.type, '(') > 0 then substr(p.type, 1, instr(p.type, '(') - 1) else p.type end as CType, " +
            "case when p.pk > 0 then 'Y' else 'N' end as PKey " +
            "from main.sqlite_master m join pragma_table_info(m.name) p where m.type = 'table'";

        private readonly SqliteConnection inner = new SqliteConnection();

        public override string ConnectionString { get { return inner.ConnectionString; } set { inner.ConnectionString = value; } }
        public override string Database { get { return inner.Database; } }
        public override string DataSource { get { return inner.DataSource; } }
        public override string ServerVersion { get { return inner.ServerVersion; } }
        public override ConnectionState State { get { return inner.State; } }

        public override void ChangeDatabase(string databaseName)
        {
            inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            inner.Open();
            using (SqliteCommand cmd = inner.CreateCommand())
            {
                cmd.CommandText = TableInfoView;
                cmd.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand(inner.CreateCommand());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        private static readonly Regex CreateProcedure = new Regex(@"^\s*create\s+proc(?:edure)?\s+(\w+)(.*?)\s+as\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Exec = new Regex(@"^\s*exec(?:ute)?\s+(\w+)(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Top = new Regex(@"^(\s*select\s+)top\s+(\d+)\s+(.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        // holds the caller's connection, transaction and parameters; each run is a new command built from them
        private readonly SqliteCommand inner;

        internal StandInCommand(SqliteCommand inner)
        {
            this.inner = inner;
        }

        public override string CommandText { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        /// <summary>
        /// Setting Connection throws in this stub, unlike SqlCommand, which accepts another
        /// connection; a command runs only on the connection that created it.
        /// </summary>
        protected override DbConnection DbConnection { get { return inner.Connection; } set { throw new NotSupportedException(); } }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (SqliteTransaction)value; } }

        public override void Cancel()
        {
            inner.Cancel();
        }

        /// <summary>
        /// Prepare does nothing in this stub, whereas SqlCommand prepares the statement on the
        /// server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand run = Build())
            {
                return run.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (SqliteCommand run = Build())
            {
                return run.ExecuteScalar();
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Build().ExecuteReader(behavior);
        }

        private SqliteCommand Build()
        {
            SqliteCommand run = inner.Connection.CreateCommand();
            run.Transaction = inner.Transaction;
            run.CommandTimeout = inner.CommandTimeout;
            IEnumerable<KeyValuePair<string, object>> values = inner.Parameters.Cast<SqliteParameter>()
                .Select(p => new KeyValuePair<string, object>(p.ParameterName, p.Value));
            string sql = CommandText;
            Match m = CreateProcedure.Match(sql);
            if (m.Success)
            {
                sql = "create table if not exists StandInProcedure (name text primary key, params text, body text); " +
                      "insert or replace into StandInProcedure values (@name, @params, @body)";
                values = new Dictionary<string, object>
                {
                    { "@name", m.Groups[1].Value },
                    { "@params", string.Join(",", Regex.Matches(m.Groups[2].Value, @"@\w+").Select(p => p.Value)) },
                    { "@body", m.Groups[3].Value }
                };
            }
            else if (CommandType == CommandType.StoredProcedure)
            {
                sql = Procedure(run, sql)[1];
            }
            else if ((m = Exec.Match(sql)).Success)
            {
                string[] procedure = Procedure(run, m.Groups[1].Value);
                string[] names = procedure[0].Split(',');
                string[] args = m.Groups[2].Value.Split(',').Select(a => a.Trim()).Where(a => a != "").ToArray();
                sql = procedure[1];
                values = args.Select((a, i) => new KeyValuePair<string, object>(names[i], inner.Parameters[a].Value)).ToList();
            }
            m = Top.Match(sql);
            run.CommandText = m.Success ? m.Groups[1].Value + m.Groups[3].Value + " limit " + m.Groups[2].Value : sql;
            foreach (KeyValuePair<string, object> v in values)
            {
                run.Parameters.AddWithValue(v.Key, v.Value is Guid ? v.Value.ToString() : v.Value);
            }
            return run;
        }

        // the parameter names and body of a stored procedure
        private static string[] Procedure(SqliteCommand run, string name)
        {
            using (SqliteCommand find = run.Connection.CreateCommand())
            {
                find.Transaction = run.Transaction;
                find.CommandText = "select params, body from StandInProcedure where name = @name";
                find.Parameters.AddWithValue("@name", name);
                using (SqliteDataReader r = find.ExecuteReader())
                {
                    if (!r.Read())
                    {
                        throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
                    }
                    return new[] { r.GetString(0), r.GetString(1) };
                }
            }
        }
    }
}
