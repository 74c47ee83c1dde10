namespace System.Data
{
    /// <summary>
    /// 設定提供者
    /// </summary>
    public class ProviderType : BaseEntity<int>
    {
        /// <summary>
        /// 設定類型。
        /// </summary>
        public virtual string Kind { get; set; }
        /// <summary>
        /// 設定型別
        /// </summary>
        public virtual Type Type { get; set; }
        /// <summary>
        /// 備註
        /// </summary>
        public virtual string Comment { get; set; }
    }
}
