using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Client of the SELVANO Web Services over HTTP with XML bodies (WebHttpBinding), for every address that does not
    /// end in /wshttp. The calls are those of the SOAP client; only the binding and its endpoint behavior differ.
    /// </summary>
    public class WebServicesWebhttpClient : WebServicesWshttpClient
    {
        public WebServicesWebhttpClient(IContextManager context, WCFSecurityMode wcfSecurityMode, SELVANOAuthenticationMode SELVANOAuthenticationMode, string sessionId, string webServiceAddress, string username, string password, string webServiceEndpointName)
            : base(context, wcfSecurityMode, SELVANOAuthenticationMode, sessionId, webServiceAddress, username, password, webServiceEndpointName)
        {
        }

        /// <summary>
        /// HTTP has no message security: "message" is refused, "transport" uses HTTPS (with Windows credentials for
        /// windows sign-in), "transportwithmessagecredential" uses HTTPS with the username and password as basic
        /// credentials.
        /// </summary>
        protected override Binding createBinding()
        {
            var binding = new WebHttpBinding(WebHttpSecurityMode.None) { MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
            switch (wcfSecurityMode)
            {
                case WCFSecurityMode.message:
                    throw new Exception("wcfsecuritymode \"message\" is not available with the webhttp endpoint of SELVANO Web Services; use \"transport\" or an address ending in /wshttp.");
                case WCFSecurityMode.transport:
                    binding.Security.Mode = WebHttpSecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = selvanoAuthenticationMode == SELVANOAuthenticationMode.windows ? HttpClientCredentialType.Windows : HttpClientCredentialType.None;
                    break;
                case WCFSecurityMode.transportwithmessagecredential:
                    binding.Security.Mode = WebHttpSecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                    break;
            }
            return binding;
        }

        /// <summary>
        /// Operations are posted to address/OperationName with their parameters wrapped in one XML body.
        /// </summary>
        protected override void addBehaviors(ServiceClient client)
        {
            client.Endpoint.Behaviors.Add(new WebHttpBehavior { DefaultBodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Wrapped });
        }

        /// <summary>
        /// The graph comes through GetGraph: Mono's WebHttp client does not read a raw stream body.
        /// </summary>
        public override Stream getGraphAsStream(string objectIds, string options)
        {
            BinaryData graph = getGraph(objectIds, options);
            return graph == null || graph.Content == null ? null : new MemoryStream(graph.Content);
        }
    }
}
