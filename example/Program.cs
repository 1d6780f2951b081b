using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using JALDERO.Bussiness;
using JALDERO.DBModule;
using JALDERO.DBModule.Sys;
using SqlServerStandIn;

namespace Example
{
    /// <summary>
    /// The key column id is matched against the properties below without regard to case, and every
    /// readable and writable property becomes a column.
    /// </summary>
    [Table(TableName = "customer", Guid = "id")]
    public class Customer : BaseEntity
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public decimal amount { get; set; }
    }

    /// <summary>
    /// A caller of the library: SQL Server's provider name is served by the stand-in, over example.db.
    /// </summary>
    public static class Program
    {
        private static string Names(IEnumerable<BaseEntity> entitys)
        {
            return string.Join(", ", entitys.Cast<Customer>().Select(c => c.name + " " + c.amount));
        }

        public static void Main()
        {
            // DbSql.OpenConnection resolves the factory from the provider name in the connection
            // settings, so this must run before the first command.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", StandInFactory.Instance);
            File.Delete("example.db");
            BaseBussnies bb = new BaseBussnies(new Customer());
            bb.RunSqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")) +
                "create table customer (id uniqueidentifier not null primary key, name nvarchar(50) null, amount decimal(18,2) null);");
            // Gives the entity name Customer a rule script; the CheckData lines at the end should
            // print an empty message for Ann and the script's message for the nameless customer.
            new CommBLL(new t_set_entity { name = "Customer", role_script = "if (e.name == '') return 'name is empty';" }).Insert();

            Customer ann = new Customer { id = Guid.NewGuid(), name = "Ann", amount = 120.5m };
            Console.WriteLine("save Ann (CommBLL): " + new CommBLL(ann).Insert());
            Console.WriteLine("save Bob (SaveEntity): " + new Customer { id = Guid.NewGuid(), name = "Bob", amount = 80m }.SaveEntity());
            Customer read = (Customer)bb.GetEntityById(ann.id.ToString());
            Console.WriteLine("by id " + ann.id + ": " + read.name + " " + read.amount);

            bb.Order = "amount";
            // Ordered by amount, the two rows above 50 come back as Bob (80) then Ann (120.5).
            Console.WriteLine("amount > 50, by amount: " + Names(bb.GetEntitys("amount > 50")));
            bb.PageIndex = 2;
            bb.PageSize = 1;
            // Order is still amount, so page 1 holds Bob (80) and page 2 of size 1 holds Ann
            // (120.5).
            Console.WriteLine("page 2 of size 1: " + Names(bb.GetEntitysSplitPage("")));
            Console.WriteLine("row count: " + new CommBLL(ann).GetRowCount("1=1"));

            Customer nameless = new Customer { id = Guid.NewGuid(), name = "" };
            Console.WriteLine("check Ann: '" + new BaseBussnies(ann).CheckData(ann, null) + "'");
            Console.WriteLine("check an empty name: '" + new BaseBussnies(nameless).CheckData(nameless, null) + "'");
            Console.WriteLine(bb.BuildXmlFile("select name, amount from customer"));
        }
    }
}
