/*
 * Localization entry linked to its owning ILocalizable<T> through Owner.
 */
namespace System.Data
{
    public class Localization<T> : Localization
    {
        public virtual ILocalizable<T> Owner { get; set; }
    }
}
