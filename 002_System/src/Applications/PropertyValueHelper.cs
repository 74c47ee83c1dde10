/*
 * Reads the properties of a configuration part: whether a name or a provider is given, and an
 * instance of the type that a property names.
 */
using System.Collections.Specialized;

namespace System.Applications
{
    public static class PropertyValueHelper
    {
        /// <summary>
        /// 身分識別服務型別的屬性名稱
        /// </summary>
        public const string IdentityProviderSring = "identityProvider";

        const string Provider = "provider";

        public static bool HasName(this NameValueCollection properties, string name)
        {
            return properties[name] != null;
        }

        public static bool HasProvider(this NameValueCollection properties)
        {
            return properties.HasName(Provider);
        }

        public static T GetProvider<T>(this NameValueCollection properties)
        {
            return properties.GetProvider<T>(Provider);
        }

        public static T GetProvider<T>(this NameValueCollection properties, string name)
        {
            return Reflector.CreateInstance<T>(properties[name]);
        }
    }
}
