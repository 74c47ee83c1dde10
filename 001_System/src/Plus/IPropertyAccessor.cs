/*
 * One property of one instance: its name and type, and reading or writing its value.
 */
namespace System.Plus
{
    public interface IPropertyAccessor
    {
        string Name { get; }

        Type PropertyType { get; }

        object GetValue();

        void SetValue(object value);
    }
}
