/*
 * Runs SqlComm or a table-wide select through DbSql.Query and turns the rows into fresh objects
 * shaped like the entity passed in, which is never filled itself. A DataTableBaseEntity yields new
 * DataTableBaseEntity rows carrying its table and key names; any other entity yields new instances
 * of its type, filled property by property. TObject<T> reuses the same row mapping through
 * ToObjects. The list methods give null, not an empty list, when there are no rows.
 */
namespace JALDERO.SPL.ORM
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using JALDERO.Common;
    using JALDERO.DAL;
    using JALDERO.DBModule;

    /// <summary>
    /// 把 SqlComm 的结果映射成实体：字段按名称（不分大小写）对应属性，DBNull 为默认值，没有属性的字段略过
    /// </summary>
    public class ObjectMapper
    {
        private readonly object entity;

        public ObjectMapper(object entity) : this(entity, null)
        {
        }

        public ObjectMapper(object entity, string sqlComm)
        {
            this.entity = entity;
            SqlComm = sqlComm;
        }

        public string SqlComm { get; set; }

        public DataTable GetDataBySqlComm()
        {
            return DbSql.Query(SqlComm);
        }

        public object DataTableToObject()
        {
            DataTable dt = GetDataBySqlComm();
            // Only the first row is mapped; no rows gives null.
            return dt.Rows.Count == 0 ? null : ToObject(dt.Rows[0]);
        }

        public IList<BaseEntity> DatatableToObject()
        {
            IList<object> os = ToObjects();
            return os == null ? null : os.Cast<BaseEntity>().ToList();
        }

        internal IList<object> ToObjects()
        {
            DataTable dt = GetDataBySqlComm();
            // An empty result gives null rather than an empty list, so callers must check for
            // null.
            return dt.Rows.Count == 0 ? null : dt.Rows.Cast<DataRow>().Select(ToObject).ToList();
        }

        private object ToObject(DataRow row)
        {
            DataTableBaseEntity de = entity as DataTableBaseEntity;
            if (de != null)
            {
                DataTableBaseEntity d = new DataTableBaseEntity { TableName = de.TableName, TableKey = de.TableKey };
                foreach (DataColumn c in row.Table.Columns)
                {
                    // DBNull is stored as null; keys keep the result's spelling, but lookups
                    // ignore case.
                    d.GetFieldValueList()[c.ColumnName] = row[c] == DBNull.Value ? null : row[c];
                }
                return d;
            }
            // The entity type needs a public parameterless constructor.
            object o = Activator.CreateInstance(entity.GetType());
            foreach (DataColumn c in row.Table.Columns)
            {
                PropertyInfo p = o.GetType().GetProperty(c.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Columns without a writable property are skipped, and DBNull leaves the property
                // at its default, e.g. a NULL amount stays 0.
                if (p != null && p.CanWrite && row[c] != DBNull.Value)
                {
                    // ChangeType fits the provider's value to the property, e.g. uniqueidentifier
                    // text becomes a Guid.
                    p.SetValue(o, Globals.ChangeType(row[c], p.PropertyType));
                }
            }
            return o;
        }

        public DataTable GetDataTableByTableName(string tableName)
        {
            return DbSql.Query("select * from " + tableName);
        }

        public DataTable GetDTStrucByTableName(string tableName)
        {
            // top 0 returns no rows but keeps every column, so the table carries only its
            // structure.
            return DbSql.Query("select top 0 * from " + tableName);
        }

        public string BuildXmlFile()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(GetDataBySqlComm());
            // GetXml writes the data without a schema: one element per row, with a child element
            // per column that is not null.
            return ds.GetXml();
        }
    }

    /// <summary>
    /// 以 ObjectMapper 同样的映射，把 SqlComm 的结果转成 IList&lt;T&gt;
    /// </summary>
    public class TObject<T>
    {
        public TObject(string sqlComm)
        {
            SqlComm = sqlComm;
        }

        public string SqlComm { get; set; }

        public IList<TResult> DatatableToObject<TResult>()
        {
            // A new TResult is the prototype, so TResult needs a public parameterless constructor.
            IList<object> os = new ObjectMapper(Activator.CreateInstance<TResult>(), SqlComm).ToObjects();
            return os == null ? null : os.Cast<TResult>().ToList();
        }
    }
}
