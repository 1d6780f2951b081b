namespace JALDERO.Bussiness
{
    using JALDERO.DBModule;
    using JALDERO.Common;
    using JALDERO.SPL.ORM;
    using JALDERO.SPL.Factory;
    
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using JALDERO.DBModule.Sys;
    using System.Data;
    using System.Text.RegularExpressions;
    using JALDERO.Lite;
    using JALDERO.RuleEngine.Core;

    public class BaseBussnies        
    {
        /// <summary>
        /// 2019-9-18 
        /// 想统一基础业务逻辑
        /// </summary>
        private BaseEntity b;
        public BaseEntity entity { get { return b; } set { b = value; } }
        public BaseBussnies(BaseEntity entitys)
        {
            entity = entitys;
        }

        public BaseBussnies CreateBussniess(string entityName)
        {
            return CreateInstance(entityName);
        }
        public BaseBussnies CreateBussniess()
        {
            return CreateInstance(entity.GetType().Name);
        }

        public BaseBussnies()
        {
        }

        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public virtual bool Insert(object entitys)
        {
            DialectFactory xdi = Dialects.GetDialect(entitys);
            return xdi.Save();
           
           
        }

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

        public virtual bool Insert()
        {
            return Insert(entity);
        }

        public virtual bool Insert(out string msg)
        {
            return Insert(entity, out msg);
        }

        public virtual bool Update(object entitys)
        {
            
            DialectFactory xdi = Dialects.GetDialect(entitys);
            return xdi.Update();
        }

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

        public virtual bool delete(object entitys)
        {
            DialectFactory xdi = Dialects.GetDialect(entitys);
            return xdi.Delete();
        }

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

        public virtual bool delete(string condition)
        {
            DialectFactory xdi = Dialects.GetDialect(entity);
            return xdi.Delete( condition);
        }

        public virtual BaseEntity GetEntityById(string id)
        {
            if (id == "" || id == null)
            {
                return null;
            }

            try
            {
                DialectFactory xdi = Dialects.GetDialect(entity);
                
                string xc = xdi.SelectCommand(id);
                return GetEntityBySqlComm(xc) as BaseEntity;
            }
            catch
            {
                return null;
            }
        }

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
                        string[] cc = se.bussiness_config.Split(',');
                        return Reflection.CreateInstance( cc[0],  cc[1]) as BaseBussnies;
                    }
                    catch
                    {
                    }
                }
            }
            return new BaseBussnies();
        }

        public virtual T GetEntityById<T>(int id)
        {
            BaseEntity ss = (object)Activator.CreateInstance<T>() as BaseEntity;
            return GetEntityByCondition<T>(ss.GetTableId() + "=" + id);
        }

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
        public virtual T GetEntityById<T>(Guid id)
        {
            BaseEntity ss = (object)Activator.CreateInstance<T>() as BaseEntity;
            return GetEntityByCondition<T>(ss.GetTableId() + "='" + id.ToString() + "'");
        }

        public virtual T GetEntityBySqlComm<T>(string SqlComm)
        {
            
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return default(T);
            }
            try
            {
                object oo = Activator.CreateInstance<T>();
                ObjectMapper om = new ObjectMapper(oo,SqlComm);
                om.SqlComm = SqlComm;
                return (T)om.DataTableToObject();
            }
            catch
            {
                return default(T);
            }
        }

        public virtual string GetRoleCondition(SysUser User, string EntityName, Guid functionID)
        {
            return "";
        }

        public virtual string GetSqlCommand(BaseEntity entity)
        {
            DialectFactory df = Dialects.GetDialect(entity);
            return df.GetSqlCommand();
        }

        public virtual IList<BaseEntity> GetEntitysBySqlComm(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }
            try
            {
                SqlComm = iTop > 0 ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop, 1) : SqlComm;
                string str = Order == "" || Order == null ? "" : " Order by " + Order;
                ObjectMapper om = new ObjectMapper( entity);
                om.SqlComm = SqlComm + " " + str;
                return om.DatatableToObject() as IList<BaseEntity>;
            }
            catch( Exception ex)
            {
                return null;
            }
        }

        public virtual IList<T> GetEntitysBySqlComm<T>(string SqlComm)
        {
            if (SqlComm == null || SqlComm == string.Empty)
            {
                return null;
            }
            try
            {
                SqlComm = iTop > 0 ? new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop, 1) : SqlComm;
                string str = Order == "" || Order == null ? "" : " Order by " + Order;
                TObject<T> om = new TObject<T>(SqlComm);
                om.SqlComm = SqlComm + " " + str;
                return om.DatatableToObject<T>();
            }
            catch( Exception ex)
            {
                return null;
            }
        }
        public IList<TableInfoStruc> GetTableInfoStruc(string tableName)
        {
            return GetEntitysBySqlComm<TableInfoStruc>("select * from V_TableInfoStruc where +TableName='" + SqlText(tableName) + "'");
        }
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
            return tks==null?"ID":tks.First().ColName;
        }

        public virtual DataTable GetDTByTable(string tableName)
        {
            ObjectMapper om = new ObjectMapper(null);
            return om.GetDataTableByTableName(tableName);
        }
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
                return om.DatatableToObject() as IList<BaseEntity>;
            }
            catch
            {
                return null;
            }
        }

        public virtual IList<BaseEntity> GetEntitysByCondition(string Condition)
        {
            DialectFactory df = Dialects.GetDialect(entity);
            return GetEntitysBySqlComm(df.SelectAllCommand() + " where " + Condition);
        }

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

        public virtual IList<BaseEntity> GetEntitys()
        {
            DialectFactory df = Dialects.GetDialect(entity);
            return GetEntitysBySqlComm(df.SelectAllCommand());
        }
        public virtual IList<T> GetEntitys<T>()
        {
            DialectFactory df = DialectFactory.instance<T>();
            return GetEntitysBySqlComm<T>(df.SelectAllCommand());
        }

        public virtual IList<BaseEntity> GetEntitys(string Condition)
        {
            if (Condition == null || Condition == string.Empty)
            {
                return GetEntitys();
            }

            DialectFactory df = Dialects.GetDialect(entity);
            IList<BaseEntity> xa = GetEntitysBySqlComm(df.SelectAllCommand() + " where " + Condition) as IList<BaseEntity>;
            return xa;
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

        public virtual string BuildXmlFile(string SqlComm)
        {
            ObjectMapper om = new ObjectMapper(new object(),SqlComm);
            return om.BuildXmlFile();
        }
         
        public  virtual IList<BaseEntity> GetEntitysByIds(string[] id)
        {
            if(id.Length ==0)
            {
                return null;
            }
            IList<BaseEntity> xin = new List<BaseEntity>();
            for (int ij = 0; ij < id.Length ; ij++)
            {
                BaseEntity be = GetEntityById(id[ij]);
                xin.Add(be);
            }
            return xin;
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
        [Obsolete("不要再override此方法了")]
        public virtual string CheckData(BaseEntity entity)
        {
            if (entity == null)
                return CheckData();
           
                string xa = RunScript(entity,null);
                if (string.IsNullOrEmpty(xa))
                    return CheckData();
                else
                    return xa;
            
        }
        //此业务逻辑的入口函数b
        public virtual string CheckData(BaseEntity entity,object page)
        {
            string xa = "";
            try
            {
                xa = RunScript(entity,page);
                
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return xa;

        }
        public string RunScript(BaseEntity entity,object page)
        {
            t_set_entity se = null;
            if (entity is JALDERO.DBModule.DataTableBaseEntity)//datatable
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
                string check = "msg='';\r\n" +
 "                               function check(e){\r\n                                    {0}\r\n" +
                        "                                   }\r\n                               func = check;\r\n                " +
                               "               msg = func(entity);\r\n" + "                               ";
                check = check.Replace("{0}", se.role_script).Replace("[B]","'");
           
            return RoleRuntimeHost.CheckData(entity, check,page);
        }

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

        public string GetGuids()
        {
            if(entity is JALDERO.DBModule.DataTableBaseEntity)
            {
                JALDERO.DBModule.DataTableBaseEntity dte = (JALDERO.DBModule.DataTableBaseEntity)entity;
                if (!string.IsNullOrEmpty(((JALDERO.DBModule.DataTableBaseEntity)entity).TableKey))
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
                Type tye = entity.GetType();
                object[] attributes = tye.GetCustomAttributes(true);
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
        public string[] GetKey( string tableName )
        {
            string[] ss = new string[2];
            TableInfoStruc tb = GetEntityByCondition<TableInfoStruc>("TableName='" + SqlText(tableName) + "' and Substring(PKey,1,1)='Y'");
            if(tb !=null)
            {
                ss[0] = tb.ColName;
                ss[1] = tb.CType;
            }
            return ss;
        }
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
                return om.DatatableToObject() as IList<BaseEntity>;
            }
            catch
            {
                return null;
            }
        }

        public int RunSqlCommand(string SqlCommand)
        {
            DAL.DbSql xa = new DAL.DbSql();
            return xa.ExecuteSqlTran(SqlCommand);
        }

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
            DAL.DbSql xa = new DAL.DbSql();
            return (xa.RunProcedure(storedProcName, parameters,true));
        }

        public IResultSet RunProcedure(string storeProcName,params object[] para)
        {
            IResultSet irs = null;
            using (IDb db = DBHelper.CreateDb("ConnString"))

            {
                irs = db.Exec(storeProcName, para);
            }
            return irs;
        }

        private int c;
        public virtual int iTop {
            get
            {
                return c;
            }
            set
            {
                c = value;
            }

        }     

        public virtual string Order {
            get
            {
                return d;
            }
            set
            {
                d = value;
            }

        }
        private string d;
        public virtual string Desc {
            get
            {
                return e;
            }
            set
            {
                e = value;
            }

        }
        private string e;
        public virtual int PageIndex
        {
            get
            {
                return f;
            }
            set
            {
                f = value;
            }

        }
        private int f;
        public virtual int PageSize {
            get
            {
                return g;
            }
            set
            {
                g = value;
            }
            
        }
        private int g;
    }
}
