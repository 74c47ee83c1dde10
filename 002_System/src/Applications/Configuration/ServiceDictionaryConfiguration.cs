/*
 * Settings of the service collection, read only from the properties of its element.
 */
using System.Xml.XPath;

namespace System.Applications.Configuration
{
    /// <summary>
    /// 服務設定集合
    /// </summary>
    public class ServiceDictionaryConfiguration : PropertyableConfiguration
    {
        public ServiceDictionaryConfiguration(XPathNavigator navigator)
            : base(navigator)
        { }
    }
}
