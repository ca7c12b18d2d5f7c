// Paway.Utils.Data 库的替身（该库无处可取）：在 Microsoft.Data.Sqlite 上只写了 src/ 调用到的成员。
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using Microsoft.Data.Sqlite;
using Paway.Helper;

namespace Paway.Utils.Data
{
    public abstract class DataBase
    {
        /// <summary>
        /// 错误日志
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(typeof(DataBase));
    }

    /// <summary>
    /// SQLite数据访问：表名与主键取自类的[Property(Table, Key)]，列为有set且非Select=false的公共属性
    /// </summary>
    public class SQLiteHelper : DataBase
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private string path;
        private string connect;

        public void InitConnect(string path)
        {
            this.path = path;
            connect = new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString();
        }

        /// <summary>
        /// 数据库文件不存在时创建并执行脚本，返回是否新建
        /// </summary>
        public bool InitCreate(string script)
        {
            if (File.Exists(path))
            {
                return false;
            }
            Execute(null, c =>
            {
                c.CommandText = script;
                return c.ExecuteNonQuery();
            });
            return true;
        }

        public DbCommand TransStart()
        {
            var con = new SqliteConnection(connect);
            con.Open();
            var cmd = con.CreateCommand();
            cmd.Transaction = con.BeginTransaction();
            return cmd;
        }

        public void TransCommit(DbCommand cmd)
        {
            cmd.Transaction.Commit();
        }

        public void TransError(DbCommand cmd, Exception err)
        {
            if (cmd != null && cmd.Transaction != null)
            {
                cmd.Transaction.Rollback();
            }
        }

        public void CommandEnd(DbCommand cmd)
        {
            if (cmd == null)
            {
                return;
            }
            var con = cmd.Connection;
            cmd.Dispose();
            if (con != null)
            {
                con.Dispose();
            }
        }

        public void Insert<T>(T info, DbCommand cmd = null) where T : IPropertyInfo
        {
            var attr = Table(typeof(T));
            var columns = Columns(typeof(T)).Where(c => c.Name != attr.Key).ToList();
            string sql = string.Format("insert into [{0}]({1}) values({2}); select last_insert_rowid();", attr.Table,
                string.Join(",", columns.Select(c => "[" + c.Name + "]")), string.Join(",", columns.Select(c => "@" + c.Name)));
            object id = Execute(cmd, c =>
            {
                c.CommandText = sql;
                AddParameters(c, info, columns);
                return c.ExecuteScalar();
            });
            var key = typeof(T).GetProperty(attr.Key);
            key.SetValue(info, FromDb(id, key.PropertyType));
        }

        public void Update<T>(T info, params string[] columns) where T : IPropertyInfo
        {
            Update(info, null, columns);
        }

        public void Update<T>(T info, DbCommand cmd, params string[] columns) where T : IPropertyInfo
        {
            Update(new List<T> { info }, cmd, columns);
        }

        /// <summary>
        /// 按主键更新指定列，未指定则更新主键外的所有列
        /// </summary>
        public void Update<T>(IList<T> list, DbCommand cmd, params string[] columns)
        {
            var attr = Table(typeof(T));
            if (columns.Length == 0)
            {
                columns = Columns(typeof(T)).Select(c => c.Name).Where(c => c != attr.Key).ToArray();
            }
            var props = columns.Append(attr.Key).Select(c => typeof(T).GetProperty(c)).ToList();
            string sql = string.Format("update [{0}] set {1} where [{2}] = @{2}", attr.Table,
                string.Join(",", columns.Select(c => string.Format("[{0}] = @{0}", c))), attr.Key);
            Execute(cmd, c =>
            {
                c.CommandText = sql;
                foreach (var info in list)
                {
                    c.Parameters.Clear();
                    AddParameters(c, info, props);
                    c.ExecuteNonQuery();
                }
                return list.Count;
            });
        }

        /// <summary>
        /// select * from 表 where 条件（条件可带order by）
        /// </summary>
        public List<T> Find<T>(string where, DbCommand cmd = null) where T : new()
        {
            string sql = string.Format("select * from [{0}] where {1}", Table(typeof(T)).Table, where);
            var columns = Columns(typeof(T)).ToList();
            return Execute(cmd, c =>
            {
                c.CommandText = sql;
                var list = new List<T>();
                using (var reader = c.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var info = new T();
                        foreach (var column in columns)
                        {
                            object value = reader[column.Name];
                            if (value != DBNull.Value)
                            {
                                column.SetValue(info, FromDb(value, column.PropertyType));
                            }
                        }
                        list.Add(info);
                    }
                }
                return list;
            });
        }

        public void Delete<T>(string where, DbCommand cmd)
        {
            string sql = string.Format("delete from [{0}] where {1}", Table(typeof(T)).Table, where);
            Execute(cmd, c =>
            {
                c.CommandText = sql;
                return c.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// 有cmd时在其连接与事务上执行，否则自开自关连接
        /// </summary>
        private R Execute<R>(DbCommand cmd, Func<DbCommand, R> action)
        {
            if (cmd != null)
            {
                cmd.Parameters.Clear();
                return action(cmd);
            }
            using (var con = new SqliteConnection(connect))
            {
                con.Open();
                using (var own = con.CreateCommand())
                {
                    return action(own);
                }
            }
        }

        private static PropertyAttribute Table(Type type)
        {
            return type.GetCustomAttribute<PropertyAttribute>();
        }

        private static IEnumerable<System.Reflection.PropertyInfo> Columns(Type type)
        {
            return type.GetProperties().Where(c => c.CanWrite && (c.GetCustomAttribute<PropertyAttribute>()?.Select ?? true));
        }

        private static void AddParameters(DbCommand cmd, object info, IEnumerable<System.Reflection.PropertyInfo> columns)
        {
            foreach (var column in columns)
            {
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = "@" + column.Name;
                parameter.Value = ToDb(column.GetValue(info));
                cmd.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// 日期存为yyyy-MM-dd HH:mm:ss文本，布尔与枚举存为整数
        /// </summary>
        private static object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture);
            }
            if (value is Enum || value is bool)
            {
                return Convert.ToInt64(value);
            }
            return value;
        }

        private static object FromDb(object value, Type type)
        {
            if (type == typeof(DateTime))
            {
                return DateTime.ParseExact((string)value, DateFormat, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value));
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
