/*
 * Localization entry linked to its owning ILocalizable<T> through Owner.
 */
namespace System.Data
{
    public class Localization<T> : Localization
    {
        public virtual ILocalizable<T> Owner { get; set; }
    }

    /// <summary>
    /// 多語系內容
    /// </summary>
    public class Localization
    {
    }
}
