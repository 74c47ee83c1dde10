using System.Xml.XPath;

namespace System.Applications.Configuration
{
    public class AssemblyConfiguration
    {
        /// <summary>
        /// 名稱
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 程式版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 初始化 <see cref="AssemblyConfiguration"/> 類別的新執行個體
        /// </summary>
        /// <param name="navigator">導覽器</param>
        public AssemblyConfiguration(XPathNavigator navigator)
        { Parse(navigator); }
        private void Parse(XPathNavigator navigator)
        {
            Name = navigator.GetAttribute("name", "");
            Address = navigator.GetAttribute("address", "");
            Version = navigator.GetAttribute("version", "");
        }
    }
}
