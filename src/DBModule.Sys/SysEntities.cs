/*
 * Settings rows are stored through the same TableAttribute mapping as any entity. Entity settings
 * use name as their key column, the grid settings table names no key, and SysUser holds nothing.
 */
namespace JALDERO.DBModule.Sys
{
    /// <summary>
    /// 实体设置：规则脚本与业务类（"assembly,type"）
    /// </summary>
    [Table(TableName = "t_set_entity", Guid = "name")]
    public class t_set_entity : BaseEntity
    {
        public string name { get; set; }
        public string role_script { get; set; }
        public string bussiness_config { get; set; }
    }

    /// <summary>
    /// 表格设置：每个实体的字段
    /// </summary>
    [Table(TableName = "t_set_datagrid")]
    public class t_set_datagrid : BaseEntity
    {
        public string name { get; set; }
        public string EntityName { get; set; }
        public string entity { get; set; }
    }

    public class SysUser
    {
    }
}
