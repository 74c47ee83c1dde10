/*
 * Configuration element holding one required "type" attribute, which is also the element's key;
 * ToString returns that value.
 */
using System;
using System.Configuration;

namespace System.Configuration.Ioc
{
    public class EntityElement:ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        public string Type
        {
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }

        public override string ToString()
        {
            return this.Type;
        }
    }
}
