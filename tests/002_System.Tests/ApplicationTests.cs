/*
 * Tests ApplicationFactory, which reads the XML application configuration from the app config file
 * or a given reader, validates it against its schema and builds the security and service objects
 * it names by type. Read wraps a fragment in the root element and namespace that Configure
 * expects. Build and BuildOne set static members of ApplicationFactory, so later reads see the
 * configuration built last. The remaining tests check DefaultIdentityProvider's per-thread current
 * user, the StringArrayConverter and IocSection configuration readers, and the messages of small
 * model and exception types.
 */
using System.Applications.Configuration;
using System.Configuration;
using System.Configuration.Ioc;
using System.Data;
using System.IO;
using System.Provider;
using System.Securities;
using System.Threading;
using System.Xml;
using Xunit;

namespace System.Tests
{
    /// <summary>
    /// An empty subclass that the configuration names by type, so the built Identity can be
    /// recognised by its exact type.
    /// </summary>
    public class NamedIdentity : DefaultIdentityProvider { }

    /// <summary>
    /// Named by the configuration as the token-access provider, so the built TokenAccess can be
    /// checked by type.
    /// </summary>
    public class TokenAccess : ITokenAccessService { }

    /// <summary>
    /// Keeps the ServiceConfiguration passed to Initialize, so the test can see which properties
    /// the factory received.
    /// </summary>
    public class MailFactory : IServiceFactory
    {
        public ServiceConfiguration Config { get; private set; }

        public void Initialize(ServiceConfiguration config) { Config = config; }
    }

    public class ApplicationTests
    {
        private static ApplicationConfiguration Read(string body)
        {
            // Supplies the root element and namespace, so each test writes only the inner
            // elements.
            var xml = "<applicaion-configuration xmlns='urn:applicaion-configuration-1.0'>" + body + "</applicaion-configuration>";
            return ApplicationFactory.Configure(new XmlTextReader(new StringReader(xml)));
        }

        [Fact]
        public void ConfigureReadsAppConfigBesideTheApplication()
        {
            // The parameterless overload reads the configuration beside the application; property
            // values come back as strings, including assembly-qualified type names.
            var config = ApplicationFactory.Configure();
            Assert.Equal("tests", config.AppId);
            Assert.Equal("s3cret", config.Secret);
            Assert.Equal("System.Tests.NamedIdentity, 002_System.Tests", config.Security.Properties["identityProvider"]);
            Assert.Equal("System.Tests.TokenAccess, 002_System.Tests", config.Security.TokenAccess.Properties["provider"]);
            Assert.Equal("localhost", config.Services["mail"].Properties["host"]);
            Assert.Equal("mail", config.Services["mail"].Name);
            Assert.Equal("codes", config.ServiceDictionaries[0].Properties["kind"]);
            Assert.Equal("http://localhost/", config.AssemblyServers[0].Properties["url"]);
            Assert.Equal(new[] { "Tools", "tools.dll", "1.0" }, new[] { config.Assemblies[0].Name, config.Assemblies[0].Address, config.Assemblies[0].Version });
            // An absent property key reads as null rather than throwing.
            Assert.Null(config.Properties["absent"]);
        }

        [Fact]
        public void ConfigureRefusesADocumentOutsideTheSchema()
        {
            // A property without a name and an element the schema does not define both fail with
            // ConfigurationErrorsException.
            Assert.Throws<ConfigurationErrorsException>(() => Read("<property value='no name' />"));
            Assert.Throws<ConfigurationErrorsException>(() => Read("<unknown />"));

            // A document with only appId leaves Secret null and the security, token-access and
            // service collections empty rather than null; a bare security element and a new
            // ApplicationConfiguration do the same.
            var empty = Read("<property name='appId' value='a' />");
            Assert.Equal("a", empty.AppId);
            Assert.Null(empty.Secret);
            Assert.Empty(empty.Security.Properties);
            Assert.Empty(empty.Security.TokenAccess.Properties);
            Assert.Empty(empty.Services);
            Assert.Empty(Read("<security />").Security.TokenAccess.Properties);
            Assert.Empty(new ApplicationConfiguration().Security.TokenAccess.Properties);
        }

