/*
 * Gives one entity a generic business layer covering insert, update, delete and select. Each
 * instance holds one entity, and every operation gets a DialectFactory for it, which builds or
 * runs the SQL. Query methods join the dialect's select statement to a caller-supplied condition
 * and pass the result to an ObjectMapper or TObject mapper, which returns entities or a DataTable.
 * The iTop, Order, Desc, PageIndex and PageSize properties are state on the object that later list
 * and paging calls read, so set them before those calls. Many query methods catch every exception
 * and return null. CommBLL and EnttityBLL only set the entity through their constructors.
 */
using System;
using System.Collections.Generic;

using JALDERO.DBModule;
using JALDERO.SPL.Factory;
using System.Data;
using System.Text.RegularExpressions;
using JALDERO.DAL;

using JALDERO.SPL.ORM;
namespace JALDERO.Bussiness
{
        #region BaseBussnies
        public partial class BaseBussnies<TEntity> where TEntity : BaseEntity
            {
                    #region Instance
                    /// <summary>
                    /// Backing field for Instance. It is an instance field, not static, so each
                    /// BaseBussnies object keeps its own lazily created instance.
                    /// </summary>
                    public  BaseBussnies<TEntity> instance;


                    /// <summary>
                    /// On first read this creates a BaseBussnies&lt;TEntity&gt; with no entity and
                    /// returns that same object until the setter replaces it.
                    /// </summary>
                    public BaseBussnies<TEntity> Instance
                    {
                        get
                        {
                            if (instance == null)
                                instance = new BaseBussnies<TEntity>();
                            return instance;
                        }
                        set
                        {
                            instance = value;
                        }
                    }
                    #endregion
                    /// <summary>
                    /// The entity that every parameterless operation and every dialect and mapper
                    /// call works on. It is typed as BaseEntity, so it is not limited to TEntity.
                    /// </summary>
                    private BaseEntity  _entity;

                    /// <summary>
                    /// Row limit for list queries. Any value of 0 or less adds no TOP clause.
                    /// </summary>
                    private int _iTop = 0;
                    /// <summary>
                    /// Text placed after ORDER BY. Null or empty means no ordering in list queries,
                    /// while the paging methods fall back to the entity key.
                    /// </summary>
                    private string _Order;
                    /// <summary>
                    /// Only the exact string "Yes" gives descending order. Any other value, null
                    /// included, gives ascending.
                    /// </summary>
                    private string _Desc;
                    /// <summary>
                    /// Page number used by the split-page methods, where page 1 is the first page.
                    /// With the default 0, the row filter becomes RowNumber &gt; -PageSize.
                    /// </summary>
                    private int _PageIndex = 0;
                    /// <summary>
                    /// Rows per page, written as SELECT TOP PageSize. The default 0 makes paging
                    /// return no rows.
                    /// </summary>
                    private int _PageSize = 0;

