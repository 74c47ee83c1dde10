/*
 * One service's settings: its properties and the name attribute of its element.
 */
using System.Xml.XPath;

namespace System.Applications.Configuration
{
    /// <summary>
    /// 服務設定
    /// </summary>
    public class ServiceConfiguration : PropertyableConfiguration
    {
        /// <summary>
        /// 名稱
        /// </summary>
        public string Name { get; private set; }

        public ServiceConfiguration(XPathNavigator navigator)
            : base(navigator)
        {
            // The navigator must not be null, because this line reads from it directly.
            Name = navigator.GetAttribute("name", "");
        }
    }
}
