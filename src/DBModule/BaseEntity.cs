namespace JALDERO.DBModule
{
    using System;

    /// <summary>
    /// 所有实体的基类，表名与主键取自 TableAttribute
    /// </summary>
    public class BaseEntity
    {
        public virtual string GetTableName()
        {
            TableAttribute ta = Attribute.GetCustomAttribute(GetType(), typeof(TableAttribute)) as TableAttribute;
            return ta == null ? "" : ta.TableName;
        }

        public virtual string GetTableId()
        {
            TableAttribute ta = Attribute.GetCustomAttribute(GetType(), typeof(TableAttribute)) as TableAttribute;
            return ta == null ? "" : ta.Guid;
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
