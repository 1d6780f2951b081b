/*
 * Reflection and conversion helpers shared by the mapping and table code. CovertValue turns text
 * into a typed value: it first maps the SQL Server type name through CovertDBType, then converts
 * with ChangeType, so ("decimal", "2.5") gives 2.5m and ("int", "") gives DBNull. ChangeType is
 * also used by the row mapper to fit provider values to property types.
 */
namespace JALDERO.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.Json;

    public static class Globals
    {
        public static object GetPropertyValue(object obj, string propertyName)
        {
            // IgnoreCase lets a column spelled Name find a property name; a missing property gives
            // null rather than an exception.
            System.Reflection.PropertyInfo pi = obj.GetType().GetProperty(propertyName,
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
            return pi == null ? null : pi.GetValue(obj, null);
        }

        /// <summary>
        /// SQL Server 的类型名对应的 .NET 类型
        /// </summary>
        public static Type CovertDBType(string dbType)
        {
            // Matching ignores case, so "DECIMAL" maps like "decimal"; null and any name not
            // listed fall through to string.
            switch ((dbType ?? "").ToLower())
            {
                case "int": return typeof(int);
                case "bigint": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "decimal": case "numeric": case "money": case "smallmoney": return typeof(decimal);
                case "float": return typeof(double);
                case "real": return typeof(float);
                case "datetime": case "datetime2": case "smalldatetime": case "date": return typeof(DateTime);
                case "uniqueidentifier": return typeof(Guid);
                default: return typeof(string);
            }
        }

        /// <summary>
        /// 把文本转换成该 SQL Server 类型的值，空值为 DBNull
        /// </summary>
        public static object CovertValue(string type, string value)
        {
            // Empty text becomes DBNull before any conversion is tried, so a blank value for a
            // numeric or date column never reaches the parser.
            if (string.IsNullOrEmpty(value))
            {
                return DBNull.Value;
            }
            return ChangeType(value, CovertDBType(type));
        }

        internal static object ChangeType(object value, Type type)
        {
            // For Nullable<T> the underlying T is targeted, e.g. decimal? converts to decimal.
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            // A value that is already of the target type is returned unchanged.
            if (t.IsInstanceOfType(value))
            {
                return value;
            }
            // Convert.ChangeType has no Guid conversion, so a Guid is parsed from the value's text
            // instead.
            if (t == typeof(Guid))
            {
                return new Guid(value.ToString());
            }
            // InvariantCulture makes "2.5" parse with a dot on any machine culture; text that does
            // not fit the type throws FormatException.
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 平面 JSON 对象转成字典，每个值为其文本
        /// </summary>
        public static Dictionary<string, object> ConvertToDictionary(this string json)
        {
            Dictionary<string, object> ds = new Dictionary<string, object>();
            // Parse throws JsonException on malformed text, and EnumerateObject throws when the
            // root is not an object.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    // Strings keep their unquoted text and null stays null; numbers, booleans and
                    // nested values keep their raw JSON, e.g. 2.5 gives "2.5" and true gives
                    // "true". A repeated name keeps its last value.
                    ds[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                        : p.Value.ValueKind == JsonValueKind.Null ? null : p.Value.GetRawText();
                }
            }
            return ds;
        }
    }

    public static class Reflection
    {
        public static object CreateInstance(string assembly, string type)
        {
            // With throwOnError true, a type missing from the loaded assembly throws instead of
            // returning null; the type needs a public parameterless constructor.
            return Activator.CreateInstance(System.Reflection.Assembly.Load(assembly).GetType(type, true));
        }
    }
}