        [Fact]
        public void BuildMakesTheConfiguredSecurityAndServices()
        {
            // Build with no argument uses the configuration file and fills the static Security and
            // Services members from the types it names.
            ApplicationFactory.Build();
            Assert.IsType<EmptySecurityFactory>(ApplicationFactory.Security);
            Assert.IsType<NamedIdentity>(ApplicationFactory.Security.Identity);
            Assert.IsType<TokenAccess>(ApplicationFactory.Security.TokenAccess);
            var mail = Assert.IsType<MailFactory>(ApplicationFactory.Services["mail"]);
            Assert.Equal("localhost", mail.Config.Properties["host"]);
            // EmptySecurityFactory provides no UserService; reading it throws
            // NotImplementedException.
            Assert.Throws<NotImplementedException>(() => ApplicationFactory.Security.UserService);

            // Without security settings, the defaults DefaultIdentityProvider and
            // DefaultTokenAccessFacotry are used, and Services is left empty, so nothing from the
            // earlier Build remains.
            ApplicationFactory.Build(Read("<property name='appId' value='bare' />"));
            Assert.IsType<DefaultIdentityProvider>(ApplicationFactory.Security.Identity);
            Assert.IsType<DefaultTokenAccessFacotry>(ApplicationFactory.Security.TokenAccess);
            Assert.Empty(ApplicationFactory.Services);

            // After a Build, BuildOne keeps the existing configuration: Config still carries appId
            // "bare".
            ApplicationFactory.BuildOne();
            Assert.Equal("bare", ApplicationFactory.Config.AppId);

            // A provider type name that cannot be resolved makes Build throw ArgumentException.
            var missing = Read("<services><service name='x'><property name='provider' value='No.Such, Type' /></service></services>");
            Assert.Throws<ArgumentException>(() => ApplicationFactory.Build(missing));
        }

        [Fact]
        public void DefaultIdentityKeepsTheCurrentUser()
        {
            var identity = new DefaultIdentityProvider();
            // With no user set, CurrentUser is still a non-null User, and the same object comes
            // back after ClearCurrentUser.
            var empty = identity.CurrentUser;
            Assert.NotNull(empty);

            var user = new User { Id = 3, Name = "ann" };
            identity.SetCurrentUser(user);
            // A new instance on the same thread sees the user set through another instance, so the
            // user is not stored per instance; a new thread sees the empty user, so it is stored
            // per thread.
            Assert.Same(user, new DefaultIdentityProvider().CurrentUser);
            User other = null;
            var thread = new Thread(() => other = new DefaultIdentityProvider().CurrentUser);
            thread.Start();
            thread.Join();
            Assert.Same(empty, other);
            // Even with a user set, IsAuthenticated stays false and the role and permission checks
            // both deny.
            Assert.False(identity.IsAuthenticated);
            Assert.False(identity.IsUserInRole("ann", "admin"));
            Assert.False(identity.HasPermission("home", "index"));

            identity.ClearCurrentUser();
            Assert.Same(empty, identity.CurrentUser);
        }

        [Fact]
        public void ConfigurationValuesAreConverted()
        {
            var converter = new StringArrayConverter();
            // The default separator is a comma, and empty items are dropped, so "a,,b" gives two
            // items.
            Assert.Equal(new[] { "a", "b" }, converter.ConvertFrom(null, null, "a,,b"));
            // Once the separator is ";", commas stay inside the items; the two-character separator
            // ";;" is rejected with ArgumentException.
            converter.ListSeparator = ";";
            Assert.Equal(new[] { "a,b", "c" }, converter.ConvertFrom(null, null, "a,b;c"));
            Assert.Throws<ArgumentException>(() => converter.ListSeparator = ";;");

            // Types entries carry a resolved Type and a BaseType that may be null; ToString joins
            // "greeter" and the type's full name with a hyphen.
            var section = (IocSection)ConfigurationManager.GetSection("ioC");
            Assert.Equal("002_System.Tests", section.AssemblyName);
            Assert.Equal(typeof(Greeter), section.Types[0].Type);
            Assert.Equal(typeof(IGreeter), section.Types[0].BaseType);
            Assert.Equal("greeter-System.Tests.Greeter", section.Types[0].ToString());
            Assert.Null(section.Types[2].BaseType);
            Assert.Equal("System.Tests.Owner, 002_System.Tests", section.Entities[0].Type);
            Assert.Equal("System.Tests", section.Assemblies["002_System.Tests"].Where);
        }

        [Fact]
        public void ModelsDescribeThemselves()
        {
            // Mime joins category and type with a slash in both FullName and ToString. Each
            // exception's default message is its class name without the Exception suffix.
            Assert.Equal("image/png", new Mime { Category = "image", Type = "png" }.FullName);
            Assert.Equal("image/png", new Mime { Category = "image", Type = "png" }.ToString());
            Assert.Equal("t0k", new AccessToken { Token = "t0k" }.ToString());
            Assert.Equal("UserExisted", new UserExistedException().Message);
            Assert.Equal("PasswordError", new PasswordErrorException().Message);
            Assert.Equal("NotFoundUser", new NotFoundUserException().Message);
            Assert.IsAssignableFrom<SecurityException>(new ConfirmTokenErrorException());
            Assert.Equal("ConfirmTokenError", new ConfirmTokenErrorException().Message);
        }
    }
}
