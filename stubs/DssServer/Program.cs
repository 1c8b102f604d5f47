// Stand-in for the DSS signing server (not rebuilt here): a Grpc.Core server on 127.0.0.1 that speaks the
// qualevex.dss.v1 SignatureService protocol as part 007's client drives it. It builds plain XAdES signatures
// (detached, or inside an ASiC zip) around the signature value the client computes, and validates them into a
// simple report. Microsoft Graph drive items are files in a local folder: <drive root>/<drive_id>/<item_id>.
using System;
using System.Threading;
using Grpc.Core;
using QualeVex.Dss.V1;

namespace DssServer
{
	public static class Program
	{
		/// <summary>Starts the stand-in on 127.0.0.1 (port 0 picks a free one; see Server.Ports).</summary>
		public static Server Start(int port, string driveRoot)
		{
			var server = new Server
			{
				Services = { SignatureService.BindService(new SignatureServiceStandIn(driveRoot)) },
				Ports = { new ServerPort("127.0.0.1", port, ServerCredentials.Insecure) }
			};
			server.Start();
			return server;
		}

		// DssServer.exe [port] [drive root]
		public static void Main(string[] args)
		{
			var server = Start(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? args[1] : Environment.CurrentDirectory);
			foreach (var port in server.Ports)
				Console.WriteLine($"DSS stand-in listening on 127.0.0.1:{port.BoundPort}; Ctrl+C or SIGTERM stops it.");
			// Runs without a terminal too (standard input may be closed); SIGTERM ends the process as it is.
			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
			server.ShutdownAsync().Wait();
		}
	}
}
