namespace System
{
    /// <summary>
    /// 有編號的物件
    /// </summary>
    public abstract class Identifiable<TKey>
    {
        /// <summary>
        /// 編號
        /// </summary>
        public virtual TKey Id { get; set; }
    }
}
