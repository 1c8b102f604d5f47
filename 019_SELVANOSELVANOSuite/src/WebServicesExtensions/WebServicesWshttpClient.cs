using System;
using System.IO;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Placeholder until the client of the SELVANO Web Services is written: it is created by QuaveFenContext and
    /// refuses every call.
    /// </summary>
    public class WebServicesWshttpClient : WebServicesClient
    {
        public WebServicesWshttpClient(IContextManager context, WCFSecurityMode WSFSecurityMode, SELVANOAuthenticationMode SELVANOAuthenticationMode, string sessionId, string webServiceAddress, string username, string password, string webServiceEndpointName)
            : base(context, WSFSecurityMode, SELVANOAuthenticationMode, sessionId, webServiceAddress, username, password, webServiceEndpointName)
        {
        }

        private static Exception notWritten() { return new NotImplementedException("The SELVANO Web Services client is not written yet."); }

        public override void Dispose() { }
        public override string getSessionId() { return sessionId; }
        public override string getAttributeAsString(string objectId, string attribute, string options) { throw notWritten(); }
        public override ResultSet queryObjects(string query, string criteria, string sortBy, string attributes, string options) { throw notWritten(); }
        public override string getPortalUrl(string objectId, string view, string options) { throw notWritten(); }
        public override string createObject(string namespaceId, string typename, string name, string parentIds, string[][] attributes, string options) { throw notWritten(); }
        public override string createCopy(string objectIds, string parentIds, string[][] attributes, string options) { throw notWritten(); }
        public override void setAttribute(string objectId, string attribute, string value, string options) { throw notWritten(); }
        public override void setAttributes(string objectIds, string[][] attributes, string options) { throw notWritten(); }
        public override BinaryData getGraph(string objectIds, string options) { throw notWritten(); }
        public override Stream getGraphAsStream(string objectIds, string options) { throw notWritten(); }
        public override BinaryData getBinaryData(string objectId, string attribute, string options) { throw notWritten(); }
        public override void deleteObject(string objectId, string options) { throw notWritten(); }
        public override void setSCMeasureValuesForModel(string model, string[][] values, string options) { throw notWritten(); }
        public override string performObjectOperation(string objectId, string operation, string options) { throw notWritten(); }
        public override void setBinaryData(string objectIds, string attribute, BinaryData value, string options) { throw notWritten(); }
    }
}
