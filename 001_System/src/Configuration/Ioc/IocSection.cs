/*
 * Maps the Ioc configuration section: an assembly name, a provider type name, and collections of
 * entity, type and assembly elements, each bound to the attribute or child element named in its
 * ConfigurationProperty.
 */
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

        [ConfigurationProperty("assemblyName")]
        public string AssemblyName
        {
            get { return (string)this["assemblyName"]; }
            set { this["assemblyName"] = value; }
        }

        /// <summary>
        /// When the attribute is omitted, the provider defaults to this "type, assembly" name.
        /// </summary>
        [ConfigurationProperty("provider", DefaultValue = "System.WindsorIocProvider, System.Plus")]
        public string Provider
        {
            get { return (string)base["provider"]; }
            set { this["provider"] = value; }
        }

        [ConfigurationProperty("entities")]
        public EntityElementCollection Entities
        {
            get { return (EntityElementCollection)this["entities"]; }
            set { this["entities"] = value; }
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
            set { this["assemblies"] = value; }
        }
    }
}
