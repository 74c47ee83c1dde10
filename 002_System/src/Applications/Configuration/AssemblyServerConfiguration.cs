/*
 * Assembly server settings, taken only from the property children of its element.
 */
using System.Xml.XPath;

namespace System.Applications.Configuration
{
    /// <summary>
    /// 執行檔伺服器
    /// </summary>
    public class AssemblyServerConfiguration : PropertyableConfiguration
    {
        public AssemblyServerConfiguration(XPathNavigator navigator)
            : base(navigator)
        { }
    }
}
