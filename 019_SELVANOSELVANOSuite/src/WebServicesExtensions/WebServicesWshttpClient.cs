using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Client of the SELVANO Web Services over SOAP (WSHttpBinding), for addresses ending in /wshttp. Every call goes
    /// through the generated ServiceClient with the session of getSessionId().
    /// </summary>
    public class WebServicesWshttpClient : WebServicesClient
    {
        private ServiceClient serviceClient;

        public WebServicesWshttpClient(IContextManager context, WCFSecurityMode wcfSecurityMode, SELVANOAuthenticationMode SELVANOAuthenticationMode, string sessionId, string webServiceAddress, string username, string password, string webServiceEndpointName)
            : base(context, wcfSecurityMode, SELVANOAuthenticationMode, sessionId, webServiceAddress, username, password, webServiceEndpointName)
        {
        }

        /// <summary>
        /// The binding with the security mode of the wcfsecuritymode setting: windows sign-in sends Windows
        /// credentials, any other sends the username and password as message credentials.
        /// </summary>
        protected virtual Binding createBinding()
        {
            var binding = new WSHttpBinding(SecurityMode.None) { Name = webServiceEndpointName, MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
            bool windows = selvanoAuthenticationMode == SELVANOAuthenticationMode.windows;
            switch (wcfSecurityMode)
            {
                case WCFSecurityMode.message:
                    binding.Security.Mode = SecurityMode.Message;
                    binding.Security.Message.ClientCredentialType = windows ? MessageCredentialType.Windows : MessageCredentialType.UserName;
                    break;
                case WCFSecurityMode.transport:
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = windows ? HttpClientCredentialType.Windows : HttpClientCredentialType.None;
                    break;
                case WCFSecurityMode.transportwithmessagecredential:
                    binding.Security.Mode = SecurityMode.TransportWithMessageCredential;
                    binding.Security.Message.ClientCredentialType = windows ? MessageCredentialType.Windows : MessageCredentialType.UserName;
                    break;
            }
            return binding;
        }

        /// <summary>
        /// The service client, created on first use and again after its channel has faulted.
        /// </summary>
        protected ServiceClient getServiceClient()
        {
            if (serviceClient != null && serviceClient.State == CommunicationState.Faulted)
            {
                serviceClient.Abort();
                serviceClient = null;
            }
            if (serviceClient == null)
            {
                if (string.IsNullOrEmpty(webServiceAddress))
                {
                    throw new Exception("Setting \"" + QuaveFenContext.SELVANO_WEB_SERVICES_ADDRESS_SETTING_NAME + "\" is empty although it must contain the address of SELVANO Web Services.");
                }
                var client = new ServiceClient(createBinding(), new EndpointAddress(webServiceAddress));
                if (!string.IsNullOrEmpty(username) && selvanoAuthenticationMode != SELVANOAuthenticationMode.windows)
                {
                    client.ClientCredentials.UserName.UserName = username;
                    client.ClientCredentials.UserName.Password = password;
                }
                addBehaviors(client);
                serviceClient = client;
            }
            return serviceClient;
        }

        /// <summary>
        /// Endpoint behaviors the binding needs; none for SOAP.
        /// </summary>
        protected virtual void addBehaviors(ServiceClient client)
        {
        }

        /// <summary>
        /// Runs a call; an error the server reports becomes an exception with the server's message.
        /// </summary>
        protected T call<T>(Func<ServiceClient, T> operation)
        {
            try
            {
                return operation(getServiceClient());
            }
            catch (FaultException<SelvanoException> e)
            {
                throw new Exception(e.Detail != null && !string.IsNullOrEmpty(e.Detail.Message) ? e.Detail.Message : e.Message, e);
            }
            catch (FaultException e)
            {
                throw new Exception(e.Message, e);
            }
        }

        protected void call(Action<ServiceClient> operation)
        {
            call<object>(client => { operation(client); return null; });
        }

        public override void Dispose()
        {
            if (serviceClient == null)
            {
                return;
            }
            try
            {
                if (serviceClient.State == CommunicationState.Faulted) serviceClient.Abort(); else serviceClient.Close();
            }
            catch (Exception)
            {
                serviceClient.Abort();
            }
            serviceClient = null;
        }

        /// <summary>
        /// With "passedsession" the session passed in; otherwise the session of signing in once with the username and
        /// password (Windows credentials for "windows").
        /// </summary>
        public override string getSessionId()
        {
            if (selvanoAuthenticationMode == SELVANOAuthenticationMode.passedsession)
            {
                return sessionId;
            }
            if (string.IsNullOrEmpty(authenticatedSessionId))
            {
                try
                {
                    authenticatedSessionId = getServiceClient().Authenticate(username, password);
                }
                catch (FaultException e)
                {
                    throw new Exception("Login failed. Check username and password.", e);
                }
                if (string.IsNullOrEmpty(authenticatedSessionId))
                {
                    throw new Exception("Login failed. Check username and password.");
                }
            }
            return authenticatedSessionId;
        }
        private string authenticatedSessionId;

        public override string getAttributeAsString(string objectId, string attribute, string options)
        {
            return call(client => client.GetAttributeAsString(getSessionId(), objectId, attribute, options));
        }

        public override ResultSet queryObjects(string query, string criteria, string sortBy, string attributes, string options)
        {
            return call(client => client.QueryObjects(getSessionId(), query, criteria, sortBy, attributes, options));
        }

        public override string getPortalUrl(string objectId, string view, string options)
        {
            return call(client => client.GetPortalUrl(getSessionId(), objectId, view, options));
        }

        public override string createObject(string namespaceId, string typename, string name, string parentIds, string[][] attributes, string options)
        {
            return call(client => client.CreateObject(getSessionId(), namespaceId, typename, name, parentIds, attributes, options));
        }

        public override string createCopy(string objectIds, string parentIds, string[][] attributes, string options)
        {
            return call(client => client.CreateCopy(getSessionId(), objectIds, parentIds, attributes, options));
        }

        public override void setAttribute(string objectId, string attribute, string value, string options)
        {
            call(client => client.SetAttribute(getSessionId(), objectId, attribute, value, options));
        }

        public override void setAttributes(string objectIds, string[][] attributes, string options)
        {
            call(client => client.SetAttributes(getSessionId(), objectIds, attributes, options));
        }

        public override BinaryData getGraph(string objectIds, string options)
        {
            return call(client => client.GetGraph(getSessionId(), objectIds, options));
        }

        public override Stream getGraphAsStream(string objectIds, string options)
        {
            return call(client => client.GetGraphAsStream(getSessionId(), objectIds, options));
        }

        public override BinaryData getBinaryData(string objectId, string attribute, string options)
        {
            return call(client => client.GetBinaryData(getSessionId(), objectId, attribute, options));
        }

        public override void deleteObject(string objectId, string options)
        {
            call(client => client.DeleteObject(getSessionId(), objectId, options));
        }

        public override void setSCMeasureValuesForModel(string model, string[][] values, string options)
        {
            call(client => client.SetSCMeasureValuesForModel(getSessionId(), model, values, options));
        }

        public override string performObjectOperation(string objectId, string operation, string options)
        {
            return call(client => client.PerformObjectOperation(getSessionId(), objectId, operation, options));
        }

        public override void setBinaryData(string objectIds, string attribute, BinaryData value, string options)
        {
            call(client => client.SetBinaryData(getSessionId(), objectIds, attribute, value, options));
        }
    }
}
