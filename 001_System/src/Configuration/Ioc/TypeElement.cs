/*
 * Binds a configuration element with a required key attribute "type" and an optional "baseType"
 * attribute to string properties; ToString returns the type string.
 */
using System.Configuration;

namespace System.Configuration.Ioc
{
    public class TypeElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsKey = true, IsRequired = true)]
        public string Type
        {
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }

        [ConfigurationProperty("baseType", IsRequired = false)]
        public string BaseType
        {
            get { return (string)this["baseType"]; }
            set { this["baseType"] = value; }
        }

        public override string ToString()
        {
            return Type;
        }
    }
}
