using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.QuaveFen.Tests
{
    /// <summary>
    /// 018's web application in nginx and fastcgi-mono-server4, started with its own start.sh on a free loopback port:
    /// a copy of the application folder (web.config, Global.asax, the .svc files, bin/ and the sample templates) in a
    /// temporary folder, so that a test's settings and templates stay out of the source tree. qprwebserviceaddress points
    /// at the SELVANO Web Services stand-in, started in this process.
    /// </summary>
    public sealed class WebHost : IDisposable
    {
        public readonly string baseAddress;
        public readonly string appFolder;
        private readonly Process script;
        private readonly ServiceHost selvanoServer = SelvanoWebServices.Program.Start(0, null);

        public WebHost()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "EnterpriseApplications.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            string app = Path.Combine(root, "018_SELVANOSELVANOSuite");
            appFolder = Path.Combine(Path.GetTempPath(), "quavefen-test-" + Guid.NewGuid().ToString("N"));
            copy(Path.Combine(app, "bin"), Path.Combine(appFolder, "bin"));
            copy(Path.Combine(app, "templates"), Path.Combine(appFolder, "templates"));
            foreach (string file in Directory.GetFiles(app))
            {
                string name = Path.GetFileName(file);
                if (name == "web.config" || name == "Global.asax" || name.EndsWith(".svc"))
                {
                    File.Copy(file, Path.Combine(appFolder, name));
                }
            }

            setAppSetting("qprwebserviceaddress", selvanoServer.BaseAddresses[0] + "wshttp");

            int port = freePort();
            baseAddress = "http://127.0.0.1:" + port + "/";
            script = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(app, "host", "start.sh") + "\" " + port + " \"" + appFolder + "\"") { UseShellExecute = false });
            try
            {
                // the first request compiles Global.asax
                for (int i = 0; ; i++)
                {
                    try
                    {
                        using (WebClient client = new WebClient())
                        {
                            client.DownloadString(baseAddress + "DynamicWebViews.ashx?tpl=hello&name=start");
                        }
                        break;
                    }
                    catch (WebException) when (i < 120)
                    {
                        Thread.Sleep(500);
                    }
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void setAppSetting(string key, string value)
        {
            string path = Path.Combine(appFolder, "web.config");
            XDocument config = XDocument.Load(path);
            foreach (XElement add in config.Root.Element("appSettings").Elements("add"))
            {
                if ((string)add.Attribute("key") == key)
                {
                    add.SetAttributeValue("value", value);
                }
            }
            config.Save(path);
        }

        public static int freePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                copy(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }

        public void Dispose()
        {
            // SIGTERM lets the script stop nginx and fastcgi-mono-server4 and remove its run folder
            Process.Start("kill", "-TERM " + script.Id).WaitForExit();
            script.WaitForExit(20000);
            selvanoServer.Close();
            Directory.Delete(appFolder, true);
        }
    }
}
