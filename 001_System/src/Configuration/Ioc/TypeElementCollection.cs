/*
 * Typed configuration collection of TypeElement items with the shared ElementCollection behaviour.
 */
using System.Configuration;

namespace System.Configuration.Ioc
{
    [ConfigurationCollection(typeof(TypeElement))]
    public class TypeElementCollection : ElementCollection<TypeElement>
    {
    }
}
