/*
 * Contract for the signed-in user: tells whether one is present, sets or clears it, and answers
 * role and permission checks.
 */
namespace System.Securities
{
    /// <summary>
    /// 身分識別服務
    /// </summary>
    public interface IIdentityService
    {
        bool IsAuthenticated { get; }

        /// <summary>
        /// 取得目前登入的使用者
        /// </summary>
        User CurrentUser { get; }

        void SetCurrentUser(User user);

        void ClearCurrentUser();

        bool IsUserInRole(string userName, string roleName);

        bool HasPermission(string controller, string action);
    }
}
