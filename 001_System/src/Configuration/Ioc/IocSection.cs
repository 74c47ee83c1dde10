using System.Configuration;

namespace System.Configuration.Ioc
{
    public class IocSection : ConfigurationSection
    {
        public static IocSection GetSection(Configuration config)
        {
            if (config == null) { throw new ArgumentNullException("config"); }
            return (IocSection)config.GetSection("ioC");
        }

        [ConfigurationProperty("provider", IsRequired = true)]
        public string Provider
        {
            get { return (string)base["provider"]; }
        }

        [ConfigurationProperty("entities")]
        public EntityElementCollection Entities
        {
            get { return (EntityElementCollection)this["entities"]; }
        }

        [ConfigurationProperty("types")]
        public TypeElementCollection Types
        {
            get { return (TypeElementCollection)this["types"]; }
        }

        [ConfigurationProperty("assemblies")]
        public AssemblyElementCollection Assemblies
        {
            get { return (AssemblyElementCollection)this["assemblies"]; }
        }
    }
}
