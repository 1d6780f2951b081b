using System;
using System.Data;
using System.IO;
using System.Linq;
using JALDERO.Bussiness;
using JALDERO.DBModule.Sys;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, through the business classes as a caller joins them.
    /// </summary>
    public class JobTests : Database
    {
        private static string[] Names(System.Collections.Generic.IEnumerable<object> entitys)
        {
            return entitys.Select(e => ((Customer)e).name).ToArray();
        }

        [Fact]
        public void Job1_Insert()
        {
            string msg;
            Customer c = new Customer { id = Guid.NewGuid(), name = "Cy" };

            Assert.True(new Customer { id = Guid.NewGuid(), name = "Ann" }.SaveEntity());
            Assert.True(new RuleBLL(new Customer { id = Guid.NewGuid(), name = "Bob" }).Insert());
            Assert.True(new BaseBussnies(c).Insert(out msg));
            Assert.False(new BaseBussnies(c).Insert(out msg));
            Assert.NotEqual("", msg);

            Customer[] all = new BaseBussnies(c).GetEntitys<Customer>("1=1").OrderBy(e => e.name).ToArray();
            Assert.Equal(new[] { "Ann", "Bob", "Cy" }, Names(all));
        }

        [Fact]
        public void Job2_Update()
        {
            Customer c = Save("Ann", 1m);
            string msg;

            c.name = "Anna";
            Assert.True(new EnttityBLL(c).Update());
            c.amount = 4m;
            Assert.True(new BaseBussnies().Update(c, out msg));
            c.joined = new DateTime(2026, 12, 1);
            Assert.True(new CommBLL(c).Update());
            Assert.False(new BaseBussnies(new Customer { id = Guid.NewGuid() }).Update(out msg));

            Customer read = new BaseBussnies(c).GetEntityById<Customer>(c.id);
            Assert.Equal(new object[] { "Anna", 4m, new DateTime(2026, 12, 1) }, new object[] { read.name, read.amount, read.joined });
        }

        [Fact]
        public void Job4_GetByKey()
        {
            Customer a = Save("Ann", 1m), b = Save("Bob", 2m);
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
        public void Job5_QueryByCondition()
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
            bb.Order = "amount desc";
            Assert.Equal(new[] { "Cy", "Bob" }, Names(bb.GetEntitys<Customer>("")));
            gb.iTop = 2;
            gb.Order = "amount";
            gb.Desc = "Yes";
            Assert.Equal(new[] { "Cy", "Bob" }, Names(gb.GetList()));
            Assert.Equal(new[] { "Cy" }, Names(gb.GetEntityListByCondition<Customer>("amount > 2")));
        }

        [Fact]
        public void Job8_Paging()
        {
            for (int i = 1; i <= 5; i++)
            {
                Save("C" + i, i);
            }
            BaseBussnies bb = new BaseBussnies(new Customer()) { PageIndex = 2, PageSize = 2, Order = "amount" };
            BaseBussnies<Customer> gb = new BaseBussnies<Customer>(new Customer()) { PageIndex = 2, PageSize = 2 };

            Assert.Equal(new[] { "C3", "C4" }, Names(bb.GetEntitysSplitPage()));
            bb.Order = null;
            Assert.Equal(2, bb.GetEntitysSplitPage("amount > 1").Count);
            Assert.Equal(2, gb.GetEntitysSplitPage("").Count);
            gb.Order = null;
            gb.PageIndex = 3;
            Assert.Equal(1, gb.GetDataTableSplitPage("").Rows.Count);
        }

        [Fact]
        public void Job14_RunSqlCommand()
        {
            Save("Ann", 1m);
            Save("Bob", 2m);
            string msg;

            Assert.Equal(2, new BaseBussnies().RunSqlCommand("update customer set amount = 9"));
            Assert.Equal(1, new BaseBussnies().RunSqlCommand("delete from customer where name = 'Ann'", out msg));
            Assert.Equal("", msg);
            Assert.Equal(1, new CommBLL().RunSqlCommand("delete from customer"));

            Assert.Equal(-1, new BaseBussnies().RunSqlCommand("update nosuch set a = 1", out msg));
            Assert.Contains("\r\n", msg);
            Assert.Contains("update nosuch set a = 1", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "XTrace.log")));
        }

        [Fact]
        public void Job15_RunProcedure()
        {
            BaseBussnies bb = new BaseBussnies();
            Save("Ann", 5m);
            Save("Bob", 20m);
            bb.RunSqlCommand("CREATE PROCEDURE rich @least decimal(18,2) AS select name from customer where amount >= @least");

            DataSet ds = bb.RunProcedure("rich", new[] { new SqliteParameter("@least", 10) });

            Assert.Equal("Bob", ((DataRow)Assert.Single(ds.Tables[0].Rows))["name"]);
        }

        [Fact]
        public void Job13_CheckData()
        {
            new CommBLL(new t_set_entity { name = "Customer", role_script = "if (e.name == '') return 'name is empty';" }).Insert();
            Customer c = new Customer { name = "" };

            Assert.Equal("name is empty", new BaseBussnies(c).CheckData(c, null));
            c.name = "Ann";
            Assert.Equal("", new BaseBussnies(c).CheckData(c, null));
        }

        [Fact]
        public void Job17_EntityHelpers()
        {
            Customer c = Save("Ann", 3m);
            Customer d = new Customer { id = c.id };

            d.LoadDetailData();

            Assert.Equal("Ann", d.name);
            Assert.Equal(3m, d.amount);
            Assert.Equal("customer", c.getTableName());
            Assert.Equal("id", c.getKey());
            Assert.Equal(c.id, c.GetKeyFieldValue());
            Assert.Equal(7, new Item { no = 7 }.getGuid());
        }
    }
}