                    /// <summary>
                    /// Changing this changes the target of every later parameterless call on the
                    /// same object.
                    /// </summary>
                    public BaseEntity  entity
                    {
                            get
                            {
                                    return _entity;
                            }
                            set
                            {
                                    _entity = value;
                            }
                    }
                    /// <summary>
                    ///构造函数
                    /// </summary>
                        public BaseBussnies()
                        {
                            
                        }
                        /// <summary>
                        /// Stores the entity so that the parameterless Save, Insert, Update, Delete
                        /// and query methods act on it.
                        /// </summary>
                        public BaseBussnies(TEntity entitys)
                        {
                            entity = entitys;
                            
                         }
                         /// <summary>
                         /// 根据主键判断是何种保存模式
                         /// 默认是insert,对update可重写此方法
                         /// </summary>
                         /// <returns></returns>
                         public virtual bool Save()
                         {
                            // Save only inserts here. A subclass that needs update-or-insert
                            // behaviour has to override it.
                            return Insert();
                         }
                         /// <summary>
                         /// 根据传入的entity插入数据库中
                         /// </summary>
                         /// <param name="entity">物件</param>
                         /// <returns></returns>
                         public virtual bool Insert(BaseEntity entity)
                         {

                             // The dialect is chosen for the entity passed in, not the stored one,
                             // and the dialect then performs the insert.
                             DialectFactory df = Dialects.GetDialect(entity);
                             return df.Save();
                         }
                         /// <summary>
                         /// 根据传入的实体生成Save（insert）语句
                         /// </summary>
                         /// <param name="entity"></param>
                         /// <returns></returns>
                         public virtual string GetSqlCommand(BaseEntity entity)
                         {
                            // Only builds the insert statement text for the given entity; nothing
                            // is executed.
                            DialectFactory df = Dialects.GetDialect(entity);
                            return df.GetSqlCommand();
                         }
                         /// <summary>
                         /// 插入数据库中(先调用自动生成sql函数，生成insert语句后，执行此语句)
                         /// </summary>
                         /// <returns>true:先保存成功，false：保存失败</returns>
                         public virtual bool Insert()
                         {
                             // Uses the stored entity, so the entity property must be set before
                             // this call.
                             return Insert(entity);
                         }
                         /// <summary>
                         /// 传入要Update的实体
                         /// </summary>
                         /// <param name="entity"></param>
                         /// <returns></returns>
                         public virtual bool Update(BaseEntity entity )
                         {
                             // The dialect for this entity builds and runs the update and reports
                             // success as a bool.
                             DialectFactory df = Dialects.GetDialect(entity);
                             return df.Update();
                         }
                         /// <summary>
                         /// 将修改后的实体更新到数据库
                         /// </summary>
                         /// <returns>true/false</returns>
                         public virtual bool Update()
                         {
                             return Update(entity);
                         }
                         /// <summary>
                         /// 传入要被删除的实体
                         /// </summary>
                         /// <param name="entity"></param>
                         /// <returns></returns>
                         public virtual bool Delete(BaseEntity entity)
                         {
                             // The dialect deletes the given entity and reports success as a bool.
                             DialectFactory  df = Dialects.GetDialect(entity);
                             return df.Delete();
                         }
                         /// <summary>
                         /// 删除实体
                         /// </summary>
                         /// <returns>true/false</returns>
                         public virtual bool Delete()
                         {
                             return Delete(entity);
                         }
                         /// <summary>
                         /// 根据条件删除数据
                         /// </summary>
                         /// <param name="condition">需要的条件，不包括where</param>
                         /// <returns>true/false</returns>
                         public virtual bool Delete(string condition)
                         {
                             // The stored entity picks the dialect. The condition is handed over
                             // without the WHERE keyword and decides which rows are deleted.
                             DialectFactory df = Dialects.GetDialect(entity);
                             return df.Delete(condition);
                         }
                         /// <summary>
                         /// 默认是取得entity
                         /// </summary>
                         /// <param name="entity"></param>
                         /// <returns></returns>
                         public virtual string CheckData(BaseEntity entity)
                         {
                             // The base version reports no validation problem by returning an
                             // empty string. Overrides can return other text.
                             return "";
                         }
                         /// <summary>
                         /// 默认是取得entity
                         /// </summary>
                         /// <param name="entity"></param>
                         /// <returns></returns>
                         public virtual string CheckData()
                         {
                             return CheckData(entity);
                         }
                        /// <summary>
                        /// 根据传入的实体，得到实体集合
                        /// </summary>
                        /// <param name="entity">需要得到结果集的实体</param>
                        /// <returns>IList of entity</returns>
                        public virtual IList<TEntity> GetList()
                        {
                            // The empty condition becomes 1=1 in GetEntityListByCondition, so this
                            // loads every row of the table, with iTop and Order still applied.
                            return GetEntityListByCondition<TEntity>("");
                        }

