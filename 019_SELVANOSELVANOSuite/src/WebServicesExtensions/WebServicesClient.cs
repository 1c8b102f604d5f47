using System.Linq;
using System;
using System.Collections.Generic;
using System.Resources;
using System.IO;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    public abstract class WebServicesClient : IWebServicesClient, IDisposable
    {

        // Session id of the user to whom this plugin belongs to.  
        protected string sessionId;

        // The context manager to access SELVANO variables / operation objects etc.
        // This variable is also accessible directly from this class, i.e. without the context. prefix. This has been done
        // purposefully so that context.something() will work in all current currently designed user-defined operations.
        protected IContextManager context;

        protected WCFSecurityMode wcfSecurityMode;

        protected SELVANOAuthenticationMode selvanoAuthenticationMode;

        protected string webServiceAddress;

        protected string username; //Username to authenticate to WCF security mode

        protected string password; //Password to authenticate to WCF security mode

        protected string webServiceEndpointName;

        public WebServicesClient(IContextManager context, WCFSecurityMode wcfSecurityMode, SELVANOAuthenticationMode SELVANOAuthenticationMode, string sessionId, string webServiceAddress, string username, string password, string webServiceEndpointName)
        {
            this.context = context;
            this.wcfSecurityMode = wcfSecurityMode;
            // The field name differs from the parameter only in case, so no this. prefix is needed
            // here.
            selvanoAuthenticationMode = SELVANOAuthenticationMode;
            this.sessionId = sessionId;
            this.webServiceAddress = webServiceAddress;
            this.username = username;
            this.password = password;
            this.webServiceEndpointName = webServiceEndpointName;
        }

        public abstract void Dispose();
        public abstract string getSessionId();
        public abstract string getAttributeAsString(string objectId, string attribute, string options);
        public abstract ResultSet queryObjects(string query, string criteria, string sortBy, string attributes, string options);
        public abstract string getPortalUrl(string objectId, string view, string options);
        public abstract string createObject(string namespaceId, string typename, string name, string parentIds, string[][] attributes, string options);
        public abstract string createCopy(string objectIds, string parentIds, string[][] attributes, string options);
        public abstract void setAttribute(string objectId, string attribute, string value, string options);
        public abstract void setAttributes(string objectIds, string[][] attributes, string options);
        public abstract BinaryData getGraph(string objectIds, string options);
        public abstract Stream getGraphAsStream(string objectIds, string options);
        public abstract BinaryData getBinaryData(string objectId, string attribute, string options);
        public abstract void deleteObject(string objectId, string options);
        public abstract void setSCMeasureValuesForModel(string model, string[][] values, string options);
        public abstract string performObjectOperation(string objectId, string operation, string options);
        public abstract void setBinaryData(string objectIds, string attribute, BinaryData value, string options);

        /// <summary>
        /// Returns the query objects result a string in a format:
        /// ObjId1(attribute1="attrValue1", attribute2="attributeValue2")|ObjId2()
        /// </summary>
        /// <param name="resultSet"></param>
        /// <returns></returns>
        protected static string showQueryObjectsResultAsString(ResultSet resultSet)
        {
            List<string> objs = new List<string>();
            if (resultSet.ChildElements == null || resultSet.ChildElements.Length == 0)
            {
                // No child elements, whether null or empty, give an empty string rather than an
                // exception.
                return "";
            }
            foreach (var obj in resultSet.ChildElements)
            {
                List<string> attributes = new List<string>();
                if (obj.ChildElements != null && obj.ChildElements.Length > 0)
                {
                    foreach (var attribute in obj.ChildElements)
                    {
                        string value = attribute.Value;
                        // A null value is written as an empty quoted string, so Name="" appears
                        // instead of a missing entry.
                        if (value == null)
                        {
                            value = "";
                        }
                        // Only "\r\n" is replaced, so each attribute value stays on one line of
                        // the output. A lone "\n" or "\r" passes through unchanged.
                        attributes.Add(attribute.Name + "=\"" + value.Replace("\r\n", "<linebreak>") + "\"");
                    }
                }
                // An object without attributes still appears, as Id().
                objs.Add(obj.Id + "(" + String.Join(", ", attributes) + ")");
            }
            return String.Join("|", objs);
        }

        /// <summary>
        /// Returns an array of attribute names that are used in queries (<see cref="queryObjects" />) when specifying attributes using string syntax.
        /// 
        /// For example, if attributes is the string "code, ObjectId(\"Model\", as=\"ModelId\"), Name(\"Model\", as=\"ModelName\")", the returned value is the string[] {"code", "ModelId", "ModelName"}.
        /// </summary>
        /// <param name="attributesAsString"></param>
        /// <returns></returns>
        public string[] parseQueriedAttributes(string attributesAsString)
        {
            int i = 0;
            List<string> result = new List<string>();
            // A null argument throws here. An empty string returns an empty array, which passes
            // the duplicate check.
            while (i < attributesAsString.Length)
            {
                int openBracket = attributesAsString.IndexOf("(", i);
                int comma = attributesAsString.IndexOf(",", i);
                // No need to parse further
                if (openBracket == -1 && comma == -1) {
                    // Take until end
                    result.Add(attributesAsString.Substring(i).Trim());
                    // Setting i to the length ends the loop after the last plain name.
                    i = attributesAsString.Length;
                // attribute
                } else if (comma != -1 && comma < openBracket || openBracket == -1) {
                    // Take until comma
                    result.Add(attributesAsString.Substring(i, comma - i).Trim());
                    // After a trailing comma, i reaches the end and the loop stops, so no empty
                    // name is added.
                    i = comma + 1;
                // non-attribute
                } else
                {
                    //Skip until next closed bracket
                    int closedBracket = attributesAsString.IndexOf(")", openBracket);
                    // Text between the brackets. For ObjectId("Model", as="ModelId") this is
                    // "Model", as="ModelId".
                    string fun = attributesAsString.Substring(openBracket + 1, closedBracket - openBracket - 1);
                    if (fun.Contains("as=\""))
                    {
                        // Skips the four characters of as=" so start points at the alias itself.
                        // For "\"Model\", as=\"ModelId\"", end is the next quote and the alias is
                        // ModelId.
                        int start = fun.IndexOf("as=\"") + 4;
                        int end = fun.IndexOf("\"", start);
                        result.Add(fun.Substring(start, end - start).Trim());
                    } else
                    {
                        // Takes the name before the bracket, as "ObjectId" in ObjectId("Model")
                        result.Add(attributesAsString.Substring(i, openBracket - i).Trim());
                    }
                    //Seek ", " after closed bracket
                    i = closedBracket + 2;
                }
            }
            //Check that there are not duplicates
            if (result.Distinct().Count() != result.Count())
            {
                throw new Exception("Duplicate attribute names were found in the list of attributes: " + string.Join(", ", result.ToArray()));
            }
            return result.ToArray();
        }
    }
}
