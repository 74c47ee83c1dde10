/*
 * Fallback security factory used when the security configuration names no provider. Its
 * application, user and role services throw NotImplementedException on access. Initialize still
 * supplies working identity and token-access services, taken from configured providers when
 * present and from default implementations otherwise.
 */
using System.Applications;
using System.Applications.Configuration;
namespace System.Securities
{
    /// <summary>
    /// 預設驗證工具
    /// </summary>
    public class EmptySecurityFactory : ISecurityFactory
    {
        #region Facade

        /// <summary>
        /// 未設定驗證工廠
        /// </summary>
        /// <exception cref="NotImplementedException">NotImplementedException</exception>
        public IApplicationService ApplicationService
        {
            get { throw new NotImplementedException("未設定SecurityFactory"); }
        }

        /// <summary>
        ///未設定驗證工廠
        /// </summary>
        /// <exception cref="NotImplementedException">NotImplementedException</exception>
        public IUserService UserService
        {
            get { throw new NotImplementedException("未設定SecurityFactory"); }
        }

        /// <summary>
        ///未設定驗證工廠
        /// </summary>
        /// <exception cref="NotImplementedException">NotImplementedException</exception>
        public IRoleService RoleService
        {
            get { throw new NotImplementedException("未設定SecurityFactory"); }
        }

        /// <summary>
        ///provider = DefaultIdentityProvider
        /// </summary>
        public IIdentityService Identity { get; private set; }

        /// <summary>
        /// Like Identity, this is set only by Initialize and stays null until then.
        /// </summary>
        public ITokenAccessService TokenAccess { get; private set; }
        #endregion
        #region ISecurityFactory 成員

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="config">驗證Provider</param>
        public void Initialize(SecurityConfiguration config)
        {
            // The identity provider is looked up through a named property of the security section
            // itself, whereas the token-access provider comes from the section's TokenAccess
            // subsection.
            if (config.Properties.HasName(PropertyValueHelper.IdentityProviderSring))
                Identity = config.Properties.GetProvider<IIdentityService>(PropertyValueHelper.IdentityProviderSring);
            else
                Identity = new DefaultIdentityProvider();


            if (config.TokenAccess.Properties.HasProvider())
            {
                this.TokenAccess = config.TokenAccess.Properties.GetProvider<ITokenAccessService>();
            }
            else
            {
                // Used when the TokenAccess subsection names no provider.
                this.TokenAccess = new DefaultTokenAccessFacotry();
            }
        }
        #endregion
    }
}
