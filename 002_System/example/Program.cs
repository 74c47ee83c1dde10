/*
 * Builds the application from the AppConfig.xml beside it, prints what is in force, and renders a
 * ${...} template from Data/Templates with a date in the DateFormat that App.config sets.
 */
using System;
using System.Applications.Configuration;
using System.Collections.Generic;
using System.Provider;

namespace Example
{
    public class MailServiceFactory : IServiceFactory
    {
        public string Sender { get; private set; }

        public void Initialize(ServiceConfiguration config)
        {
            Sender = config.Properties["sender"];
        }
    }

    public static class Program
    {
        public static void Main()
        {
            ApplicationFactory.Build();

            Console.WriteLine("AppId: {0}", ApplicationFactory.Config.AppId);
            foreach (var service in ApplicationFactory.Services)
            {
                Console.WriteLine("Service {0}: {1}", service.Key, service.Value.GetType().Name);
            }
            Console.WriteLine("Identity provider: {0}", ApplicationFactory.Security.Identity.GetType().Name);

            var mail = (MailServiceFactory)ApplicationFactory.Services["mail"];
            Console.WriteLine(TemplateHelper.Transform("Welcome.txt", new Dictionary<string, object>
            {
                { "appId", ApplicationFactory.Config.AppId },
                { "date", new DateTime(2026, 12, 18).ToDateString() },
                { "sender", mail.Sender }
            }));
        }
    }
}
