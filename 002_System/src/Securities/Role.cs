namespace System.Securities
{
    /// <summary>
    /// 角色
    /// </summary>
    public class Role : BaseEntity<int>
    {
        /// <summary>
        /// 名稱
        /// </summary>
        public virtual string Name { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public virtual string Description { get; set; }
    }
}
