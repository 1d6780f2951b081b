/*
 * Extension methods on BaseEntity that read table metadata and act as shortcuts for saving,
 * deleting and reloading. Ordinary entities get their metadata from the first TableAttribute on
 * their class, while a DataTableBaseEntity gets it from itself or from BaseBussnies. getKey
 * supplies the key column name, which GetKeyFieldValue and LoadDetailData then use to read the key
 * value. When no TableAttribute is found, these return 0 or an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JALDERO.DBModule;
using JALDERO.Common;

namespace JALDERO.Bussiness
{
    public static class EntityExtend
    {

        /// <summary>
        /// 获取实体的Guid，根据Guid标签实现
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static int getGuid(this BaseEntity entity)
        {
            Type t = entity.GetType();

            try
            {
                // The attribute's Guid names the property whose value is read and unboxed to int.
                // A value that is not a boxed int throws inside the try, so the method returns 0.
                foreach (Attribute ab in t.GetCustomAttributes(true))
                {
                    TableAttribute ta = ab as TableAttribute;
                    if (null != ta)
                    {
                        return (int)Globals.GetPropertyValue(entity, ta.Guid);

                    }

                }
            }
            catch
            {
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// 获取实体的主键
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string getKey(this BaseEntity entity)
        {
            // Entities built on DataTableBaseEntity take their key from BaseBussnies.GetTableKey
            // for their table name instead of from an attribute.
            if (entity is DataTableBaseEntity)
            {
                BaseBussnies bb = new BaseBussnies(entity);
                return bb.GetTableKey(entity.getTableName ());
            }
            else
            {
                Type t = entity.GetType();

                foreach (Attribute ab in t.GetCustomAttributes(true))
                {
                    TableAttribute ta = ab as TableAttribute;
                    if (null != ta)
                    {
                        // The attribute's Guid doubles as the key column name; getGuid reads the
                        // same value.
                        return ta.Guid;
                    }

                }
            }
            return "";
        }
        /// <summary>
        /// 取得TableAttribute。并根据实体获取表名
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string getTableName(this BaseEntity entity)
        {
            if (entity is DataTableBaseEntity)
            {
                // DataTableBaseEntity supplies its own table name through GetTableName.
                return entity.GetTableName();
            }
            else
            {
                Type t = entity.GetType();
                foreach (Attribute ab in t.GetCustomAttributes(true))
                {
                    TableAttribute ta = ab as TableAttribute;
                    if (null != ta)
                    {
                        return ta.TableName;
                    }

                }
                return "";
            }
          
        }
        /// <summary>
        /// Save函数的快速应用，免得手写BLL,但这个需要结合具体的业务、
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static bool SaveEntity(this BaseEntity entity)
        {
            CommBLL commbll = new CommBLL(entity);
            // Save on the business class always inserts, so this adds a new row and never updates
            // an existing one.
            return commbll.Save();
        }
        /// <summary>
        /// Delete函数的快速应用
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static bool DeleteEntity(this BaseEntity entity)
        {
            CommBLL commbll = new CommBLL(entity);

            return commbll.Delete();

        }
        /// <summary>
        /// 根据条件和当前实体删除实体表中的相应记录
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public static bool DeleteEntitys(this BaseEntity entity,string Condition)
        {
            CommBLL commbll = new CommBLL(entity);

            // The condition goes, without the WHERE keyword, to BaseBussnies.Delete(string) for
            // this entity's dialect.
            return commbll.Delete(Condition);

        }
        /// <summary>
        /// 获取主键值
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static Guid? GetKeyFieldValue(this BaseEntity entity)
        {
            if (entity is DataTableBaseEntity)
            {
                SortedDictionary<string,object> sds=(entity as DataTableBaseEntity).GetFieldValueList();
                // The key name indexes the sorted field list, so a missing name makes the indexer
                // throw KeyNotFoundException. A value that is not a Guid gives null.
                return sds[entity.getKey()] as Guid?;
            }
            else
            return Globals.GetPropertyValue(entity, entity.getKey()) as Guid?;
        }
        /// <summary>
        /// 填充实体的详细数据
        /// </summary>
        /// <param name="entity"></param>
       public static void LoadDetailData(this BaseEntity entity)
       {
           // Reads the key property, converts it to a string and loads the stored row with that
           // id.
           BaseEntity row = new BaseBussnies(entity).GetEntityById(Convert.ToString(Globals.GetPropertyValue(entity, entity.getKey())));
           // Null means no row was found or the lookup failed, and the entity is left unchanged.
           if (row == null)
           {
               return;
           }
           foreach (PropertyInfo p in entity.GetType().GetProperties())
           {
               // Every readable and writable property is overwritten with the loaded row's value,
               // including values that are null there.
               if (p.CanRead && p.CanWrite)
               {
                   p.SetValue(entity, p.GetValue(row, null), null);
               }
           }
       }
    }
}
