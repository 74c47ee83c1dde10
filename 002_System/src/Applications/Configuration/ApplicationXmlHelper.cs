/*
 * Holds a namespace prefix mapping and precompiled XPath queries for reading the application
 * configuration XML. It also opens that XML as a schema-validated XPath navigator. The static
 * constructor registers the prefix "app" for the schema namespace and compiles each query once
 * against that manager, so every element name in these queries carries the app: prefix.
 * GetNavigator takes a text reader, validates the whole document against the embedded schema
 * through XmlHelper, and returns a navigator for the compiled queries to run against.
 */
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Configuration;
using System.Linq.Expressions;

namespace System.Applications.Configuration
{
    public class ApplicationXmlHelper
    {
        public const string NamespacePrefix = "app";
        public const string SchemaNamespace = "urn:applicaion-configuration-1.0";
        /// <summary>
        /// Unprefixed XML attributes belong to no namespace, which is what this empty value
        /// matches.
        /// </summary>
        public const string AttributeNamespace = "";
        public const string SectionName = "applicaion-configuration";

        public static XmlNamespaceManager NamespaceManager { get; private set; }

        public static XPathExpression PropertiesExpression { get; private set; }

        public static XPathExpression ServicesExpression { get; private set; }

        public static XPathExpression SecurityExpression { get; private set; }

        public static XPathExpression TokenAccessExpression { get; private set; }

        public static XPathExpression ServiceDictionariesExpression { get; private set; }

        public static XPathExpression AssemblyServersExpression { get; private set; }

        public static XPathExpression AssembliesExpression { get; private set; }

        static ApplicationXmlHelper()
        {
            XmlNameTable nameTable = new NameTable();

            NamespaceManager = new XmlNamespaceManager(nameTable);
            NamespaceManager.AddNamespace(NamespacePrefix, SchemaNamespace);

            // This query is relative to the navigator's current node, unlike the queries below,
            // which search the whole document with //. Evaluate it from an element that holds
            // property children.
            PropertiesExpression = XPathExpression.Compile("./app:property", NamespaceManager);

            SecurityExpression = XPathExpression.Compile("//app:security", NamespaceManager);

            ServicesExpression = XPathExpression.Compile("//app:services/app:service", NamespaceManager);

            TokenAccessExpression = XPathExpression.Compile("//app:security/app:token-access", NamespaceManager);

            ServiceDictionariesExpression = XPathExpression.Compile("//app:service-dictionaries/app:service-dictionary", NamespaceManager);

            AssemblyServersExpression = XPathExpression.Compile("//app:assembly-servers/app:assembly-server", NamespaceManager);

            AssembliesExpression = XPathExpression.Compile("//app:assemblies/app:assembly", NamespaceManager);
        }

        internal static XPathNavigator GetNavigator(XmlTextReader reader)
        {
            XPathNavigator navigator;

            var schemaSet = XmlHelper.GetXmlSchemaSet("System.Applications.Configuration.ApplicationSchema.xsd");
            var settings = XmlHelper.CreateReaderSettings(schemaSet);

            // Clearing the resolver keeps the reader from fetching external DTDs or entities while
            // the document is read.
            reader.XmlResolver = null;

            // XPathDocument reads the entire input here, so a schema violation anywhere throws
            // from XmlHelper's validation handler before a navigator is returned.
            navigator = new XPathDocument(XmlReader.Create(reader, settings)).CreateNavigator();

            // Moves from the document root node to its first child, which is normally the
            // top-level element because the reader settings skip comments.
            navigator.MoveToFirstChild();

            return navigator;
        }
    }
}
