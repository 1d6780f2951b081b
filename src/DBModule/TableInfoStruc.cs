namespace JALDERO.DBModule
{
    /// <summary>
    /// 视图 V_TableInfoStruc 的一行：表的一个字段，PKey 以 'Y' 开头的是主键
    /// </summary>
    [Table(TableName = "V_TableInfoStruc")]
    public class TableInfoStruc : BaseEntity
    {
        public string TableName { get; set; }
        public string ColName { get; set; }
        public string CType { get; set; }
        public string PKey { get; set; }
    }
}
