/*
 * Parses XML text into an XDocument and can validate it against a schema given as text. Schema
 * reading and document validation both report problems to ValidationEventHandler, which records
 * each one in xmlValidationErrors. After loading, any recorded message, warning or error, makes
 * evaluate throw with all the messages listed and the caller's hint. XDocument.Load itself reports
 * malformed XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Xml.Schema;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class xmldocument : ExpressionFunctionBase
    {
        /// <summary>
        /// ValidationEventHandler fills this list, and evaluate reads it after XDocument.Load.
        /// </summary>
        private List<string> xmlValidationErrors = new List<string>();

        public static XNamespace CONFIGURATION_XML_NAMESPACE = "http://www.vendor.example/NCalcExpressionLanguage";

        public xmldocument(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 3)
        {
        }

        public override object evaluate()
        {
            // Parameters
            string xmlString = getMandatoryParameter<string>(0, false, false);
            string xmlSchema = getOptionalParameter<string>(1, null, true, true);
            string errorHint = getOptionalParameter<string>(2, "", false, true);

            // Create event handler for XML validation
            ValidationEventHandler xmlValidationEventHandler = new ValidationEventHandler(ValidationEventHandler);

            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();

            // XML Schema
            if (xmlSchema != null)
            {
                try
                {
                    XmlSchema xSchema = XmlSchema.Read(XmlReader.Create(new StringReader(xmlSchema)), xmlValidationEventHandler);
                    xmlReaderSettings.Schemas.Add(xSchema);
                }
                catch (Exception e)
                {
                    // An exception thrown while reading the schema is wrapped with the hint.
                    // Schema problems passed to the handler instead come to light after loading.
                    throw new Exception("XML Schema reading failed in XmlDocument function. " + errorHint, e);
                }
            }
            
            xmlReaderSettings.ValidationType = ValidationType.Schema;
            xmlReaderSettings.ValidationEventHandler += xmlValidationEventHandler;
            xmlReaderSettings.CloseInput = true;
            // Inline schemas and schemaLocation hints are processed even when no schema parameter
            // is given, so a document can be validated against schemas it references itself.
            xmlReaderSettings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ProcessSchemaLocation | XmlSchemaValidationFlags.ProcessIdentityConstraints;


            // XML Reader
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(xmlString)))
            using (XmlReader vxmlReader = XmlReader.Create(xmlReader, xmlReaderSettings))
            {
                XDocument xDoc = XDocument.Load(vxmlReader);
                if (xmlValidationErrors.Count > 0)
                {
                    throw new Exception("Errors validating xml data in \"XmlDocument\" function. " + errorHint + " Following errors were encountered:\r\n- " + String.Join("\r\n- ", xmlValidationErrors.ToArray()));
                }
                return xDoc;
            }

        }

        private void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // Each entry is the severity followed by the message, for example "Warning ..." or
            // "Error ...".
            xmlValidationErrors.Add(e.Severity.ToString() + " " + e.Message);
        }

    }
}
