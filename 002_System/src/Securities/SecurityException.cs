namespace System.Securities
{
    /// <summary>
    /// 驗證相關例外
    /// </summary>
    public class SecurityException : Exception
    {
        public SecurityException(string message)
            : base(message)
        { }
    }
    /// <summary>
    /// 代表該帳號已為他人使用
    /// </summary>
    public class UserExistedException : SecurityException
    {
        /// <summary>
        /// 透過指定資訊，來初始化新執行個體
        /// </summary>
        public UserExistedException()
            : base("UserExisted")
        { }
    }
    /// <summary>
    /// 代表密碼錯誤
    /// </summary>
    public class PasswordErrorException : SecurityException
    {
        /// <summary>
        /// 透過指定資訊，來初始化新執行個體
        /// </summary>
        public PasswordErrorException()
            : base("PasswordError")
        { }
    }
    /// <summary>
    /// 代表查詢不到該使用者
    /// </summary>
    public class NotFoundUserException : SecurityException
    {
        /// <summary>
        /// 透過指定資訊，來初始化新執行個體
        /// </summary>
        public NotFoundUserException()
            : base("NotFoundUser")
        { }
    }
}
