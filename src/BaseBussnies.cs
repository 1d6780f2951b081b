/*
 * Provides a generic business layer over the ORM. Each instance wraps one entity, gets a dialect
 * from Dialects.GetDialect or DialectFactory.instance<T> to build SQL, and runs that SQL through
 * ObjectMapper or TObject<T> to get entities, lists or DataTables. Condition reads build "select
 * all … where Condition" and pass it to the GetEntityBySqlComm/GetEntitysBySqlComm family, which
 * applies the shared iTop and Order settings. Paging reads use PageIndex, PageSize, Order and
 * Desc. CreateInstance picks a subclass from the t_set_entity row for an entity name, and
 * RunScript wraps that row's role_script for RoleRuntimeHost.
 */
namespace JALDERO.Bussiness
{
    using JALDERO.DBModule;
    using JALDERO.Common;
    using JALDERO.SPL.ORM;
    using JALDERO.SPL.Factory;
    
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JALDERO.DBModule.Sys;
    using System.Data;
    using System.Text.RegularExpressions;
    using JALDERO.Lite;
    using JALDERO.RuleEngine.Core;

    /// <summary>
    /// iTop, Order, Desc, PageIndex and PageSize are instance state, so they carry over between
    /// calls on the same object and must be set before the reads that use them.
    /// </summary>
    public class BaseBussnies        
    {
        /// <summary>
        /// 2019-9-18 
        /// 想统一基础业务逻辑
        /// </summary>
        private BaseEntity _entity;
        /// <summary>
        /// The parameterless Insert, Update and delete and the non-generic reads take their
        /// dialect, table and mapping type from this. It is null after the parameterless
        /// constructor.
        /// </summary>
        public BaseEntity entity { get { return _entity; } set { _entity = value; } }
        public BaseBussnies(BaseEntity entitys)
        {
            entity = entitys;
        }

        public BaseBussnies CreateBussniess(string entityName)
        {
            return CreateInstance(entityName);
        }
        /// <summary>
        /// Uses the runtime class name of the wrapped entity as the t_set_entity name, so entity
        /// must be set.
        /// </summary>
        public BaseBussnies CreateBussniess()
        {
            return CreateInstance(entity.GetType().Name);
        }

