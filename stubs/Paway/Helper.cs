// Paway.Helper 库的替身（该库无处可取）：只写了 src/ 调用到的成员。
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;

namespace Paway.Helper
{
    /// <summary>
    /// 实体与属性的映射及显示特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class PropertyAttribute : Attribute
    {
        public PropertyAttribute()
        {
            Show = true;
            Select = true;
        }

        /// <summary>
        /// 表名
        /// </summary>
        public string Table { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool Show { get; set; }

        /// <summary>
        /// 是否为数据库列
        /// </summary>
        public bool Select { get; set; }
    }

    /// <summary>
    /// 实体标记
    /// </summary>
    public interface IPropertyInfo { }

    /// <summary>
    /// 配置实体标记
    /// </summary>
    public interface IAdmin { }

    public static class EncryptHelper
    {
        /// <summary>
        /// 文本UTF-8字节的MD5（十六进制）
        /// </summary>
        public static string EncryptMD5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }

    public static class EntityHelper
    {
        /// <summary>
        /// 枚举成员的Description文本，没有则为成员名
        /// </summary>
        public static string GetEnumTextValue(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr == null ? value.ToString() : attr.Description;
        }
    }
}
