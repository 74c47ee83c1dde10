namespace System
{
    /// <summary>
    /// 實體
    /// </summary>
    public abstract class BaseEntity<TKey> : Identifiable<TKey>
    {
    }
}
