/*
 * Configuration collection of AssemblyElement entries that uses the shared ElementCollection base
 * unchanged.
 */
using System.Configuration;

namespace System.Configuration.Ioc
{
    [ConfigurationCollection(typeof(AssemblyElement))]
    public class AssemblyElementCollection : ElementCollection<AssemblyElement>
    {
        
    }
}
