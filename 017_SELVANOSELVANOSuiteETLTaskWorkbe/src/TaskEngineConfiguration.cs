/*
 * Loads the configuration XML, validates it against a schema embedded as a resource, and exposes
 * the root element in three ways. Root attributes become string settings, root child elements
 * become the task sequence, and commonparameters/parameter elements become evaluated common
 * parameters. Validation problems are collected during loading and reported together in one
 * exception, not one at a time. readCommonParameters has to be called before getCommonParameters
 * returns anything other than null. The static namespace manager binds the "integration" prefix
 * used by the XPath queries here and in the task base class.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench
{
    /// <summary>
    /// foreach binds to the public GetEnumerator below, whose typed Current lets callers write
    /// foreach (XElement task in configuration).
    /// </summary>
    public class TaskEngineConfiguration : IEnumerable
    {
        /**
         * Namespace for configuration file
         */
        public static XNamespace CONFIGURATION_XML_NAMESPACE = "http://www.selvano.com/SELVANOSuite/ETLTaskWorkbench";

        /// <summary>
        /// A snapshot of every root child element in document order, taken at load time and
        /// including the commonparameters element.
        /// </summary>
        private XElement[] tasks;
        private Dictionary<string, object> commonParameters; //Common parameter values
        /// <summary>
        /// Keyed by attribute local name; the engine may add a logfile entry afterwards through
        /// setSetting.
        /// </summary>
        private Dictionary<string, string> settings = new Dictionary<string, string>();
        private List<string> xmlValidationErrors = new List<string>();
        private XDocument configuration;

        public static XmlNamespaceManager namespaceManager;

        static TaskEngineConfiguration()
        {
            namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("integration", CONFIGURATION_XML_NAMESPACE.ToString());
        }

        public TaskEngineConfiguration(string configurationFileContents)
        {
            //Read configuration file
            ValidationEventHandler configError = new ValidationEventHandler(ValidationEventHandler);
            XmlReader schemaReader = XmlReader.Create(new StringReader(ETLTaskWorkbench.Properties.Resources.TaskConfigurationSchema));
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.Schemas.Add(CONFIGURATION_XML_NAMESPACE.NamespaceName, schemaReader);
            readerSettings.ValidationType = ValidationType.Schema;
            // Warnings are reported too (see ReportValidationWarnings), and any collected message,
            // warning or error alike, makes the constructor throw.
            readerSettings.ValidationEventHandler += configError;
            readerSettings.CloseInput = true;
            readerSettings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.ProcessInlineSchema |
                System.Xml.Schema.XmlSchemaValidationFlags.ProcessSchemaLocation |
                System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings |
                System.Xml.Schema.XmlSchemaValidationFlags.ProcessIdentityConstraints;
            // The inner reader reads the raw string and the outer one applies the validation
            // settings.
            XmlReader reader = XmlReader.Create(XmlReader.Create(new StringReader(configurationFileContents)), readerSettings);

            // Validation events fire while Load reads the document. Text that is not well-formed
            // XML throws XmlException here instead of going into the list.
            this.configuration = XDocument.Load(reader);

            //Report xsd parse errors
            if (xmlValidationErrors.Count > 0)
            {
                // For example: "Configuration file is not valid:" followed by one "- Error ..."
                // line per message.
                throw new Exception("Configuration file is not valid:\r\n- " + String.Join("\r\n- ", xmlValidationErrors.ToArray()));
            }

            //Read settings
            foreach (XAttribute attribute in this.configuration.Root.Attributes())
            {
                // Namespace declarations count as attributes in LINQ to XML, so keys such as
                // "xmlns" appear as well. A repeated local name makes Add throw.
                settings.Add(attribute.Name.LocalName, attribute.Value);
            }

            //Handle tasks
            this.tasks = configuration.Root.Elements().ToArray();
        }

        private void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // Each entry is the severity followed by the message, for example "Warning ..." or
            // "Error ...".
            xmlValidationErrors.Add(e.Severity + " " + e.Message);
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public ImportConfigurationEnum GetEnumerator()
        {
            return new ImportConfigurationEnum(tasks);
        }

        /**
         * Find setting value that must be set in configuration source
         */
        public String getMandatorySetting(string settingName)
        {
            if (!settings.ContainsKey(settingName))
            {
                throw new Exception("Setting \"" + settingName + "\" was not found.");
            }
            return settings[settingName];
        }

        /**
         * Find setting value that may be optionally set in configuration source
         */
        public String getOptionalSetting(string settingName, string defaultValue = null)
        {
            if (!settings.ContainsKey(settingName))
            {
                return defaultValue;
            }
            return settings[settingName];
        }

        /**
         * Get all settings
         */
        public Dictionary<string, string> getSettings()
        {
            // Returns the live dictionary, so changes made by callers affect later lookups.
            return settings;
        }

        /**
         * Set setting value
         */
        public void setSetting(String key, String value)
        {
            settings[key] = value;
        }

        /**
         * Helper function for reading xml attribute values
         */
        public static string getXmlAttribute(XElement element, string attribute)
        {
            // A missing attribute yields an empty string, never null.
            if (element.Attribute(attribute) == null)
            {
                return "";
            }
            return element.Attribute(attribute).Value;
        }

        /**
         * Read common parameters
         */
        public void readCommonParameters(IContextManager context)
        {
            // Each call rebuilds the dictionary from scratch.
            commonParameters = new Dictionary<string, object>();
            // Parameters are taken in document order, and the dictionary being filled is the
            // expression environment. An expression can therefore use parameters defined above it,
            // but not below.
            foreach (XElement parameter in configuration.Root.XPathSelectElements("integration:commonparameters/integration:parameter", namespaceManager))
            {
                // When both are present, value takes precedence and is stored as a string; a
                // repeated name makes Add throw.
                if (parameter.Attribute("value") != null)
                {
                    commonParameters.Add(parameter.Attribute("name").Value, parameter.Attribute("value").Value);
                }
                else
                if (parameter.Attribute("expression") != null)
                {
                    /**
                     * Dynamic expressions are possible
                     */
                    commonParameters.Add(parameter.Attribute("name").Value, context.getExpressionEngine().evaluateExpression<object>(parameter.Attribute("expression").Value, commonParameters));
                } else
                {
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined in common parameters. Parameter name \"" + parameter.Attribute("name").Value + "\"");
                }
            }
        }

        /**
         * Get common parameters
         */
        public Dictionary<string, Object> getCommonParameters()
        {
            return commonParameters;
        }
    }

    /**
     * Enumeration for tasks
     */
    public class ImportConfigurationEnum : IEnumerator
    {
        private XElement[] tasks;

        /// <summary>
        /// Starts before the first element, as IEnumerator requires, so MoveNext must be called
        /// before Current.
        /// </summary>
        int position = -1;

        public ImportConfigurationEnum(XElement[] tasks)
        {
            this.tasks = tasks;
        }

        public bool MoveNext()
        {
            position++;
            // Position keeps growing past the end; Reset sets it back to -1.
            return (position < tasks.Length);
        }

        public void Reset()
        {
            position = -1;
        }

        object IEnumerator.Current
        {
            get
            {
                return tasks[position];
            }
        }

        public XElement Current
        {
            get
            {
                try
                {
                    return tasks[position];
                }
                catch (IndexOutOfRangeException)
                {
                    // Reading before the first MoveNext or after the end becomes
                    // InvalidOperationException, as the IEnumerator contract expects.
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
