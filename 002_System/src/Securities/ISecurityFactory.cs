/*
 * Security service factory: it is initialised with the security settings and then hands out the
 * application, user, role, identity and token-access services.
 */
using System.Applications.Configuration;

namespace System.Securities
{
    /// <summary>
    /// 驗證工廠
    /// </summary>
    public interface ISecurityFactory
    {
        IApplicationService ApplicationService { get; }

        IUserService UserService { get; }

        IRoleService RoleService { get; }

        /// <summary>
        /// 身分識別服務
        /// </summary>
        IIdentityService Identity { get; }

        ITokenAccessService TokenAccess { get; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="config">驗證設定</param>
        void Initialize(SecurityConfiguration config);
    }
}