                        /// <summary>
                        /// 根据传入的参数，返回相整个实体
                        /// </summary>
                        /// <param name="id">主键</param>
                        /// <returns>
                        ///  object
                        /// </returns>
                        public virtual object  GetEntityById(string  id)
                        {
                            // A null or empty id returns null without building any SQL.
                            if (id == "" || id == null)
                            {
                                return null;
                            }
                            try
                            {
                                // SelectCommand builds the select-by-key statement for the stored
                                // entity. A failure while building or running it is caught, so
                                // callers get null both for a missing row and for an error.
                                DialectFactory df = Dialects.GetDialect(entity);
                                string sql = df.SelectCommand(id);
                                return GetEntityBySqlComm(sql);
                            }
                            catch
                            {
                                return null;
                            }
                        }
                    /// <summary>
                    /// 扩展使用的范型函数
                    /// </summary>
                    /// <typeparam name="T"></typeparam>
                    /// <param name="id"></param>
                    /// <returns></returns>
                    public virtual TEntity GetEntityById<T>(int id)
                    {
                        // A T instance is created only to read its key column name. T needs a
                        // public parameterless constructor and must derive from BaseEntity for the
                        // cast to give an object.
                        T t =Activator.CreateInstance<T>();
                        // For id 42 and key column Id, this produces the condition Id='42'.
                        string condition = (t as  BaseEntity ).GetTableId()+"='" +id+"'" ;
                        return GetEntityByCondition<T>(condition);

                    }
                    /// <summary>
                    /// 扩展使用的范型函数
                    /// </summary>
                    /// <typeparam name="T"></typeparam>
                    /// <param name="id"></param>
                    /// <returns></returns>
                    public virtual TEntity GetEntityById<T>(Guid id)
                    {
                        T t = Activator.CreateInstance<T>();
                        string condition = (t as BaseEntity).GetTableId() + "='" + id.ToString() + "'";
                        // The select still runs against the stored entity's dialect and table. T
                        // only supplies the key column name, here quoted in the Guid's default
                        // string form.
                        return GetEntityByCondition<T>(condition);

                    }
                    /// <summary>
                    /// 根据传入的实体和条件，返回实体
                    /// </summary>
                    /// <param name="entity"></param>
                    /// <param name="Condition"></param>
                    /// <returns>IList of entity</returns>
                    public virtual object GetEntityByCondition(string Condition)
                    {
                        DialectFactory df = Dialects.GetDialect(entity);
                        // WHERE is always appended, so Condition must be non-empty for the
                        // statement to end in a real filter.
                        return GetEntityBySqlComm(df.SelectAllCommand() + " where " + Condition);
                    }
                    /// <summary>
                    /// 根据传入的实体和条件，返回实体
                    /// </summary>
                    /// <param name="entity"></param>
                    /// <param name="condition"></param>
                    /// <returns>IList of entity</returns>
                    public virtual TEntity GetEntityByCondition<T>(string Condition)
                    {
                        // Uses DialectFactory.instance instead of Dialects.GetDialect. The result
                        // is cast with as, so a mapped object that is not a TEntity comes back as
                        // null.
                        DialectFactory df = DialectFactory.instance(entity);
                        return GetEntityBySqlComm(df.SelectAllCommand() + " where " + Condition) as TEntity;
                    }
                    /// <summary>
                    /// 根据传入的条件，返回相关数据
                    /// </summary>
                    /// <param name="Condition"></param>
                    /// <returns></returns>
                    public virtual DataTable GetDataTableByCondition(string Condition)
                    {
                        DialectFactory df = DialectFactory.instance(entity);
                        // Goes through GetDataTableBySqlComm, so iTop, Order and Desc also apply
                        // to this DataTable.
                        return GetDataTableBySqlComm(df.SelectAllCommand() + " where " + Condition);
                    }

