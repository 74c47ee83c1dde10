/*
 * Configuration element for one Ioc registration. The required type attribute and the optional
 * baseType attribute are converted from type-name strings to Type by TypeNameConverter, and name
 * is an optional plain string. ToString gives a readable label for the registration.
 */
using System.ComponentModel;

namespace System.Configuration.Ioc
{
    /// <summary>
    /// Ioc型別設定
    /// </summary>
    /// <remarks>
    /// <para>config需註冊 &lt;section name="ioc"  type="System.Configuration.Ioc.TypeConfigHandler,System.Commons" /&gt;</para>
    /// </remarks>
    public class TypeElement : ConfigurationElement
    {
        /// <summary>
        /// 初始化 <see cref="TypeElement"/> 類別的新執行個體
        /// </summary>
        public TypeElement()
        { }
        /// <summary>
        /// 取得型別
        /// </summary>
        [ConfigurationProperty("type", Options = ConfigurationPropertyOptions.IsRequired)]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get { return (Type)base["type"]; }
        }
        /// <summary>
        /// 取得名稱
        /// </summary>
        [ConfigurationProperty("name", IsRequired = false, DefaultValue = null)]
        public string Name
        {
            get { return (string)base["name"]; }
        }
        /// <summary>
        /// 取得該型別的Base Class
        /// </summary>
        [ConfigurationProperty("baseType", IsRequired = false)]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type BaseType
        {
            get { return (Type)base["baseType"]; }
        }

        public override string ToString()
        {
            // Example: name "main" with type System.String gives "main-System.String"; a missing
            // or blank name gives just "System.String".
            if (string.IsNullOrWhiteSpace(Name))
            {
                return Type.FullName;
            }
            else
            { return Name + "-" + Type.FullName; }
        }
    }
}
