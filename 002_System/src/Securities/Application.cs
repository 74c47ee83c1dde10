namespace System.Securities
{
    /// <summary>
    /// 應用程式
    /// </summary>
    public class Application : BaseEntity<string>
    {
        /// <summary>
        /// 名稱
        /// </summary>
        public virtual string Name { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public virtual string Description { get; set; }
        /// <summary>
        /// 金鑰
        /// </summary>
        public virtual string Secret { get; set; }
        /// <summary>
        /// 網址
        /// </summary>
        public virtual string Uri { get; set; }
        /// <summary>
        /// 圖示
        /// </summary>
        public virtual string IconUri { get; set; }
        /// <summary>
        /// 應用程式類型
        /// </summary>
        public virtual string Type { get; set; }
    }
}