                    /// <summary>
                    /// 根据传入的条件，返回暂时指定的实体发哦
                    /// </summary>
                    /// <param name="entity"></param>
                    /// <param name="Condition"></param>
                    /// <returns></returns>
                    public virtual IList<TEntity> GetEntityListByCondition<T>(string Condition)
                    {
                        // A null or empty condition becomes 1=1, which keeps the WHERE clause
                        // valid and matches every row.
                        Condition = string.IsNullOrEmpty(Condition) ? "1=1" : Condition;
                        if (Condition == null || Condition == string.Empty)
                        {
                            return null;
                        }
                        DialectFactory df = DialectFactory.instance(entity);
                        // Rows are mapped through the generic TObject path in
                        // GetEntitysBySqlComm<T>.
                        return GetEntitysBySqlComm<T>(df.SelectAllCommand() + " where " + Condition);
                    }
                    /// <summary>
                    /// 根据sql语句获取实体
                    /// </summary>
                    /// <param name="SqlComm">sql语句</param>
                    /// <returns></returns>
                    public virtual object GetEntityBySqlComm(string SqlComm)
                    {
                        // Empty or null SQL returns null before any mapper is created.
                        if (SqlComm == null || SqlComm == string.Empty)
                        {
                            return null;
                        }
                        try
                        {

                            // The mapper is bound to the stored entity and runs SqlComm to produce
                            // the result object. Any exception turns into null.
                            ObjectMapper o = new ObjectMapper(entity);
                            o.SqlComm = SqlComm;
                            return o.DataTableToObject();

                        }
                        catch
                        {
                            return null;

                        }
                    }
                    /// <summary>
                    /// 根据sql语句返回相应的数据
                    /// </summary>
                    /// <param name="SqlComm"></param>
                    /// <returns></returns>
                    public virtual DataTable GetDataBySqlComm(string SqlComm)
                    {
                        if (SqlComm == null || SqlComm == string.Empty)
                        {
                            return null;
                        }
                        try
                        {

                            // Returns the raw DataTable for the statement. Unlike
                            // GetDataTableBySqlComm, this path does not apply iTop, Order or Desc.
                            ObjectMapper o = new ObjectMapper(entity);
                            o.SqlComm = SqlComm;
                            return o.GetDataBySqlComm();

                        }
                        catch
                        {
                            return null;

                        }
                    }

