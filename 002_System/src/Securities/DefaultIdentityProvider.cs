namespace System.Securities
{
    /// <summary>
    /// 預設身分識別服務
    /// </summary>
    public class DefaultIdentityProvider : IIdentityService
    {
        [ThreadStatic]
        internal static User currentUser;

        internal static readonly User EmptyUser = new User();

        public bool IsAuthenticated
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 取得目前登入的使用者
        /// </summary>
        public User CurrentUser
        {
            get
            {
                return currentUser ?? EmptyUser;
            }
        }

        /// <summary>
        /// 設定目前登入的使用者
        /// </summary>
        /// <param name="user"></param>
        public void SetCurrentUser(User user)
        {
            currentUser = user;
        }

        public void ClearCurrentUser()
        {
            currentUser = null;
        }

        /// <summary>
        /// 檢查使用者是否在角色
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="roleName"></param>
        /// <returns></returns>
        public bool IsUserInRole(string userName, string roleName)
        {
            return false;
        }

        /// <summary>
        /// 檢查使用者的Controller Action是否在角色中
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool HasPermission(string controller, string action)
        {
            return false;
        }
    }
}
