/*
 * Entities name their table and key column through a TableAttribute on the class, which
 * GetTableName and GetTableId read by reflection on every call. A class without the attribute gets
 * empty strings. Both methods are virtual, so DataTableBaseEntity can supply these values from its
 * own properties instead.
 */
namespace JALDERO.DBModule
{
    using System;

    /// <summary>
    /// 所有实体的基类，表名与主键取自 TableAttribute
    /// </summary>
    public class BaseEntity
    {
        private TableAttribute Table()
        {
            return Attribute.GetCustomAttribute(GetType(), typeof(TableAttribute)) as TableAttribute ?? new TableAttribute { TableName = "", Guid = "" };
        }

        public virtual string GetTableName()
        {
            return Table().TableName;
        }

        public virtual string GetTableId()
        {
            return Table().Guid;
        }
    }

    /// <summary>
    /// 实体对应的表名与主键字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string TableName { get; set; }
        public string Guid { get; set; }
    }
}
