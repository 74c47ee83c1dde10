/*
 * Security settings: its own properties, plus a token-access part read from the child node that
 * TokenAccessExpression selects.
 */
using System.Xml.XPath;

namespace System.Applications.Configuration
{
    /// <summary>
    /// 驗證設定
    /// </summary>
    public class SecurityConfiguration : PropertyableConfiguration
    {
        /// <summary>
        /// token-access 設定，沒有該節點時沒有屬性
        /// </summary>
        public PropertyableConfiguration TokenAccess { get; private set; }

        public SecurityConfiguration(XPathNavigator navigator)
            : base(navigator)
        {
            // With no navigator or no such child, the part is built from null and so has no
            // properties.
            TokenAccess = new PropertyableConfiguration(navigator == null ? null : navigator.SelectSingleNode(ApplicationXmlHelper.TokenAccessExpression));
        }
    }
}
