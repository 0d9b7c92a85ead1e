using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ACS_Parking.DBUtility;

namespace ACS_Parking.Commons.ModelSql
{
    /// <summary>
    /// The data access that every BLL class shares: the table is the model's name, the key its first
    /// property. Values in a where clause bind to @p0, @p1, ...
    /// </summary>
    public class BaseBLL<T> where T : new()
    {
        static readonly PropertyInfo[] Properties = typeof(T).GetProperties();
        static readonly PropertyInfo Key = Properties[0];
        static readonly string Table = typeof(T).Name;

        /// <summary>
        /// The rows that match strWhere; an empty strWhere gives them all.
        /// </summary>
        public List<T> GetModelList(string strWhere, params object[] parameters)
        {
            string sql = "select * from " + Table + (string.IsNullOrWhiteSpace(strWhere) ? "" : " where " + strWhere);
            List<T> list = new List<T>();
            foreach (DataRow row in DbHelperMySQL.Query(sql, parameters).Rows)
            {
                T model = new T();
                foreach (PropertyInfo property in Properties)
                    if (row.Table.Columns.Contains(property.Name) && row[property.Name] != DBNull.Value)
                        property.SetValue(model, Convert.ChangeType(row[property.Name], property.PropertyType));
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Inserts the row and returns its key; an int key of 0 is left to auto-increment.
        /// </summary>
        public int Add(T model)
        {
            bool autoKey = Key.PropertyType == typeof(int) && (int)Key.GetValue(model) == 0;
            PropertyInfo[] columns = Properties.Where(p => !(autoKey && p == Key)).ToArray();
            string sql = "insert into " + Table + " (" + string.Join(",", columns.Select(p => p.Name)) + ") values ("
                + string.Join(",", columns.Select((p, i) => "@p" + i)) + "); select last_insert_id();";
            object id = DbHelperMySQL.GetSingle(sql, columns.Select(p => p.GetValue(model)).ToArray());
            if (autoKey)
                Key.SetValue(model, Convert.ToInt32(id));
            return Convert.ToInt32(Key.GetValue(model));
        }

        public bool Update(T model)
        {
            string sql = "update " + Table + " set " + string.Join(",", Properties.Skip(1).Select((p, i) => p.Name + "=@p" + (i + 1))) + " where " + Key.Name + "=@p0";
            return DbHelperMySQL.ExecuteSql(sql, Properties.Select(p => p.GetValue(model)).ToArray()) > 0;
        }

        public int GetMaxId()
        {
            return Convert.ToInt32(DbHelperMySQL.GetSingle("select ifnull(max(" + Key.Name + "),0) from " + Table));
        }

        public bool Delete(object key)
        {
            return DbHelperMySQL.ExecuteSql("delete from " + Table + " where " + Key.Name + "=@p0", key) > 0;
        }
    }
}
