/*
 * Exercises the business classes on the fresh database that the Database constructor builds for
 * each test. The tests cover column-to-property mapping, paging past the end, a round trip of a
 * DataTableBaseEntity with untyped fields, key lookup for a table with no declared key, the
 * fallback in CreateInstance, and rollback and logging in RunSqlCommand.
 */
using System;
using System.IO;
using JALDERO.Bussiness;
using JALDERO.DBModule;
using JALDERO.DBModule.Sys;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the business classes rest on.
    /// </summary>
    public class RuleTests : Database
    {
        [Fact]
        public void MappingConvertsTypesLeavesDbNullAtDefaultAndSkipsColumnsWithNoProperty()
        {
            Customer c = Save("Ann", 2.5m);
            new CommBLL(new Item { no = 3, name = "pen" }).Insert();

            // The select returns null for name and amount, a string for joined, and an extra
            // column that matches no property.
            Customer m = new BaseBussnies(new Customer()).GetEntityBySqlComm<Customer>(
                "select id, null as name, null as amount, '2026-01-02 03:04:05' as joined, 1 as extra from customer");

            // Null leaves name at null and amount at 0m, and the joined string becomes a DateTime.
            // The extra column is ignored without error.
            Assert.Equal(new object[] { c.id, null, 0m, new DateTime(2026, 1, 2, 3, 4, 5) }, new object[] { m.id, m.name, m.amount, m.joined });
            Assert.Equal(3, new BaseBussnies(new Item()).GetEntityByCondition<Item>("name = 'pen'").no);
        }

        [Fact]
        public void PagePastTheLastPageIsNull()
        {
            Save("Ann", 1m);
            Save("Bob", 2m);

            // With two saved rows, both requests are expected to return null rather than an empty
            // result, on BaseBussnies as well as on CommBLL.
            Assert.Null(new BaseBussnies(new Customer()) { PageIndex = 2, PageSize = 2 }.GetEntitysSplitPage(""));
            Assert.Null(new CommBLL(new Customer()) { PageIndex = 3, PageSize = 1 }.GetEntitysSplitPage(""));
        }

        [Fact]
        public void DataTableBaseEntityIsSavedReadUpdatedAndDeletedByItsFields()
        {
            // The table and key are set as strings, and each column value goes into the
            // GetFieldValueList dictionary under its column name.
            DataTableBaseEntity row = new DataTableBaseEntity { TableName = "item", TableKey = "no" };
            row.GetFieldValueList()["no"] = 5;
            row.GetFieldValueList()["name"] = "ink";

            Assert.True(new CommBLL(row).Insert());
            row.GetFieldValueList()["name"] = "red ink";
            Assert.True(new CommBLL(row).Update());
            // The id is passed as the string "5" against the int key column, and the result comes
            // back as a DataTableBaseEntity.
            DataTableBaseEntity read = (DataTableBaseEntity)new BaseBussnies(row).GetEntityById("5");

            Assert.Equal("red ink", read.GetFieldValueList()["name"]);
            Assert.True(read.DeleteEntity());
            // A count of zero proves that DeleteEntity on the read copy removed the row inserted
            // through the original.
            Assert.Equal(0, new CommBLL(row).GetRowCount(""));
        }

        [Fact]
        public void TableWithNoKeyTakesItsKeyFromTSetDatagrid()
        {
            // The inserted row has name "name" and entity "t_set_datagrid". Both lookups below
            // expect that value as the key.
            new CommBLL(new t_set_datagrid { name = "name", EntityName = "t_set_datagrid", entity = "t_set_datagrid" }).Insert();

            Assert.Equal("name", new BaseBussnies().GetTableKey("t_set_datagrid"));
            Assert.Equal("name", new BaseBussnies(new DataTableBaseEntity { TableName = "t_set_datagrid" }).GetGuids());
        }

        [Fact]
        public void CreateInstanceFallsBackToBaseBussnies()
        {
            new CommBLL(new t_set_entity { name = "Item" }).Insert();
            // Bad names Backend.Tests.NoSuchBLL in bussiness_config, while Item has no config, and
            // Unknown is never inserted. All three are expected to give a plain BaseBussnies.
            new CommBLL(new t_set_entity { name = "Bad", bussiness_config = "Backend.Tests,Backend.Tests.NoSuchBLL" }).Insert();

            Assert.IsType<BaseBussnies>(BaseBussnies.CreateInstance("Item"));
            Assert.IsType<BaseBussnies>(BaseBussnies.CreateInstance("Bad"));
            Assert.IsType<BaseBussnies>(BaseBussnies.CreateInstance("Unknown"));
        }

        [Fact]
        public void RunSqlCommandOnBadSqlRollsBackGivesMsgAndLogsIt()
        {
            string msg;
            // The insert on its own is valid. The update of a missing table makes the whole
            // command fail.
            const string sql = "insert into item values (1, 'pen'); update nosuch set a = 1";
            string log = Path.Combine(AppContext.BaseDirectory, "XTrace.log");
            // Deleting the log first means the assertion below can only match text written by this
            // call.
            File.Delete(log);

            Assert.Equal(-1, new BaseBussnies().RunSqlCommand(sql, out msg));

            Assert.Contains("\r\n", msg);
            Assert.Contains(sql, File.ReadAllText(log));
            // Zero rows shows that the insert, which ran before the error, was rolled back.
            Assert.Equal(0, new CommBLL(new Item()).GetRowCount(""));
        }
    }
}
