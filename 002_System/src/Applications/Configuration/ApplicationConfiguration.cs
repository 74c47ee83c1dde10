/*
 * Holds the parsed application configuration: a security section, services keyed by name, and
 * lists of service dictionaries, assembly servers and assemblies, plus appId and secret read from
 * the inherited property bag. The XML reader constructor hands a navigator built by
 * ApplicationXmlHelper to the base class, and Parse fills each section from its own XPath
 * expression. The parameterless constructor builds the same shape with empty collections and a
 * security section made from no node. Code that reads a configuration without a file therefore
 * sees empty sections rather than null ones.
 */
using System.Applications.Configuration;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace System.Applications.Configuration
{
    /// <summary>
    /// 應用程式設定檔
    /// </summary>
    public class ApplicationConfiguration : PropertyableConfiguration
    {
        /// <summary>
        /// 驗證設定
        /// </summary>
        public SecurityConfiguration Security { get; private set; }

        /// <summary>
        /// 服務設定
        /// </summary>
        public IDictionary<string, ServiceConfiguration> Services { get; private set; }

        /// <summary>
        /// 服務設定集合
        /// </summary>
        public IList<ServiceDictionaryConfiguration> ServiceDictionaries { get; private set; }

        /// <summary>
        /// 執行檔
        /// </summary>
        public IList<AssemblyServerConfiguration> AssemblyServers { get; private set; }

        /// <summary>
        /// 執行檔
        /// </summary>
        public IList<AssemblyConfiguration> Assemblies { get; private set; }

        /// <summary>
        /// 應用程式代號
        /// </summary>
        public string AppId
        {
            get
            {
                // The lookup is delegated to the inherited Properties indexer, so what a missing
                // "appId" yields depends on that indexer.
                return Properties["appId"];
            }
        }
        /// <summary>
        /// 金鑰
        /// </summary>
        public string Secret
        {
            get
            {
                return Properties["secret"];
            }
        }

        /// <summary>
        /// 初始化 <see cref="ApplicationConfiguration"/> 類別的新執行個體
        /// </summary>
        public ApplicationConfiguration() : base(null)
        {
            // Matches what ParseSecurity produces when the XML has no security node, because
            // SelectSingleNode then returns null.
            this.Security = new SecurityConfiguration(null);
            Services = new Dictionary<string, ServiceConfiguration>();
            ServiceDictionaries = new List<ServiceDictionaryConfiguration>();
            AssemblyServers = new List<AssemblyServerConfiguration>();
            Assemblies = new List<AssemblyConfiguration>();
        }

        /// <summary>
        /// 初始化 <see cref="ApplicationConfiguration"/> 類別的新執行個體
        /// </summary>
        /// <param name="reader"><see cref="XmlTextReader"/></param>
        public ApplicationConfiguration(XmlTextReader reader)
            : base(ApplicationXmlHelper.GetNavigator(reader))
        { }

        /// <summary>
        /// 解析設定檔
        /// </summary>
        /// <param name="navigator">導覽器</param>
        protected override void Parse(XPathNavigator navigator)
        {
            // Each section is read on its own from the same root navigator, so the order of these
            // calls does not change the result. Every Parse step replaces its collection with a
            // new one rather than appending to an old one.
            ParseSecurity(navigator);
            ParseServices(navigator);
            ParseServiceDictionaries(navigator);
            ParseAssemblyServers(navigator);
            ParseAssemblies(navigator);
        }

        private void ParseSecurity(XPathNavigator navigator)
        {
            // SelectSingleNode returns null when no node matches, which gives the same empty
            // security section as the parameterless constructor.
            Security = new SecurityConfiguration(navigator.SelectSingleNode(ApplicationXmlHelper.SecurityExpression));
        }

        private void ParseServices(XPathNavigator navigator)
        {
            Services = new Dictionary<string, ServiceConfiguration>();
            XPathNodeIterator iterator = navigator.Select(ApplicationXmlHelper.ServicesExpression);
            while (iterator.MoveNext())
            {
                ServiceConfiguration service = new ServiceConfiguration(iterator.Current);
                // Entries are keyed by the service's own Name. Two services with the same name
                // make Dictionary.Add throw ArgumentException and stop parsing, and a null name
                // throws ArgumentNullException.
                Services.Add(service.Name, service);
            }
        }

        private void ParseServiceDictionaries(XPathNavigator navigator)
        {
            ServiceDictionaries = new List<ServiceDictionaryConfiguration>();
            XPathNodeIterator iterator = navigator.Select(ApplicationXmlHelper.ServiceDictionariesExpression);
            while (iterator.MoveNext())
            {
                // The lists keep document order and accept duplicates, unlike the service
                // dictionary.
                ServiceDictionaries.Add(new ServiceDictionaryConfiguration(iterator.Current));
            }
        }

        private void ParseAssemblyServers(XPathNavigator navigator)
        {
            AssemblyServers = new List<AssemblyServerConfiguration>();
            XPathNodeIterator iterator = navigator.Select(ApplicationXmlHelper.AssemblyServersExpression);
            while (iterator.MoveNext())
            {
                AssemblyServers.Add(new AssemblyServerConfiguration(iterator.Current));
            }
        }
        private void ParseAssemblies(XPathNavigator navigator)
        {
            Assemblies = new List<AssemblyConfiguration>();
            XPathNodeIterator iterator = navigator.Select(ApplicationXmlHelper.AssembliesExpression);
            while (iterator.MoveNext())
            {
                Assemblies.Add(new AssemblyConfiguration(iterator.Current));
            }
        }
    }
}
