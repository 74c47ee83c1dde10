/*
 * Base of the application configuration parts: the name and value of each property child of the
 * element it is given. A null navigator leaves Properties empty and parses nothing.
 */
using System.Collections.Specialized;
using System.Xml.XPath;

namespace System.Applications.Configuration
{
    public class PropertyableConfiguration
    {
        /// <summary>
        /// 屬性，不存在的名稱為 null
        /// </summary>
        public NameValueCollection Properties { get; private set; }

        public PropertyableConfiguration(XPathNavigator navigator)
        {
            Properties = new NameValueCollection();
            if (navigator == null)
            {
                return;
            }

            XPathNodeIterator iterator = navigator.Select(ApplicationXmlHelper.PropertiesExpression);
            while (iterator.MoveNext())
            {
                Properties[iterator.Current.GetAttribute("name", "")] = iterator.Current.GetAttribute("value", "");
            }
            Parse(navigator);
        }

        /// <summary>
        /// 解析設定檔
        /// </summary>
        /// <param name="navigator">導覽器</param>
        protected virtual void Parse(XPathNavigator navigator)
        { }
    }
}
