/*
 * Typed configuration collection of EntityElement items with the shared ElementCollection
 * behaviour.
 */
using System.Configuration;

namespace System.Configuration.Ioc
{
    [ConfigurationCollection(typeof(EntityElement))]
    public class EntityElementCollection : ElementCollection<EntityElement>
    {
    }
}
