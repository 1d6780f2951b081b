using System;
using System.Data;
using JALDERO.Bussiness;
using JALDERO.DBModule.Sys;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Backend.Tests
{
    public class LibraryTests : Database
    {
        [Fact]
        public void InsertThenGetEntityById()
        {
            Customer c = Save("Ann", 12.5m);

            Customer read = new CommBLL(new Customer()).GetEntityById(c.id.ToString()) as Customer;

            Assert.Equal("Ann", read.name);
            Assert.Equal(12.5m, read.amount);
            Assert.Null(read.joined);
        }

        [Fact]
        public void RunProcedureReturnsTheRowsOfItsBody()
        {
            BaseBussnies bb = new BaseBussnies();
            Save("Ann", 5m);
            Save("Bob", 20m);
            bb.RunSqlCommand("CREATE PROCEDURE rich @least decimal(18,2) AS select name from customer where amount >= @least");

            DataSet ds = bb.RunProcedure("rich", new[] { new SqliteParameter("@least", 10) });

            Assert.Equal("Bob", ((DataRow)Assert.Single(ds.Tables[0].Rows))["name"]);
        }

        [Fact]
        public void CheckDataRunsTheRoleScriptOfTheEntity()
        {
            new CommBLL(new t_set_entity { name = "Customer", role_script = "if (e.name == '') return 'name is empty';" }).Insert();
            Customer c = new Customer { name = "" };

            Assert.Equal("name is empty", new BaseBussnies(c).CheckData(c, null));
            c.name = "Ann";
            Assert.Equal("", new BaseBussnies(c).CheckData(c, null));
        }
    }
}
