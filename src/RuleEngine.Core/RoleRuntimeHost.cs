/*
 * A new Jint engine per call keeps one script's globals out of the next. A DataTableBaseEntity is
 * exposed as its field dictionary rather than as the object. An unset or null msg yields "", and
 * script errors surface as Jint exceptions.
 */
namespace JALDERO.RuleEngine.Core
{
    using Jint;
    using Jint.Native;
    using JALDERO.DBModule;

    /// <summary>
    /// 执行规则脚本：entity 与 page 可在脚本中使用，返回 msg（规则通过时为 ""）
    /// </summary>
    public static class RoleRuntimeHost
    {
        public static string CheckData(BaseEntity entity, string script, object page)
        {
            Engine engine = new Engine();
            DataTableBaseEntity de = entity as DataTableBaseEntity;
            engine.SetValue("entity", de == null ? (object)entity : de.GetFieldValueList());
            engine.SetValue("page", page);
            engine.Execute(script);
            JsValue msg = engine.GetValue("msg");
            return msg.IsNull() || msg.IsUndefined() ? "" : msg.ToString();
        }
    }
}
