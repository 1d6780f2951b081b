using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JALDERO.Bussiness;
using JALDERO.DBModule;
using JALDERO.DBModule.Sys;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// One test for each thing the library does, through the business classes as a caller joins them.
    /// </summary>
    public class BussinessTests : Database
    {
        private static string[] Names(System.Collections.Generic.IEnumerable<object> entitys)
        {
            // Casting to Customer makes any result of another type fail the test with
            // InvalidCastException.
            return entitys.Select(e => ((Customer)e).name).ToArray();
        }

        [Fact]
        public void Insert()
        {
            string msg;
            Customer c = new Customer { id = Guid.NewGuid(), name = "Cy" };

            // Three different insert paths, each expected to report success.
            Assert.True(new Customer { id = Guid.NewGuid(), name = "Ann" }.SaveEntity());
            Assert.True(new RuleBLL(new Customer { id = Guid.NewGuid(), name = "Bob" }).Insert());
            Assert.True(new BaseBussnies(c).Insert(out msg));
            // Inserting the same id again breaks the primary key; the call is expected to return
            // false with a non-empty message rather than throw.
            Assert.False(new BaseBussnies(c).Insert(out msg));
            Assert.NotEqual("", msg);

            // Sorted here because the query sets no order.
            Customer[] all = new BaseBussnies(c).GetEntitys<Customer>("1=1").OrderBy(e => e.name).ToArray();
            Assert.Equal(new[] { "Ann", "Bob", "Cy" }, Names(all));
        }

        [Fact]
        public void Update()
        {
            Customer c = Save("Ann", 1m);
            string msg;

            c.name = "Anna";
            // Three updates through three classes all land on the same row, as the read at the end
            // checks.
            Assert.True(new EnttityBLL(c).Update());
            c.amount = 4m;
            Assert.True(new BaseBussnies().Update(c, out msg));
            c.joined = new DateTime(2026, 12, 1);
            Assert.True(new CommBLL(c).Update());
            // An id with no row affects zero rows, which Update reports as false.
            Assert.False(new BaseBussnies(new Customer { id = Guid.NewGuid() }).Update(out msg));

            Customer read = new BaseBussnies(c).GetEntityById<Customer>(c.id);
            Assert.Equal(new object[] { "Anna", 4m, new DateTime(2026, 12, 1) }, new object[] { read.name, read.amount, read.joined });
        }

        [Fact]
        public void Delete()
        {
            Customer[] c = new[] { Save("Ann", 1m), Save("Bob", 2m), Save("Cy", 3m), Save("Di", 4m), Save("Ed", 5m), Save("Fay", 6m) };

            // Six deletes, three by key and three by condition, each removing one of the six rows;
            // amount > 5 matches only Fay's 6.
            Assert.True(new BaseBussnies(c[0]).delete());
            Assert.True(new CommBLL(c[1]).Delete());
            Assert.True(c[2].DeleteEntity());
            Assert.True(new BaseBussnies(c[3]).delete("name = 'Di'"));
            Assert.True(new CommBLL(c[4]).Delete("name = 'Ed'"));
            Assert.True(c[5].DeleteEntitys("amount > 5"));
            // A row that is already gone affects nothing, so the delete gives false.
            Assert.False(c[0].DeleteEntity());
            // An empty condition counts every row, so 0 shows all six were removed.
            Assert.Equal(0, new CommBLL(c[0]).GetRowCount(""));
        }

        [Fact]
        public void GetByKey()
        {
            Customer a = Save("Ann", 1m), b = Save("Bob", 2m);
            // Item has an integer key, so these lookups also cover keys that are not Guids.
            new CommBLL(new Item { no = 7, name = "pen" }).Insert();
            BaseBussnies bb = new BaseBussnies(new Customer());

            Assert.Equal("Ann", ((Customer)bb.GetEntityById(a.id.ToString())).name);
            Assert.Equal("Bob", ((Customer)new CommBLL(new Customer()).GetEntityById(b.id.ToString())).name);
            Assert.Equal("Bob", bb.GetEntityById<Customer>(b.id).name);
            Assert.Equal("Ann", ((Customer)new CommBLL(new Customer()).GetEntityById<Customer>(a.id)).name);
            Assert.Equal("pen", bb.GetEntityById<Item>(7).name);
            Assert.Equal("pen", ((Item)new CommBLL(new Item()).GetEntityById<Item>(7)).name);
            Assert.Equal(new[] { "Ann", "Bob" }, Names(bb.GetEntitysByIds(new[] { a.id.ToString(), b.id.ToString() })));
        }

        [Fact]
        public void QueryByCondition()
        {
            Save("Ann", 1m);
            Save("Bob", 2m);
            Save("Cy", 3m);
            BaseBussnies bb = new BaseBussnies(new Customer());
            BaseBussnies<Customer> gb = new BaseBussnies<Customer>(new Customer());

            Assert.Equal("Bob", ((Customer)bb.GetEntityByCondition("name='Bob'")).name);
            Assert.Equal(2m, bb.GetEntityByCondition<Customer>("name='Bob'").amount);
            Assert.Equal("Bob", ((Customer)gb.GetEntityByCondition<Customer>("name='Bob'")).name);
            Assert.Equal(2, bb.GetEntitys("amount > 1").Count);
            Assert.Equal(2, bb.GetEntitysByCondition("amount > 1").Count);
            Assert.Equal(2, gb.GetEntitysByCondition("amount > 1").Count);

            bb.iTop = 2;
            // With top 2 and amount desc, the amounts 3, 2 and 1 yield Cy then Bob.
            bb.Order = "amount desc";
            Assert.Equal(new[] { "Cy", "Bob" }, Names(bb.GetEntitys<Customer>("")));
            gb.iTop = 2;
            gb.Order = "amount";
            // Desc = "Yes" with Order amount is expected to give the same descending result as
            // writing desc into Order.
            gb.Desc = "Yes";
            Assert.Equal(new[] { "Cy", "Bob" }, Names(gb.GetList()));
            // iTop 2 still applies, but only Cy has an amount above 2.
            Assert.Equal(new[] { "Cy" }, Names(gb.GetEntityListByCondition<Customer>("amount > 2")));
        }

        [Fact]
        public void QueryBySql()
        {
            Save("Ann", 1m);
            Save("Bob", 2m);
            BaseBussnies bb = new BaseBussnies(new Customer());
            CommBLL cb = new CommBLL(new Customer());
            const string all = "select * from customer order by name";

            Assert.Equal("Bob", ((Customer)bb.GetEntityBySqlComm("select * from customer where amount = 2")).name);
            Assert.Equal("Bob", ((Customer)cb.GetEntityBySqlComm("select * from customer where amount = 2")).name);
            Assert.Equal("Ann", bb.GetEntityBySqlComm<Customer>("select * from customer where amount = 1").name);
            Assert.Equal(new[] { "Ann", "Bob" }, Names(bb.GetEntitysBySqlComm(all)));
            Assert.Equal(new[] { "Ann", "Bob" }, Names(cb.GetEntitysBySqlComm(all)));
            Assert.Equal(new[] { "Ann", "Bob" }, Names(bb.GetEntitysBySqlComm<Customer>(all)));
            Assert.Equal(new[] { "Ann", "Bob" }, Names(new BaseBussnies<Customer>(new Customer()).GetEntitysBySqlComm<Customer>(all)));
        }

        [Fact]
        public void DataTables()
        {
            Save("Ann", 1m);
            Save("Bob", 2m);
            BaseBussnies bb = new BaseBussnies(new Customer());
            // iTop 1, Order amount and Desc Yes make the top row Bob, whose amount is 2.
            CommBLL cb = new CommBLL(new Customer()) { iTop = 1, Order = "amount", Desc = "Yes" };

            Assert.Equal(2, bb.GetDataBySqlComm("select * from customer").Rows.Count);
            Assert.Equal(2, cb.GetDataBySqlComm("select * from customer").Rows.Count);
            // These settings shape the condition and SqlComm table queries, which return only Bob,
            // while GetDataBySqlComm above still returned both rows.
            Assert.Equal("Bob", ((DataRow)Assert.Single(cb.GetDataTableByCondition("amount > 0").Rows))["name"]);
            Assert.Equal("Bob", ((DataRow)Assert.Single(cb.GetDataTableBySqlComm("select * from customer").Rows))["name"]);
            Assert.Equal(2, bb.GetDTByTable("customer").Rows.Count);
            Assert.Equal(2, cb.GetDTByTable("customer").Rows.Count);
            DataTable struc = bb.GetDTStuceByTable("customer");
            // The structure query returns no rows but keeps all four columns, in table order.
            Assert.Equal(0, struc.Rows.Count);
            Assert.Equal(new[] { "id", "name", "amount", "joined" }, struc.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(4, cb.GetDTStuceByTable("customer").Columns.Count);
        }

        [Fact]
        public void Paging()
        {
            for (int i = 1; i <= 5; i++)
            {
                Save("C" + i, i);
            }
            // Pages count from 1: five rows C1 to C5 ordered by amount put rows 3 and 4 on page 2
            // of size 2.
            BaseBussnies bb = new BaseBussnies(new Customer()) { PageIndex = 2, PageSize = 2, Order = "amount" };
            BaseBussnies<Customer> gb = new BaseBussnies<Customer>(new Customer()) { PageIndex = 2, PageSize = 2 };

            Assert.Equal(new[] { "C3", "C4" }, Names(bb.GetEntitysSplitPage()));
            bb.Order = null;
            // amount > 1 leaves four rows, so page 2 of size 2 is still full.
            Assert.Equal(2, bb.GetEntitysSplitPage("amount > 1").Count);
            Assert.Equal(2, gb.GetEntitysSplitPage("").Count);
            gb.Order = null;
            gb.PageIndex = 3;
            // Page 3 of size 2 over five rows holds only the fifth row.
            Assert.Equal(1, gb.GetDataTableSplitPage("").Rows.Count);
            Assert.Equal(2, new BaseBussnies<CustomerName>(new CustomerName()) { PageIndex = 1, PageSize = 2 }.GetDataTableSplitPage("").Rows.Count);
        }

        [Fact]
        public void CountAndSum()
        {
            Save("Ann", 1.5m);
            Save("Bob", 2m);
            Save("Cy", 4m);
            CommBLL cb = new CommBLL(new Customer());

            // amount > 1.5 excludes Ann's 1.5 itself, leaving Bob (2) and Cy (4): two rows that
            // sum to 6.
            Assert.Equal(2, cb.GetRowCount("amount > 1.5"));
            Assert.Equal(6m, ((Customer)cb.GetSum(new[] { "amount" }, "amount > 1.5")).amount);
            // Summing a column that does not exist is expected to give null rather than throw.
            Assert.Null(cb.GetSum(new[] { "nosuch" }, "1=1"));
        }

        [Fact]
        public void TableStructure()
        {
            BaseBussnies bb = new BaseBussnies(new Customer());

            // The columns come from the V_TableInfoStruc view, in table order.
            Assert.Equal(new[] { "id", "name", "amount", "joined" }, bb.GetTableInfoStruc("customer").Select(t => t.ColName));
            Assert.Equal("id", bb.GetTableKey("customer"));
            // GetKey pairs the key column with its SQL Server type name.
            Assert.Equal(new[] { "id", "uniqueidentifier" }, bb.GetKey());
            Assert.Equal("id", bb.GetGuids());
            // The column's decimal type is expected to map to System.Decimal, as CovertDBType maps
            // it.
            Assert.Equal(typeof(decimal), bb.CreateDataTable("customer").Columns["amount"].DataType);

            // JSON values arrive as text: "2.5" for a decimal column becomes 2.5m and the empty
            // joined becomes DBNull, following the CovertValue rules.
            DataRow row = bb.GetSingleRowDT("customer", "{\"name\": \"Ann\", \"amount\": \"2.5\", \"joined\": \"\"}").Rows[0];
            Assert.Equal(new object[] { "Ann", 2.5m, DBNull.Value }, new[] { row["name"], row["amount"], row["joined"] });
        }

        [Fact]
        public void GetSqlCommand()
        {
            Customer c = new Customer { id = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e"), name = "O'Neil", amount = 2.5m };

            string sql = new BaseBussnies().GetSqlCommand(c);

            // The literals are a quoted Guid, O'Neil with its apostrophe doubled, 2.5 with an
            // invariant dot, and the unset joined written as NULL.
            Assert.Equal("insert into customer (id,name,amount,joined) values ('0f8fad5b-d9cb-469f-a165-70867728950e','O''Neil',2.5,NULL)", sql);
            Assert.Equal(sql, new CommBLL().GetSqlCommand(c));
            // The generated text runs as it is and inserts one row.
            Assert.Equal(1, new BaseBussnies().RunSqlCommand(sql));
        }

        [Fact]
        public void BussinessObjectByEntityName()
        {
            // bussiness_config holds "assembly,type", so the entity name Customer should produce a
            // CustomerBLL from the test assembly.
            new CommBLL(new t_set_entity { name = "Customer", bussiness_config = "Backend.Tests,Backend.Tests.CustomerBLL" }).Insert();

            Assert.IsType<CustomerBLL>(BaseBussnies.CreateInstance("Customer"));
            Assert.IsType<CustomerBLL>(new BaseBussnies().CreateBussniess("Customer"));
            Assert.IsType<CustomerBLL>(new BaseBussnies(new Customer()).CreateBussniess());
        }

        [Fact]
        public void RunSqlCommand()
        {
            Save("Ann", 1m);
            Save("Bob", 2m);
            string msg;

            Assert.Equal(2, new BaseBussnies().RunSqlCommand("update customer set amount = 9"));
            // msg stays empty when the command succeeds.
            Assert.Equal(1, new BaseBussnies().RunSqlCommand("delete from customer where name = 'Ann'", out msg));
            Assert.Equal("", msg);
            // Only Bob is left, so deleting every row affects one.
            Assert.Equal(1, new CommBLL().RunSqlCommand("delete from customer"));
        }

        [Fact]
        public void RunProcedure()
        {
            BaseBussnies bb = new BaseBussnies();
            Save("Ann", 5m);
            Save("Bob", 20m);
            bb.RunSqlCommand("CREATE PROCEDURE rich @least decimal(18,2) AS select name from customer where amount >= @least");

            // With @least = 10, Bob (20) passes and Ann (5) does not.
            DataSet ds = bb.RunProcedure("rich", new[] { new SqliteParameter("@least", 10) });

            Assert.Equal("Bob", ((DataRow)Assert.Single(ds.Tables[0].Rows))["name"]);
            bb.RunSqlCommand("CREATE PROCEDURE named @name nvarchar(50), @least decimal(18,2) AS select amount from customer where name = @name and amount >= @least");
            // Plain values are passed by position: "Bob" fills @name and 10 fills @least.
            Assert.Equal(20m, Convert.ToDecimal(((DataRow)Assert.Single(bb.RunProcedure("named", "Bob", 10).Table.Rows))["amount"]));
        }

        [Fact]
        public void BuildXmlFile()
        {
            Save("Ann", 1m);
            Save("Bob", 2m);

            XDocument xml = XDocument.Parse(new BaseBussnies().BuildXmlFile("select name from customer order by name"));

            // Each column is written as an element of the same name, so the name elements hold the
            // rows in query order.
            Assert.Equal(new[] { "Ann", "Bob" }, xml.Descendants("name").Select(n => n.Value));
        }

        [Fact]
        public void CheckData()
        {
            // The Customer script returns a message only when the name is empty.
            new CommBLL(new t_set_entity { name = "Customer", role_script = "if (e.name == '') return 'name is empty';" }).Insert();
            new CommBLL(new t_set_entity { name = "Item", role_script = "return e.nosuch.length;" }).Insert();
            new CommBLL(new t_set_entity { name = "item", role_script = "if (e.name == page) return [B]taken[B];" }).Insert();
            Customer c = new Customer { name = "" };
            DataTableBaseEntity row = new DataTableBaseEntity { TableName = "item" };
            row.GetFieldValueList()["name"] = "pen";

            // The one-argument overload is expected to behave like passing a null page.
            Assert.Equal("name is empty", new BaseBussnies(c).CheckData(c));
            c.name = "Ann";
            Assert.Equal("", new BaseBussnies(c).CheckData(c, null));
            // The entity checked is the argument, not the one the business object was built with.
            Assert.Equal("name is empty", new BaseBussnies(c).CheckData(new Customer { name = "" }, null));
            // A script that fails while it runs is expected to yield a non-empty message, not an
            // exception.
            Assert.NotEqual("", new BaseBussnies(new Item()).CheckData(new Item(), null));
            // For the row entity, the page argument is compared with the row's name field: "pen"
            // matches and "ink" does not.
            Assert.Equal("taken", new BaseBussnies(row).CheckData(row, "pen"));
            Assert.Equal("", new BaseBussnies(row).CheckData(row, "ink"));
            // isEmpty takes a value and a type name; an empty string counts as empty, while a zero
            // Int32 does not.
            Assert.True(new BaseBussnies().isEmpty("", "String"));
            Assert.False(new BaseBussnies().isEmpty(0, "Int32"));
        }

        [Fact]
        public void EntityHelpers()
        {
            Customer c = Save("Ann", 3m);
            Customer d = new Customer { id = c.id };

            // d has only its id; LoadDetailData fills the other fields from the stored row.
            d.LoadDetailData();

            Assert.Equal("Ann", d.name);
            Assert.Equal(3m, d.amount);
            Assert.Equal("customer", c.getTableName());
            Assert.Equal("id", c.getKey());
            Assert.Equal(c.id, c.GetKeyFieldValue());
            // getGuid returns the key field's value, which for Item is the integer no.
            Assert.Equal(7, new Item { no = 7 }.getGuid());
            DataTableBaseEntity row = new DataTableBaseEntity { TableName = "customer" };
            row.GetFieldValueList()["id"] = c.id;
            // With only TableName set, the row entity is still expected to return its id field as
            // the key value.
            Assert.Equal(c.id, row.GetKeyFieldValue());
        }
    }
}
