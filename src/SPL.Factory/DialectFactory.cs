/*
 * Builds and runs T-SQL for one entity. The columns are either the entity's readable and writable
 * public properties or a DataTableBaseEntity's dictionary, and the key is whichever of them
 * matches GetTableId regardless of case. Save, Update and Delete send values as @-named parameters
 * through DbSql.Execute and report whether any row was affected. SelectCommand and GetSqlCommand
 * write values into the text as literals instead. Dialects.GetDialect and both instance methods
 * only wrap an entity, which must derive from BaseEntity.
 */
namespace JALDERO.SPL.Factory
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using JALDERO.DAL;
    using JALDERO.DBModule;

    public static class Dialects
    {
        public static DialectFactory GetDialect(object entity)
        {
            return DialectFactory.instance(entity);
        }
    }

    /// <summary>
    /// 实体的 T-SQL 语句：表名与主键取自实体，字段为其属性（DataTableBaseEntity 为其字段）
    /// </summary>
    public class DialectFactory
    {
        private readonly BaseEntity entity;

        private DialectFactory(BaseEntity entity)
        {
            this.entity = entity;
        }

        public static DialectFactory instance(object entity)
        {
            // An object that is not a BaseEntity throws InvalidCastException here.
            return new DialectFactory((BaseEntity)entity);
        }

        public static DialectFactory instance<T>()
        {
            // T needs a public parameterless constructor; the new, empty entity only supplies the
            // table and key names.
            return instance(Activator.CreateInstance<T>());
        }

        private IList<KeyValuePair<string, object>> Fields()
        {
            DataTableBaseEntity de = entity as DataTableBaseEntity;
            if (de != null)
            {
                // The dictionary is sorted by name, so its columns come out alphabetically.
                return de.GetFieldValueList().ToList();
            }
            // Indexers and read-only or write-only properties are skipped; every other public
            // property becomes a column, null values included.
            return entity.GetType().GetProperties()
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(entity, null))).ToList();
        }

        private KeyValuePair<string, object> KeyField(IList<KeyValuePair<string, object>> fields)
        {
            // First throws InvalidOperationException when no field matches the key name, for
            // example when the class has no TableAttribute and the key name is empty.
            return fields.First(f => string.Equals(f.Key, entity.GetTableId(), StringComparison.OrdinalIgnoreCase));
        }

        private string InsertCommand(IList<KeyValuePair<string, object>> fields, Func<KeyValuePair<string, object>, string> value)
        {
            return "insert into " + entity.GetTableName() + " (" + string.Join(",", fields.Select(f => f.Key)) +
                ") values (" + string.Join(",", fields.Select(value)) + ")";
        }

        public bool Save()
        {
            IList<KeyValuePair<string, object>> fs = Fields();
            // A Customer gives "insert into customer (id,name,amount) values (@id,@name,@amount)",
            // with each field passed as its parameter.
            return DbSql.Execute(InsertCommand(fs, f => "@" + f.Key), fs) > 0;
        }

        public bool Update()
        {
            IList<KeyValuePair<string, object>> fs = Fields();
            string key = KeyField(fs).Key;
            // Every non-key field is written, nulls included, e.g. "update customer set
            // name=@name,amount=@amount where id=@id". key holds the field's own spelling, so the
            // exact != comparison is enough to exclude it.
            return DbSql.Execute("update " + entity.GetTableName() + " set " +
                string.Join(",", fs.Where(f => f.Key != key).Select(f => f.Key + "=@" + f.Key)) + " where " + key + "=@" + key, fs) > 0;
        }

        public bool Delete()
        {
            KeyValuePair<string, object> kf = KeyField(Fields());
            // Only the key's value is bound.
            return DbSql.Execute("delete from " + entity.GetTableName() + " where " + kf.Key + "=@" + kf.Key, new[] { kf }) > 0;
        }

        public bool Delete(string condition)
        {
            // The condition goes in as written; an empty one leaves a bare where, which the
            // database rejects.
            return DbSql.Execute("delete from " + entity.GetTableName() + " where " + condition) > 0;
        }

        public string SelectCommand(string id)
        {
            // The id is always quoted as text, e.g. "abc" gives "select * from customer where
            // id='abc'".
            return SelectAllCommand() + " where " + entity.GetTableId() + "=" + Literal(id);
        }

        public string SelectAllCommand()
        {
            return "select * from " + entity.GetTableName();
        }

        /// <summary>
        /// insert 语句的文本，值直接写入
        /// </summary>
        public string GetSqlCommand()
        {
            return InsertCommand(Fields(), f => Literal(f.Value));
        }

        /// <summary>
        /// Worked forms: null or DBNull gives NULL, true gives 1, a DateTime gives '2026-12-01
        /// 00:00:00.000', O'Neil gives 'O''Neil', a Guid is quoted, and 2.5m gives 2.5 with an
        /// invariant dot.
        /// </summary>
        private static string Literal(object value)
        {
            if (value == null || value is DBNull)
            {
                return "NULL";
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            }
            if (value is string || value is Guid || value is char)
            {
                return "'" + value.ToString().Replace("'", "''") + "'";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