					  /// <summary>
					  /// Generic list path. It applies iTop and Order/Desc to the statement, then
					  /// maps the rows to TEntity with TObject.
					  /// </summary>
					  public virtual IList <TEntity > GetEntitysBySqlComm<T>(string SqlComm)
                    {
                                if (SqlComm == null || SqlComm == string.Empty)
                                {
                                    return null;
                                }
                                // When iTop > 0, the regex replaces only the first "select",
                                // ignoring case. With iTop 10, SELECT a FROM t becomes select top
                                // 10 a FROM t, and any later selects stay as they are.
                                try
                                {
                                //增加top功能   通过扩展语句实现，暂时只提供一个限制
                                SqlComm = iTop > 0 ? (new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop.ToString(), 1)) : SqlComm;
                                //增加order功能
                                string ob = (Order == "" || Order == null) ? "" : " Order by " + Order;
                                // With Order "Name" and Desc "Yes", ob is " Order by Name Desc ".
                                // With no Order, ob is a single space, so nothing is added.
                                ob = ob == "" ? " " : ob + ((Desc == "Yes") ? " Desc " : " Asc");
                                //使用新的orm方式将对象转化为实体
                                TObject<TEntity> o = new TObject<TEntity>(SqlComm);
                                // The order clause goes after the whole statement, including any
                                // WHERE condition, so the condition must not carry its own ORDER
                                // BY.
                                o.SqlComm = SqlComm + " " + ob;
                                return o.DatatableToObject<TEntity>();
                                }
                                catch (Exception)
                                {

                                    // Any failure while rewriting, running or mapping yields null
                                    // rather than an empty list.
                                    return null;

                                }

                    }
                    /// <summary>
                    /// 根据SQL返回相应的数据（增加top）
                    /// </summary>
                    /// <param name="SqlComm"></param>
                    /// <returns></returns>
                    public virtual DataTable GetDataTableBySqlComm(string SqlComm)
                    {
                                if (SqlComm == null || SqlComm == string.Empty)
                                {
                                    return null;
                                }
                                try
                                {
                                    //增加top功能   通过扩展语句实现，暂时只提供一个限制
                                    SqlComm = iTop > 0 ? (new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop.ToString(), 1)) : SqlComm;
                                    //增加order功能
                                    string ob = (Order == "" || Order == null) ? "" : " Order by " + Order;
                                    // Direction is added in the same way as in the list methods:
                                    // only Desc "Yes" gives Desc, otherwise Asc.
                                    ob = ob == "" ? " " : ob + ((Desc == "Yes") ? " Desc " : " Asc");
                                    //使用新的orm方式将对象转化为实体
                                    ObjectMapper o = new ObjectMapper(SqlComm);
                                    // This mapper is built from the SQL string instead of the
                                    // entity and returns raw rows as a DataTable.
                                    o.SqlComm = SqlComm + " " + ob;
                                    return o.GetDataBySqlComm();

                                }
                                catch (Exception)
                                {

                                    // Errors are swallowed, so callers must treat null as a failed
                                    // query.
                                    return null;

                                }

                    }
                        /// <summary>
                        /// 根据传入的实体和条件，返回相应的实体集合
                        /// </summary>
                        /// <param name="entity"></param>
                        /// <param name="Condition"></param>
                        /// <returns></returns>
                        public virtual IList<BaseEntity> GetEntitysByCondition(string Condition)
                        {
                            // Non-generic form that returns every match as BaseEntity. WHERE is
                            // always appended, so Condition must be non-empty.
                            DialectFactory df = Dialects.GetDialect(entity);
                            return GetEntitysBySqlComm(df.SelectAllCommand() + " where " + Condition);
                        }
                        /// <summary>
                        /// 根据sql语句返回实体集合
                        /// </summary>
                        /// <param name="SqlComm"></param>
                        /// <returns></returns>
                        public virtual IList<BaseEntity> GetEntitysBySqlComm(string SqlComm)
                        {
                            if (SqlComm == null || SqlComm == string.Empty)
                            {
                                return null;
                            }
                            try
                            {
                                //增加top功能   通过扩展语句实现，暂时只提供一个限制
                                SqlComm = iTop > 0 ? (new Regex("select", RegexOptions.IgnoreCase).Replace(SqlComm, "select top " + iTop.ToString(), 1)) : SqlComm;
                                //增加order功能
                                string ob = (Order == "" || Order == null) ? "" : " Order by " + Order;
                                ob = ob == "" ? " " : ob + ((Desc == "Yes") ? " Desc " : " Asc");
                                //使用新的orm方式将对象转化为实体
                                ObjectMapper o = new ObjectMapper(entity);
                                // Same TOP and ORDER handling as the generic overload, but the
                                // mapper bound to the stored entity produces BaseEntity objects.
                                o.SqlComm = SqlComm + " " + ob;
                                return o.DatatableToObject();

                            }
                            catch (Exception)
                            {

                                return null;

                            }

                        }
                        /// <summary>
                        /// 根据条件得到需要分页的数据（条件只有一个，所以需要调用此方法的用户事前要拼装好条件串）
                        /// </summary>
                        /// <param name="Condition"></param>
                        /// <returns>结果集，如果为空，则错误</returns>
                        public virtual IList<BaseEntity> GetEntitysSplitPage(string Condition)
                        {
                            // ROW_NUMBER needs an ordering, so a missing Order falls back to the
                            // entity key. The assignment stays on the object and affects later
                            // list queries too.
                            Order = Order == "" || Order == null ? entity.getKey() : Order;
                            string sql = string.Empty;
                            try
                            {

                                //generator sql
                                string order = string.IsNullOrEmpty(Order) ? "" : "( Order by " + Order + " ";

                                // With Order "Id" and Desc "Yes" this gives "( Order by Id  Desc)
                                // ", which becomes the OVER clause.
                                order = string.IsNullOrEmpty(order) ? " " : order + ((Desc == "Yes") ? " Desc) " : " Asc) ");

                                // Numbers the filtered rows in that order and keeps PageSize rows
                                // after (PageIndex - 1) * PageSize. With PageIndex 3 and PageSize
                                // 20, it returns rows 41 to 60.
                                sql = "SELECT TOP " + PageSize.ToString() + " * FROM  (  SELECT ROW_NUMBER() OVER" + order + " AS RowNumber,* FROM "
                                + entity.getTableName ()
                                               + (string.IsNullOrEmpty(Condition) ?
                                                "" : " where " + Condition)
                                + ") A WHERE RowNumber > " + (PageIndex - 1) * PageSize;
                                ObjectMapper m=new ObjectMapper(entity );
                                m.SqlComm = sql;
                                // The mapper turns the page rows into BaseEntity objects. A null
                                // result from the catch below is the error signal the summary
                                // describes.
                                return  m.DatatableToObject ();
                            }
                            catch (Exception)
                            {
                                return null;
                            }
                        }
                        /// <summary>
                        /// 根据条件得到需要分页的数据（条件只有一个，所以需要调用此方法的用户事前要拼装好条件串）
                        /// </summary>
                        /// <param name="Condition"></param>
                        /// <returns>结果集，如果为空，则错误</returns>
                        public virtual DataTable GetDataTableSplitPage(string Condition)
                        {
                            // Same key fallback as GetEntitysSplitPage, and it also stays set on
                            // the object.
                            Order = Order == "" || Order == null ? entity.getKey() :  Order;
                            string sql = string.Empty;
                            try
                            {

                                //generator sql
                                string order = string.IsNullOrEmpty(Order) ? "" : "( Order by " + Order + "  ";

                                order = string.IsNullOrEmpty(order) ? " " : order + ((Desc == "Yes") ? " Desc) " : " Asc) ");
                                // If neither Order nor the key yields a column, ordering falls
                                // back to a column named id, descending, which the table must
                                // have.
                                if (order == " ")
                                {
                                    order = "(order by id desc) ";
                                }
                                // Same paging window as the entity version. For example, PageIndex
                                // 1 and PageSize 10 give TOP 10 with RowNumber > 0.
                                sql = "SELECT TOP " + PageSize.ToString() + " * FROM  (  SELECT ROW_NUMBER() OVER" + order + " AS RowNumber,* FROM "
                                + entity.getTableName()
                                               + (string.IsNullOrEmpty(Condition) ?
                                                "" : " where " + Condition)
                                + ") A WHERE RowNumber > " + (PageIndex - 1) * PageSize;
                                ObjectMapper m = new ObjectMapper(entity);
                                m.SqlComm = sql;
                                // The DataTable also holds the RowNumber column from the inner
                                // select, because the outer query selects *.
                                return m.GetDataBySqlComm();
                            }
                            catch (Exception)
                            {
                                return null;
                            }
                        }
                        /// <summary>
                        /// 通过指定表名称获取DataTable,为通用字段录入服务
                        /// </summary>
                        /// <param name="tableName"></param>
                        /// <returns></returns>
                        public virtual DataTable GetDTByTable(string tableName)
                        {
                            // The mapper is created with a null entity because the table is named
                            // directly.
                            ObjectMapper om = new ObjectMapper(null);
                            return om.GetDataTableByTableName(tableName);
                        }
                        public virtual DataTable GetDTStuceByTable(string tableName)
                        {
                            // Same null-entity mapper as GetDTByTable, but it calls
                            // GetDTStrucByTableName for the named table.
                            ObjectMapper om = new ObjectMapper(null);
                            return om.GetDTStrucByTableName(tableName);

                        }
                        /// <summary>
                        /// 执行指定的SQL语句
                        /// </summary>
                        /// <param name="SqlCommand">指定需要执行的SQL语句</param>
                        /// <returns>影响的行</returns>
                        public int RunSqlCommand(string SqlCommand)
                        {
                            // The statement runs through a new DbSql exactly as given, with no
                            // TOP, order or entity context. The return value comes from
                            // DbSql.RunSqlCommand.
                            DbSql dbsql = new DbSql();
                            return dbsql.RunSqlCommand(SqlCommand);
                        }

                        /// <summary>
                        /// 根据条件得到结果集的条数
                        /// </summary>
                        /// <param name="Condition"></param>
                        /// <returns></returns>
                        public int GetRowCount(string Condition)
                        {
                            DbSql dbsql = new DbSql();
                            // Counts rows in the table named by the stored entity's GetTableName,
                            // filtered by Condition.
                            return dbsql.GetRowCount(entity.GetTableName(), Condition);
                        }

                        /// <summary>
                        /// 根据条件求和字段
                        /// </summary>
                        /// <param name="fieldArrary"></param>
                        /// <param name="Condition"></param>
                        /// <returns></returns>
                        public BaseEntity GetSum(string[] fieldArrary, string Condition)
                        {
                            string str = "";

                            // Builds one sum per field, each aliased to its own field name. For
                            // fields A and B, the list is sum(A) as A,sum(B) as B, which lets the
                            // mapped row carry the totals under the field names.
                            foreach (string s in fieldArrary)
                            {
                                if (str == "")
                                {
                                    str = "sum(" + s + ") as " + s + "";
                                }
                                else
                                {
                                    str += (",sum(" + s + ") as " + s + "");
                                }
                            }
                             // Goes through GetEntitysBySqlComm, so any iTop or Order set on the
                             // object is applied too. WHERE is always written, so Condition must
                             // be non-empty.
                             IList<BaseEntity> rows = GetEntitysBySqlComm("select " + str + " from " + entity.getTableName() + " where " + Condition);

                            // Null or no rows gives null. Otherwise the single aggregate row is
                            // returned.
                            return rows == null || rows.Count == 0 ? null : rows[0];
                        }


                 #region property


                 /// <summary>
                /// 增加top的属性
                /// </summary>
                public virtual int iTop
                    {
                        get { return _iTop; }
                        set
                        {
                            _iTop = value;
                        }
                    }
                /// <summary>
                /// 增加order属性，最多支持两个字段，所以只用string
                /// </summary>
                public virtual string Order
                    {
                        get { return _Order; }
                        set
                        {
                            _Order = value;
                        }
                    }
                public virtual string Desc
                    {
                        // Read by every list and paging query, but it matters only when an order
                        // clause is built.
                        get { return _Desc; }
                        set
                        {
                            _Desc = value;
                        }
                    }
                /// <summary>
                /// 当前索引
                /// </summary>
                public virtual int PageIndex
                    {
                        // Only the split-page methods read this; list queries ignore paging.
                        get { return _PageIndex; }
                        set
                        {
                            _PageIndex = value;
                        }
                    }
                /// <summary>
                /// 页大小
                /// </summary>
                public virtual int PageSize
                    {
                        // Used both as the TOP count and as the step in the RowNumber offset.
                        get { return _PageSize; }
                        set
                        {
                            _PageSize = value;
                        }
                    }
                    #endregion
            }


            #endregion
    /// <summary>
    /// 通用的业务实现(仅对于快速开发有效)
    /// </summary>
    public class CommBLL : BaseBussnies<BaseEntity>
    {
        public CommBLL()
        {

        }
        public CommBLL( BaseEntity  obj)
        {
            // Sets the entity through the property; no base constructor with an entity argument is
            // called.
            this.entity = obj; 
        }
    }
    /// <summary>
    /// 此类只用于将entitybusiness转化成类时的重载函数为entity开放future。其中的函数也暂时与entitybusiness没有太大区别
    /// </summary>
    public class EnttityBLL : BaseBussnies 
    {
        public EnttityBLL()
        {

        }
        /// <summary>
        /// Passes the entity to the base class constructor, which stores it.
        /// </summary>
        public EnttityBLL(BaseEntity  obj) : base(obj)
        {

        }

    }
}
