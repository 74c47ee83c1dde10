/*
 * Loads an XML schema, from an embedded resource or a stream, into a compiled XmlSchemaSet. Also
 * builds reader settings that validate against such a set and skip comments. The settings' handler
 * turns every reported validation problem into a ConfigurationErrorsException, so reading stops at
 * the first one.
 */
using System.IO;
using System.Configuration;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;

namespace System
{
    public static class XmlHelper
    {
        public static XmlSchemaSet GetXmlSchemaSet(string name)
        {
            // GetExecutingAssembly returns the assembly that holds XmlHelper. The name must be the
            // full manifest resource name, including the namespace.
            return GetXmlSchemaSet(Assembly.GetExecutingAssembly(), name);
        }

        public static XmlSchemaSet GetXmlSchemaSet(Assembly assebly, string name)
        {
            using (var stream = assebly.GetManifestResourceStream(name))
            {
                return GetXmlSchemaSet(stream);
            }
        }

        public static XmlSchemaSet GetXmlSchemaSet(Stream stream)
        {
            // With no handler, XmlSchema.Read throws on a malformed schema instead of reporting
            // it.
            var schema = XmlSchema.Read(stream, null);

            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(schema);
            // Compiling now makes schema errors surface here rather than during the first
            // validated read.
            schemaSet.Compile();

            return schemaSet;
        }

        public static XmlReaderSettings CreateReaderSettings(XmlSchemaSet schemaSet)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas = schemaSet;
            settings.IgnoreComments = true;
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationEventHandler += new ValidationEventHandler(ConfigSettingsValidationEventHandler);

            return settings;
        }

        #region private

        private static void ConfigSettingsValidationEventHandler(object sender, ValidationEventArgs e)
        {
            throw new ConfigurationErrorsException("An exception occurred parsing configuration :" + e.Message, e.Exception);
        }

        #endregion
    }
}
