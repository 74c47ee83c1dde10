using System;

namespace System.Securities
{
    /// <summary>
    /// 代表一個唯一的請求驗證
    /// </summary>
    public class AccessToken
    {
        /// <summary>
        /// 請求驗證碼
        /// </summary>
        public virtual string Token { get; set; }
        /// <summary>
        /// 請求驗證的到期日
        /// </summary>
        public virtual DateTime ExpireOn { get; set; }

        public override string ToString()
        { return this.Token; }
    }
}
