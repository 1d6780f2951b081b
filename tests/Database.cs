/*
 * Declares the entities and the base class the tests build on. Each one is mapped to a table by
 * its Table attribute, and its properties are matched to columns by name. The Database constructor
 * runs before every test: it registers StandInFactory.Instance under the System.Data.SqlClient
 * provider name, deletes backend-tests.db and runs schema.sql plus the test tables. Tests run one
 * at a time under the assembly attribute, because they all delete and rebuild the same file.
 */
using System;
using System.Data.Common;
using System.IO;
using JALDERO.Bussiness;
using JALDERO.DBModule;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>
    /// Guid names the key column, so lookups and updates by id go through the id column.
    /// </summary>
    [Table(TableName = "customer", Guid = "id")]
    public class Customer : BaseEntity
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public decimal amount { get; set; }
        public DateTime? joined { get; set; }
    }

    [Table(TableName = "item", Guid = "no")]
    public class Item : BaseEntity
    {
        public int no { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Maps only the name column of the same customer table, and declares no key column.
    /// </summary>
    [Table(TableName = "customer")]
    public class CustomerName : BaseEntity
    {
        public string name { get; set; }
    }

    public class CustomerBLL : BaseBussnies
    {
    }

    /// <summary>
    /// Each test starts on a new database file: the library's schema and the test tables, through the stand-in.
    /// </summary>
    public abstract class Database
    {
        protected Database()
        {
            // The factory must be registered before the first command below, so that the provider
            // name resolves to StandInFactory.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", StandInFactory.Instance);
            // File.Delete does not throw when the file is absent, so the first test also starts
            // cleanly.
            File.Delete("backend-tests.db");
            // The two test tables carry exactly the columns that Customer and Item declare.
            new BaseBussnies().RunSqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")) +
                "create table customer (id uniqueidentifier not null primary key, name nvarchar(50) null, amount decimal(18,2) null, joined datetime null);" +
                "create table item (no int not null primary key, name nvarchar(50) null);");
        }

        /// <summary>
        /// Asserting on Insert makes a failed save fail the calling test at once. The returned
        /// entity keeps the generated id, so callers can compare it with what they read back.
        /// </summary>
        protected static Customer Save(string name, decimal amount)
        {
            Customer c = new Customer { id = Guid.NewGuid(), name = name, amount = amount };
            Assert.True(new CommBLL(c).Insert());
            return c;
        }
    }
}
