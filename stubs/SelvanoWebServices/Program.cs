// Stand-in for the SELVANO Web Services server (the vendor's back end, not rebuilt here): a WCF ServiceHost on
// 127.0.0.1 that serves the calls of the IService contract that the project makes, at <base>/wshttp (WSHttpBinding,
// no security) and <base>/webhttp (WebHttpBinding, XML bodies, wrapped parameters). Objects, attributes, binary data
// and graphs come from a small data file (data.xml, shipped inside the program); what the write calls send is kept in
// memory until the program stops. Sign-in checks the names, passwords and sessions listed in the data file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading;

namespace SelvanoWebServices
{
    public static class Program
    {
        /// <summary>
        /// Starts the stand-in on 127.0.0.1 (port 0 picks a free one) with the given data file, or the shipped one
        /// when it is null. Point the context setting qprwebserviceaddress at BaseAddress + "wshttp" or + "webhttp";
        /// Close the host to stop it.
        /// </summary>
        public static ServiceHost Start(int port, string dataFile)
        {
            if (port == 0)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            var store = dataFile == null ? Store.Load(typeof(Program).Assembly.GetManifestResourceStream("SelvanoWebServices.data.xml")) : Store.Load(File.OpenRead(dataFile));
            var host = new ServiceHost(new Service(store), new Uri("http://127.0.0.1:" + port + "/"));
            // Exact host name: the listeners take 127.0.0.1 only (Mono's WSHttpBinding does not hand the mode on to its transport)
            var wsHttp = new CustomBinding(new WSHttpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue });
            wsHttp.Elements.Find<HttpTransportBindingElement>().HostNameComparisonMode = HostNameComparisonMode.Exact;
            host.AddServiceEndpoint(typeof(IServer), wsHttp, "wshttp");
            var webHttp = new WebHttpBinding { MaxReceivedMessageSize = int.MaxValue, HostNameComparisonMode = HostNameComparisonMode.Exact };
            host.AddServiceEndpoint(typeof(IServer), webHttp, "webhttp").Behaviors.Add(new WebHttpBehavior { DefaultBodyStyle = WebMessageBodyStyle.Wrapped });
            // the help page would take every interface of the port
            host.Description.Behaviors.Find<ServiceDebugBehavior>().HttpHelpPageEnabled = false;
            host.Open();
            return host;
        }

        /// <summary>SelvanoWebServices.exe [port (8732)] [data file (the shipped data.xml)]</summary>
        public static void Main(string[] args)
        {
            var host = Start(args.Length > 0 ? int.Parse(args[0]) : 8732, args.Length > 1 ? args[1] : null);
            Console.WriteLine("SELVANO Web Services stand-in: " + host.BaseAddresses[0] + "wshttp and " + host.BaseAddresses[0] + "webhttp (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
