/*
 * Table and key names are settable properties here rather than attribute values, and field values
 * live in a case-insensitive dictionary sorted by name, so DialectFactory lists the columns
 * alphabetically. GetFieldValueList returns that same dictionary, which callers fill and read
 * directly.
 */
namespace JALDERO.DBModule
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 没有实体类的表中的一行：表名、主键和各字段的值
    /// </summary>
    public class DataTableBaseEntity : BaseEntity
    {
        private readonly SortedDictionary<string, object> fields = new SortedDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string TableName { get; set; }
        public string TableKey { get; set; }

        public SortedDictionary<string, object> GetFieldValueList()
        {
            return fields;
        }

        public override string GetTableName()
        {
            return TableName;
        }

        public override string GetTableId()
        {
            return TableKey;
        }
    }
}
