// Stand-in for Microsoft 365 (not reachable here): its sign-in and the few Microsoft Graph calls that part
// 004's SharePoint folder picker makes, served on 127.0.0.1 from a folder tree:
//   <data>/<host>/<site>/<library>/<folders and files>, the site folder "root" being the host's root site
//   and any other site folder N the site /sites/N.
// POST /common/oauth2/v2.0/token signs in any non-empty username and answers an access token; every
// /v1.0/ call needs one as a bearer token (else 401) and answers what the folder tree holds (else 404):
//   sites/{host}, sites/{host}:/sites/{N}:          the site
//   sites/{host}/sites                              the subsites of the root site
//   sites/{site}/drives                             the site's libraries
//   drives/{id}/root/children, drives/{id}/root:/{path}:/children   folders and files
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Microsoft365
{
    public class Microsoft365Server : IDisposable
    {
        private readonly string _dataFolder;
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();

        public Microsoft365Server(string dataFolder, int port = 0)
        {
            _dataFolder = Path.GetFullPath(dataFolder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUri = new Uri("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add(BaseUri.AbsoluteUri);
        }

        public Uri BaseUri { get; }

        public Uri GraphUri => new Uri(BaseUri, "v1.0/");

        public Uri TokenUri => new Uri(BaseUri, "common/oauth2/v2.0/token");

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8740;
            var data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            using (var server = new Microsoft365Server(data, port))
            {
                server.Start();
                Console.WriteLine("Microsoft 365 stand-in on " + server.BaseUri + " serving " + data + "; set QUALEVEX_GRAPH_URI=" + server.GraphUri);
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var status = 200;
            JObject body;
            try
            {
                body = Handle(context.Request, ref status);
            }
            catch (Exception ex)
            {
                status = 500;
                body = Error("generalException", ex.Message);
            }
            var bytes = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Handle(HttpListenerRequest request, ref int status)
        {
            var rawPath = request.RawUrl.Split('?')[0].TrimStart('/');
            if (request.HttpMethod == "POST" && rawPath == "common/oauth2/v2.0/token")
            {
                string form;
                using (var reader = new StreamReader(request.InputStream))
                    form = reader.ReadToEnd();
                var user = form.Split('&').Select(p => p.Split('=')).Where(p => p[0] == "username")
                    .Select(p => Uri.UnescapeDataString(p[1].Replace('+', ' '))).FirstOrDefault();
                if (string.IsNullOrWhiteSpace(user))
                {
                    status = 400;
                    return new JObject(new JProperty("error", "invalid_grant"));
                }
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = user;
                return new JObject(new JProperty("token_type", "Bearer"), new JProperty("access_token", token),
                    new JProperty("expires_in", 3600));
            }

            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !_tokens.ContainsKey(authorization.Substring(7)))
            {
                status = 401;
                return Error("InvalidAuthenticationToken", "Access token is empty or invalid.");
            }
            if (request.HttpMethod != "GET" || !rawPath.StartsWith("v1.0/"))
            {
                status = 400;
                return Error("invalidRequest", "Unsupported request.");
            }
            var path = rawPath.Substring("v1.0/".Length);

            var site = Regex.Match(path, @"^sites/([^/:]+)(?::/sites/([^/:]+):)?(/sites|/drives)?$");
            if (site.Success)
            {
                var host = Uri.UnescapeDataString(site.Groups[1].Value);
                var siteName = site.Groups[2].Success ? Uri.UnescapeDataString(site.Groups[2].Value) : "root";
                var siteFolder = Path.Combine(_dataFolder, host, siteName);
                if (!Directory.Exists(siteFolder))
                    return NotFound(ref status);
                switch (site.Groups[3].Value)
                {
                    case "/sites":
                        return List(Directory.GetDirectories(Path.Combine(_dataFolder, host))
                            .Select(Path.GetFileName).Where(n => n != "root").Select(n => Site(host, n)));
                    case "/drives":
                        return List(Directory.GetDirectories(siteFolder).Select(Path.GetFileName).Select(n =>
                            new JObject(new JProperty("id", host + "!" + siteName + "!" + n), new JProperty("name", n),
                                new JProperty("driveType", "documentLibrary"))));
                    default:
                        return Site(host, siteName);
                }
            }

            var children = Regex.Match(path, @"^drives/([^/]+)/root(?::([^:]*):)?/children$");
            if (children.Success)
            {
                var id = Uri.UnescapeDataString(children.Groups[1].Value).Split('!');
                var itemPath = children.Groups[2].Success ? Uri.UnescapeDataString(children.Groups[2].Value) : "/";
                if (id.Length != 3 || itemPath.Split('/').Any(s => s == ".."))
                    return NotFound(ref status);
                var folder = Path.Combine(new[] { _dataFolder }.Concat(id).Concat(itemPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
                if (!Directory.Exists(folder))
                    return NotFound(ref status);
                var folders = Directory.GetDirectories(folder).OrderBy(p => p, StringComparer.Ordinal).Select(p =>
                    new JObject(new JProperty("name", Path.GetFileName(p)),
                        new JProperty("folder", new JObject(new JProperty("childCount", Directory.GetFileSystemEntries(p).Length)))));
                var files = Directory.GetFiles(folder).OrderBy(p => p, StringComparer.Ordinal).Select(p =>
                    new JObject(new JProperty("name", Path.GetFileName(p)), new JProperty("size", new FileInfo(p).Length),
                        new JProperty("file", new JObject())));
                return List(folders.Concat(files));
            }
            return NotFound(ref status);
        }

        private static JObject Site(string host, string siteName) =>
            new JObject(new JProperty("id", siteName == "root" ? host : host + ":/sites/" + siteName + ":"),
                new JProperty("name", siteName),
                new JProperty("webUrl", siteName == "root" ? "https://" + host + "/" : "https://" + host + "/sites/" + siteName));

        private static JObject List(System.Collections.Generic.IEnumerable<JObject> items) =>
            new JObject(new JProperty("value", new JArray(items)));

        private static JObject NotFound(ref int status)
        {
            status = 404;
            return Error("itemNotFound", "The resource could not be found.");
        }

        private static JObject Error(string code, string message) =>
            new JObject(new JProperty("error", new JObject(new JProperty("code", code), new JProperty("message", message))));
    }
}
