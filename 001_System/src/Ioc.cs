/*
 * Static facade over the application's IIocProvider. The provider is made on first use from the
 * ioC section of the application's configuration, or from a new IocSection's defaults when there
 * is none, as an instance of the type its provider attribute names, initialised with that section.
 */
using System.Configuration;
using System.Configuration.Ioc;

namespace System
{
    public static class Ioc
    {
        private static IIocProvider provider;

        public static IIocProvider Provider
        {
            get
            {
                if (provider == null)
                {
                    var config = ConfigurationManager.GetSection("ioC") as IocSection ?? new IocSection();
                    var instance = (IIocProvider)Activator.CreateInstance(Type.GetType(config.Provider, true));
                    instance.Initialize(config, null);
                    provider = instance;
                }

                return provider;
            }
        }

        public static void Register(Type baseType, Type targetType)
        {
            Provider.Register(baseType, targetType);
        }

        public static T New<T>(params object[] args)
        {
            return Provider.New<T>(args);
        }

        public static object New(Type type, params object[] args)
        {
            return Provider.New(type, args);
        }

        public static bool Exist<T>()
        {
            return Provider.Exist<T>();
        }

        public static bool Exist(Type type)
        {
            return Provider.Exist(type);
        }
    }
}
