/*
 * Loads the application configuration from XML and turns it into process-wide static state: the
 * configuration itself, one security factory and a name-keyed table of service factories.
 * Configure produces an ApplicationConfiguration. Build stores it in Config and then builds
 * Security and Services from it, so both builders read Config and must run after it is assigned.
 * BuildOne builds only while Config is still null, whereas Build replaces all three properties on
 * every call.
 */
using System.Applications;
using System.Applications.Configuration;
using System.Collections.Generic;
using System.IO;
using System.Provider;
using System.Securities;
using System.Xml;

namespace System
{
    public static class ApplicationFactory
    {
        /// <summary>
        /// 應用程式設定檔
        /// </summary>
        public static ApplicationConfiguration Config { get; private set; }
        /// <summary>
        /// 安排權限系統
        /// </summary>
        public static ISecurityFactory Security { get; private set; }
        /// <summary>
        /// 安排服務
        /// </summary>
        public static IDictionary<string, IServiceFactory> Services { get; private set; }

        /// <summary>
        /// 取得設定檔，並轉換成<see cref="ApplicationConfiguration"/>
        /// </summary>
        /// <returns>應用程式設定</returns>
        public static ApplicationConfiguration Configure()
        {
            // The "~" path is resolved by PathHelper.MapPath. If the file is absent, an empty
            // configuration is returned instead of throwing, so Build still yields the fallback
            // security factory and no services.
            string filename = PathHelper.MapPath("~/AppConfig.xml");
            if (File.Exists(filename) == true)
            {
                using (FileStream fs = File.OpenRead(filename))
                {
                    // The configuration is constructed while the file stream is still open, and
                    // the stream is closed as soon as the constructor returns.
                    return new ApplicationConfiguration(new XmlTextReader(fs, XmlNodeType.Document, null));
                }
            }
            return new ApplicationConfiguration();
        }

        /// <summary>
        /// 透過指定的<see cref="XmlTextReader"/>物件，取得設定，並轉換成<see cref="ApplicationConfiguration"/>
        /// </summary>
        /// <param name="reader"><see cref="XmlTextReader"/></param>
        /// <returns>應用程式設定</returns>
        public static ApplicationConfiguration Configure(XmlTextReader reader)
        {
            return new ApplicationConfiguration(reader);
        }

        public static void BuildOne()
        {
            // Only Config is checked, so once any Build has assigned Config, later calls here do
            // nothing.
            if (Config == null)
                Build(Configure());
        }
        /// <summary>
        /// 建置應用程式基礎設施，如安全、服務
        /// </summary>
        public static void Build()
        {
            Build(Configure());
        }

        /// <summary>
        /// 透過指定應用程式設定來建置應用程式基礎設施，如安全、服務
        /// </summary>
        /// <param name="config">應用程式設定</param>
        public static void Build(ApplicationConfiguration config)
        {
            Config = config;
            BuildSecurity();
            BuildServices();
        }

        private static void BuildSecurity()
        {
            // A security section that names a provider yields that factory. Otherwise
            // EmptySecurityFactory is used; its user, role and application services throw, but it
            // still supplies identity and token-access services.
            if (Config.Security.Properties.HasProvider())
            {
                Security = Config.Security.Properties.GetProvider<ISecurityFactory>();
            }
            else
            {
                Security = new EmptySecurityFactory();
            }
            Security.Initialize(Config.Security);
        }

        private static void BuildServices()
        {
            Services = new Dictionary<string, IServiceFactory>();
            foreach (var service in Config.Services)
            {
                // Each service section names its own provider, and the factory is initialized with
                // that section before it is registered. Keys come from Config.Services, which is
                // itself a dictionary, so no key repeats in the new table.
                IServiceFactory factory = service.Value.Properties.GetProvider<IServiceFactory>();
                factory.Initialize(service.Value);
                Services.Add(service.Key, factory);
            }
            Security.Initialize(Config.Security);
        }
    }
}
