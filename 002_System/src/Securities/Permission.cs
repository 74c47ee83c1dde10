namespace System.Securities
{
    /// <summary>
    /// 代表一個特定的操作(方法)允許或拒絕
    /// </summary>
    public class Permission : BaseEntity<int>
    {
        /// <summary>
        /// 操作(方法)
        /// </summary>
        public virtual ActionInfo Action { get; set; }
        /// <summary>
        /// 備註
        /// </summary>
        public virtual string Comment { get; set; }
        /// <summary>
        /// 允許或拒絕該操作(方法)
        /// </summary>
        public virtual PermissionOption Option { get; set; }
    }
}
