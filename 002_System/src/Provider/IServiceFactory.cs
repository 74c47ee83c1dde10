/*
 * A service of the application: ApplicationFactory makes the type that a service's provider
 * property names and initialises it with that service's configuration.
 */
using System.Applications.Configuration;

namespace System.Provider
{
    public interface IServiceFactory
    {
        void Initialize(ServiceConfiguration config);
    }
}
