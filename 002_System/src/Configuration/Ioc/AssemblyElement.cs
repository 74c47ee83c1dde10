/*
 * Configuration element naming an assembly through a required "assembly" attribute, which acts as
 * its key in a keyed collection, plus an optional "where" string. ToString returns the assembly
 * value.
 */
namespace System.Configuration.Ioc
{
    public class AssemblyElement : ConfigurationElement
    {
        public AssemblyElement() { }

        [ConfigurationProperty("assembly", IsKey = true, IsRequired = true)]
        public string Assembly
        {
            get { return (string)base["assembly"]; }
            set { base["assembly"] = value; }
        }

        [ConfigurationProperty("where")]
        public string Where
        {
            get { return (string)base["where"]; }
            set { base["where"] = value; }
        }

        public override string ToString()
        {
            return this.Assembly;
        }
    }
}
