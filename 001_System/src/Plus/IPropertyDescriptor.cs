/*
 * A strategy of PropertyHelper: tells whether it can read an instance and gives the accessors of
 * its properties, or of one property by name.
 */
using System.Collections.Generic;

namespace System.Plus
{
    public interface IPropertyDescriptor
    {
        bool CanAccess(object instance);

        IEnumerable<IPropertyAccessor> GetProperties(object instance);

        IPropertyAccessor GetProperty(object instance, string name);
    }
}