        public BaseBussnies()
        {
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' SQL literal: ab'c becomes
        /// ab''c. Null stays null, and null concatenates as an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Any exception from the dialect's Save reaches the caller; only the out-msg overload
        /// catches.
        /// </summary>
        public virtual bool Insert(object entitys)
        {
            DialectFactory df = Dialects.GetDialect(entitys);
            return df.Save();
           
           
        }

        /// <summary>
        /// Turns an exception into false plus its message; on success msg stays empty. The call is
        /// virtual, so a subclass override of Insert(object) runs here.
        /// </summary>
        public virtual bool Insert(object entitys, out string msg)
        {
            msg = "";
            try
            {
                return Insert(entitys);
            }
            catch(Exception x)
            {
                msg = x.Message;
                return false;
            }
        }

        /// <summary>
        /// Routes through the virtual Insert(object) with the wrapped entity.
        /// </summary>
        public virtual bool Insert()
        {
            return Insert(entity);
        }

        public virtual bool Insert(out string msg)
        {
            return Insert(entity, out msg);
        }

        /// <summary>
        /// Exceptions from the dialect's Update reach the caller.
        /// </summary>
        public virtual bool Update(object entitys)
        {
            
            DialectFactory df = Dialects.GetDialect(entitys);
            return df.Update();
        }

        /// <summary>
        /// Same pattern as Insert: an exception becomes false plus its message.
        /// </summary>
        public virtual bool Update(object entitys, out string msg)
        {
            msg = "";
            try
            {
                return Update(entitys);
            }
            catch(Exception x)
            {
                msg = x.Message;
                return false;
            }
        }

        public virtual bool Update()
        {
            return Update(entity);
        }

        public virtual bool Update(out string msg)
        {
            return Update(entity, out msg);
        }

        /// <summary>
        /// Exceptions from the dialect's Delete reach the caller.
        /// </summary>
        public virtual bool delete(object entitys)
        {
            DialectFactory df = Dialects.GetDialect(entitys);
            return df.Delete();
        }

        /// <summary>
        /// An exception becomes false plus its message; msg stays empty on success.
        /// </summary>
        public virtual bool delete(object entitys, out string msg)
        {
            msg = "";
            try
            {
                return delete(entitys);
            }
            catch(Exception x)
            {
                msg = x.Message;
                return false;
            }
        }

        public virtual bool delete()
        {
            return delete(entity);
        }

        /// <summary>
        /// Deletes by a caller-supplied condition on the wrapped entity's dialect rather than by
        /// the entity's own key; the string is passed through as given.
        /// </summary>
        public virtual bool delete(string condition)
        {
            DialectFactory df = Dialects.GetDialect(entity);
            return df.Delete( condition);
        }

        /// <summary>
        /// An empty or null id returns null before any query. Errors while building or running the
        /// query are also caught and return null.
        /// </summary>
        public virtual BaseEntity GetEntityById(string id)
        {
            if (id == "" || id == null)
            {
                return null;
            }

            try
            {
                DialectFactory df = Dialects.GetDialect(entity);
                
                // The dialect builds the by-id query, and GetEntityBySqlComm maps the result onto
                // the wrapped entity's type.
                string sql = df.SelectCommand(id);
                return GetEntityBySqlComm(sql) as BaseEntity;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up t_set_entity by name on a bare instance. That works because the generic
        /// condition read uses only the dialect for t_set_entity, not entity. bussiness_config is
        /// split on commas, and its first two parts go to Reflection.CreateInstance; for example,
        /// "A,B" gives CreateInstance("A","B"). A missing row, a null config, fewer than two parts
        /// or a thrown error falls back to a plain BaseBussnies. A created object that is not a
        /// BaseBussnies becomes null through the as-cast, and that null is returned.
        /// </summary>
        public static BaseBussnies CreateInstance(string entityName)
        {
            t_set_entity se = new BaseBussnies()
                    .GetEntityByCondition<t_set_entity>("name='" + SqlText(entityName) + "'");
            if (se != null)
            {
                if (se.bussiness_config != null)
                {
                    try
                    {
                        string[] config = se.bussiness_config.Split(',');
                        return Reflection.CreateInstance( config[0],  config[1]) as BaseBussnies;
                    }
                    catch
                    {
                    }
                }
            }
            return new BaseBussnies();
        }

        /// <summary>
        /// Creates a throwaway T only to ask GetTableId for the key column, then filters without
        /// quotes: id 42 gives "&lt;key&gt;=42". T needs a public parameterless constructor and
        /// must derive from BaseEntity, or be is null and GetTableId throws.
        /// </summary>
        public virtual T GetEntityById<T>(int id)
        {
            BaseEntity be = Activator.CreateInstance<T>() as BaseEntity;
            return GetEntityByCondition<T>(be.GetTableId() + "=" + id);
        }

        /// <summary>
        /// Null or empty SQL, and any exception, give null.
        /// </summary>
        public virtual object GetEntityBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }
            try
            {
                ObjectMapper om = new ObjectMapper(entity); 
                om.SqlComm = SqlComm;
                return om.DataTableToObject();
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Same as the int overload, but the Guid is quoted so it is compared as a string literal.
        /// </summary>
        public virtual T GetEntityById<T>(Guid id)
        {
            BaseEntity be = Activator.CreateInstance<T>() as BaseEntity;
            return GetEntityByCondition<T>(be.GetTableId() + "='" + id.ToString() + "'");
        }

        /// <summary>
        /// Builds the mapper from a fresh T, so no wrapped entity is needed. Empty SQL or any
        /// exception gives default(T), which is null for reference types.
        /// </summary>
        public virtual T GetEntityBySqlComm<T>(string SqlComm)
        {
            
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return default(T);
            }
            try
            {
                ObjectMapper om = new ObjectMapper(Activator.CreateInstance<T>(),SqlComm);
                om.SqlComm = SqlComm;
                return (T)om.DataTableToObject();
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// The base version adds no restriction and returns an empty condition.
        /// </summary>
        public virtual string GetRoleCondition(SysUser User, string EntityName, Guid functionID)
        {
            return "";
        }

        /// <summary>
        /// The parameter hides the entity property, so the dialect comes from the argument, not the
        /// wrapped entity.
        /// </summary>
        public virtual string GetSqlCommand(BaseEntity entity)
        {
            DialectFactory df = Dialects.GetDialect(entity);
            return df.GetSqlCommand();
        }

        /// <summary>
        /// Empty input and any exception give null. Order is appended as " Order by &lt;Order&gt;".
        /// Neither iTop nor Order is reset here, so both apply to every later list read on this
        /// instance.
        /// </summary>
        public virtual IList<BaseEntity> GetEntitysBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }
            try
            {
                // Only the first case-insensitive "select" in the text is rewritten: iTop 10 turns
                // "select * from T" into "select top 10 * from T".
                SqlComm = iTop > 0 ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop, 1) : SqlComm;
                string order = Order == "" || Order == null ? "" : " Order by " + Order;
                ObjectMapper om = new ObjectMapper( entity);
                om.SqlComm = SqlComm + " " + order;
                return om.DatatableToObject();
            }
            catch( Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same rewrite as the non-generic version, but TObject&lt;T&gt; maps the rows, so no
        /// wrapped entity is needed.
        /// </summary>
        public virtual IList<T> GetEntitysBySqlComm<T>(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }
            try
            {
                SqlComm = iTop > 0 ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop, 1) : SqlComm;
                string order = Order == "" || Order == null ? "" : " Order by " + Order;
                TObject<T> om = new TObject<T>(SqlComm);
                om.SqlComm = SqlComm + " " + order;
                return om.DatatableToObject<T>();
            }
            catch( Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Reads one table's column metadata rows from the V_TableInfoStruc view.
        /// </summary>
        public IList<TableInfoStruc> GetTableInfoStruc(string tableName)
        {
            return GetEntitysBySqlComm<TableInfoStruc>("select * from V_TableInfoStruc where +TableName='" + SqlText(tableName) + "'");
        }
        /// <summary>
        /// Looks for the metadata column whose PKey starts with "Y". If the query yields null, it
        /// falls back to the name of the first t_set_datagrid row for the entity. When the name has
        /// a dot after its first character, the second dot-separated part is used: "dbo.Orders"
        /// looks up "Orders". First() throws if that lookup finds nothing.
        /// </summary>
        public string GetTableKey(string tableName)
        {
            IList<TableInfoStruc> tks = GetEntitysBySqlComm<TableInfoStruc>("select * from V_TableInfoStruc where TableName='" + SqlText(tableName) + "' and Substring(PKey,1,1)='Y'");
            if (tks == null)
            {
                
                if(tableName.IndexOf('.')>0)
                {
                    return GetEntitys<t_set_datagrid>("entity='" + SqlText(tableName.Split('.')[1]) + "'").First().name;
                }
                else
                {
                    return GetEntitys<t_set_datagrid>("entity='" + SqlText(tableName) + "'").First().name;
                }
            }
            // Only a non-null list reaches this line; First() throws when the list is empty.
            return tks==null?"ID":tks.First().ColName;
        }

        /// <summary>
        /// Builds the mapper without an entity; the table name alone drives the read.
        /// </summary>
        public virtual DataTable GetDTByTable(string tableName)
        {
            ObjectMapper om = new ObjectMapper(null);
            return om.GetDataTableByTableName(tableName);
        }
        /// <summary>
        /// Returns raw rows without entity mapping; empty SQL or any exception gives null.
        /// </summary>
        public virtual DataTable GetDataBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }
            try
            {
                ObjectMapper om = new ObjectMapper(entity);
                om.SqlComm = SqlComm;
                return om.GetDataBySqlComm();
            }
            catch
            {
                return null;
            }
        }
        public virtual DataTable GetDTStuceByTable(string tableName)
        {
            ObjectMapper om = new ObjectMapper(null);
            return om.GetDTStrucByTableName(tableName);
        }

        /// <summary>
        /// An empty Order is replaced by the entity key and kept on the instance, so later reads
        /// reuse it. Desc is not applied in this overload. ROW_NUMBER numbers the filtered rows,
        /// and TOP PageSize takes those after (PageIndex-1)*PageSize: PageIndex 3 with PageSize 20
        /// gives rows 41–60. Any exception gives null.
        /// </summary>
        public virtual IList<BaseEntity> GetEntitysSplitPage(string Condition)
        {
            Order = Order == "" || Order == null ? entity.getKey() : Order;
            string SqlComm = string.Empty;
            try
            {
                string order = String.IsNullOrEmpty(Order) ? "" : "( Order by " + Order + " ) ";
                SqlComm = "SELECT TOP " + PageSize.ToString() + " * FROM  (  SELECT ROW_NUMBER() OVER" + order + " AS RowNumber,* FROM " + entity.getTableName() +
                    (String.IsNullOrEmpty(Condition) ? "" : " where " + Condition) + ") A WHERE RowNumber > " + (PageIndex - 1) * PageSize + " order by RowNumber";

                ObjectMapper om = new ObjectMapper(entity);

                om.SqlComm = SqlComm;
                return om.DatatableToObject();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetEntitys(Condition), an empty Condition is not special-cased and " where " is
        /// still appended.
        /// </summary>
        public virtual IList<BaseEntity> GetEntitysByCondition(string Condition)
        {
            DialectFactory df = Dialects.GetDialect(entity);
            return GetEntitysBySqlComm(df.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// Builds an empty DataTable with one column per metadata row, each typed by CovertDBType
        /// from CType. A null metadata list throws in the foreach.
        /// </summary>
        public DataTable CreateDataTable( string tableName)
        {
            IList<TableInfoStruc> tfs = GetTableInfoStruc( tableName);
            DataTable tt = new DataTable();
            foreach(TableInfoStruc t in tfs)
            {
                tt.Columns.Add(t.ColName, Globals.CovertDBType(t.CType));
            }
            return tt;
        }

        /// <summary>
        /// Same as the overload above, but also returns the metadata so callers can convert values
        /// by column type.
        /// </summary>
        public DataTable CreateDataTable(string tableName,out IList<TableInfoStruc> tf)
        {
            IList<TableInfoStruc> tfs = GetTableInfoStruc(tableName);
            DataTable tt = new DataTable();
            foreach (TableInfoStruc t in tfs)
            {
                tt.Columns.Add(t.ColName, Globals.CovertDBType(t.CType));
            }
            tf= tfs;
            return tt;
        }

        /// <summary>
        /// Fills a single new row from the JSON keys. Each key must name a column, since the
        /// DataRow indexer throws on unknown names. Each value is converted from its string form
        /// using that column's CType, and non-string values reach CovertValue as null through the
        /// as-cast.
        /// </summary>
        public virtual DataTable GetSingleRowDT(string tableName,string Json)
        {
            Dictionary<string, object> ds = Json.ConvertToDictionary();
            IList<TableInfoStruc> tfs;
            DataTable tt = CreateDataTable(tableName, out tfs);
            DataRow dr = tt.NewRow();
            foreach (var field in ds)
            {
                string type= tfs.Where(p => p.ColName== field.Key).Select(p => p.CType).FirstOrDefault();
                dr[field.Key] = Globals.CovertValue( type,field.Value as string);
            }
            tt.Rows.Add(dr); 
            return tt;
        }

        /// <summary>
        /// Reads every row of the wrapped entity's table, subject to iTop and Order.
        /// </summary>
        public virtual IList<BaseEntity> GetEntitys()
        {
            DialectFactory df = Dialects.GetDialect(entity);
            return GetEntitysBySqlComm(df.SelectAllCommand());
        }
        /// <summary>
        /// Uses the dialect for T, independent of the wrapped entity.
        /// </summary>
        public virtual IList<T> GetEntitys<T>()
        {
            DialectFactory df = DialectFactory.instance<T>();
            return GetEntitysBySqlComm<T>(df.SelectAllCommand());
        }

        /// <summary>
        /// A null or empty Condition falls back to reading all rows instead of appending an empty
        /// where clause.
        /// </summary>
        public virtual IList<BaseEntity> GetEntitys(string Condition)
        {
            if (Condition == null || Condition == string.Empty)
            {
                return GetEntitys();
            }

            DialectFactory df = Dialects.GetDialect(entity);
            return GetEntitysBySqlComm(df.SelectAllCommand() + " where " + Condition);
        }
        public virtual IList<T> GetEntitys<T>(string Condition)
        {
            if (Condition == null || Condition == string.Empty)
            {
                return GetEntitys<T>();
            }

            DialectFactory df = DialectFactory.instance<T>();
            return GetEntitysBySqlComm<T>(df.SelectAllCommand() + " where " + Condition);
        }

        /// <summary>
        /// A bare object serves as the mapper's entity, so only SqlComm shapes the XML.
        /// </summary>
        public virtual string BuildXmlFile(string SqlComm)
        {
            ObjectMapper om = new ObjectMapper(new object(),SqlComm);
            return om.BuildXmlFile();
        }
         
        /// <summary>
        /// Issues one query per id, in order. Ids that are empty or fail to load add null, so the
        /// result matches the input in length and order. An empty array gives null.
        /// </summary>
        public  virtual IList<BaseEntity> GetEntitysByIds(string[] id)
        {
            if(id.Length ==0)
            {
                return null;
            }
            IList<BaseEntity> list = new List<BaseEntity>();
            for (int i = 0; i < id.Length ; i++)
            {
                BaseEntity be = GetEntityById(id[i]);
                list.Add(be);
            }
            return list;
        }

        public virtual object GetEntityByCondition(string Condition)
        {
            DialectFactory df = Dialects.GetDialect(entity);
            return GetEntityBySqlComm(df.SelectAllCommand() + " where " + Condition);
        }
        public virtual T GetEntityByCondition<T>(string Condition)
        {
            DialectFactory df = DialectFactory.instance<T>();
            return GetEntityBySqlComm<T>(df.SelectAllCommand() + " where " + Condition);
        }
        /// <summary>
        /// With a null entity, only the parameterless CheckData runs. Otherwise the rule script
        /// runs first, and CheckData() is consulted only when the script returns an empty message.
        /// Exceptions from RunScript propagate here.
        /// </summary>
        [Obsolete("不要再override此方法了")]
        public virtual string CheckData(BaseEntity entity)
        {
            if (entity == null)
                return CheckData();
           
                string msg = RunScript(entity,null);
                if (string.IsNullOrEmpty(msg))
                    return CheckData();
                else
                    return msg;
            
        }
        //此业务逻辑的入口函数b
        public virtual string CheckData(BaseEntity entity,object page)
        {
            // Returns the script's message, an empty string when no script applies, or the
            // exception text if loading or running the script throws.
            string msg = "";
            try
            {
                msg = RunScript(entity,page);
                
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return msg;

        }
        /// <summary>
        /// DataTable-backed entities are matched to t_set_entity by table name, other entities by
        /// CLR class name. No row or an empty role_script means no check.
        /// </summary>
        public string RunScript(BaseEntity entity,object page)
        {
            t_set_entity se = null;
            if (entity is DataTableBaseEntity)//datatable
            {
                se =this.GetEntityByCondition<t_set_entity>("name='"+SqlText(entity.GetTableName())+"'");
            }
            else
            {
                se =
                this.GetEntityByCondition<t_set_entity>("name='" + entity.GetType().Name + "'");
            }
            if (se == null || string.IsNullOrEmpty(se.role_script))
            {
                return "";
            }
                // Puts role_script inside check(e) and stores func(entity) in msg, so the script
                // sees the entity as e and its return value becomes the result. Replace is used
                // instead of string.Format, so braces need no escaping. Stored "[B]" markers
                // become single quotes.
                string check = "msg='';\r\n" +
 "                               function check(e){\r\n                                    {0}\r\n" +
                        "                                   }\r\n                               func = check;\r\n                " +
                               "               msg = func(entity);\r\n" + "                               ";
                check = check.Replace("{0}", se.role_script).Replace("[B]","'");
           
            // The message from RoleRuntimeHost is returned unchanged.
            return RoleRuntimeHost.CheckData(entity, check,page);
        }

        /// <summary>
        /// The base hooks return an empty string, which the CheckData paths treat as passing.
        /// </summary>
        public virtual string CheckData()
        {
            return "";
        }

        /// <summary>
        /// 修改判断
        /// </summary>
        /// <returns></returns>
        public virtual string EditCheckData()
        {
            return "";
        }
        public virtual string DeleteCheckData()
        {
            return "";
        }
        /// <summary>
        /// Null is empty for any type. An empty string counts only when DataType starts with
        /// "String", and then obj must be a string or the cast throws. Whitespace and zero are not
        /// empty.
        /// </summary>
        public bool isEmpty(object obj,string DataType)
        {
            if(obj == null)
            {
                return true;
            }
            if (DataType.IndexOf("String") == 0)
            {
                if ((string)obj == string.Empty)
                {
                    return true;
                }
            }
            
            return false;

        }

        /// <summary>
        /// Resolves the key column name. For DataTable-backed entities, a preset TableKey wins,
        /// then the metadata column whose PKey starts with "Y", then the first t_set_datagrid row.
        /// That last branch sets Order to iOrder and Desc to No on the instance, so the lookup
        /// sorts by iOrder and later reads keep that order. Class entities return the Guid of their
        /// first TableAttribute, or an empty string.
        /// </summary>
        public string GetGuids()
        {
            if(entity is DataTableBaseEntity)
            {
                DataTableBaseEntity dte = (DataTableBaseEntity)entity;
                if (!string.IsNullOrEmpty(dte.TableKey))
                {
                    return dte.TableKey;
                }
                TableInfoStruc tb = GetEntityByCondition<TableInfoStruc>("TableName='"+SqlText(dte.TableName)+ "' and Substring(PKey,1,1)='Y'");
                if(tb ==null)
                {
                    Order = "iOrder";
                    Desc = "No";
                    return this.GetEntitys<t_set_datagrid>("EntityName='" + SqlText(dte.TableName) + "'").First().name;
                }
                else
                {
                    return tb.ColName;
                }

            }
            else
            {
                Type t = entity.GetType();
                object[] attributes = t.GetCustomAttributes(true);
                foreach (Attribute attribute in attributes)
                {
                    TableAttribute tb = attribute as TableAttribute;
                    if (null != tb)
                    {
                        return tb.Guid;
                    }
                }

                return "";
            }
        }

        public string[] GetKey()
        {
            return GetKey(entity.getTableName());
        }
        /// <summary>
        /// Returns a two-slot array holding the key column name and its CType. Both slots stay null
        /// when no key row exists; the array itself is never null.
        /// </summary>
        public string[] GetKey( string tableName )
        {
            string[] key = new string[2];
            TableInfoStruc tb = GetEntityByCondition<TableInfoStruc>("TableName='" + SqlText(tableName) + "' and Substring(PKey,1,1)='Y'");
            if(tb !=null)
            {
                key[0] = tb.ColName;
                key[1] = tb.CType;
            }
            return key;
        }
        /// <summary>
        /// Pages over the whole table without a filter. Desc "Yes" sorts descending and any other
        /// value ascending: Order "Name" with Desc "Yes" gives OVER( Order by Name Desc). The outer
        /// query is not re-sorted by RowNumber.
        /// </summary>
        public virtual IList<BaseEntity> GetEntitysSplitPage()
        {
            string SqlComm = string.Empty;
            try
            {
                string order = Order == "" || Order == null ? "" : "( Order by " + Order + " ";
                order = order == "" ? " " : order + (Desc == "Yes" ? " Desc) " : " Asc) ");
                SqlComm = "SELECT TOP " + PageSize.ToString()
                    + " * FROM  (   SELECT ROW_NUMBER() OVER" + order + " AS RowNumber,* FROM " + entity.getTableName() + ") A WHERE RowNumber > " +
                    (PageIndex - 1) * PageSize;

                ObjectMapper om = new ObjectMapper( entity);
                om.SqlComm = SqlComm;
                return om.DatatableToObject();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the result of ExecuteSqlTran; exceptions propagate.
        /// </summary>
        public int RunSqlCommand(string SqlCommand)
        {
            DAL.DbSql dbsql = new DAL.DbSql();
            return dbsql.ExecuteSqlTran(SqlCommand);
        }

        /// <summary>
        /// On failure, returns -1, fills msg with the exception source and message, and writes msg
        /// and the SQL text between marker lines to XTrace.
        /// </summary>
        public int RunSqlCommand(string SqlCommand, out string msg)
        {
            msg = "";
            try
            {
                return RunSqlCommand(SqlCommand);
      
            }
            catch(Exception ex)
            {
                msg = "信息源:" + ex.Source + "\r\n消息:" + ex.Message;
                Log.XTrace.WriteLine("-------------------------------SqlCommand Error---------------------------------");
                Log.XTrace.WriteLine(msg);
                Log.XTrace.WriteLine(SqlCommand);
                Log.XTrace.WriteLine("-------------------------------SqlCommand Error---------------------------------");
                return -1;
            }
        }

        public DataSet RunProcedure(string storedProcName, IDataParameter[] parameters)
        {
            DAL.DbSql dbsql = new DAL.DbSql();
            return dbsql.RunProcedure(storedProcName, parameters,true);
        }

        /// <summary>
        /// Opens a database from the "ConnString" setting for this one call. The result set is
        /// returned after that database is disposed.
        /// </summary>
        public IResultSet RunProcedure(string storeProcName,params object[] para)
        {
            IResultSet rs = null;
            using (IDb db = DBHelper.CreateDb("ConnString"))

            {
                rs = db.Exec(storeProcName, para);
            }
            return rs;
        }

        /// <summary>
        /// A positive value rewrites the first select in list reads to "select top iTop"; zero or
        /// negative leaves the SQL unchanged.
        /// </summary>
        private int _iTop;
        public virtual int iTop {
            get
            {
                return _iTop;
            }
            set
            {
                _iTop = value;
            }

        }     

        /// <summary>
        /// ORDER BY text for list and paging reads; null or empty means no ordering, except in the
        /// conditional paging read, which fills in the key.
        /// </summary>
        public virtual string Order {
            get
            {
                return _Order;
            }
            set
            {
                _Order = value;
            }

        }
        private string _Order;
        /// <summary>
        /// Only the unfiltered paging read checks this, and only "Yes" means descending.
        /// </summary>
        public virtual string Desc {
            get
            {
                return _Desc;
            }
            set
            {
                _Desc = value;
            }

        }
        private string _Desc;
        /// <summary>
        /// 1-based page number; page n starts after (n-1)*PageSize rows.
        /// </summary>
        public virtual int PageIndex
        {
            get
            {
                return _PageIndex;
            }
            set
            {
                _PageIndex = value;
            }

        }
        private int _PageIndex;
        /// <summary>
        /// The TOP count in both paging reads.
        /// </summary>
        public virtual int PageSize {
            get
            {
                return _PageSize;
            }
            set
            {
                _PageSize = value;
            }
            
        }
        private int _PageSize;
    }
}
