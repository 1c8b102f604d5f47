using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace AutoUpgrade.Tests
{
    // Runs the update job as Program.Main starts it: FormUpdate(version, url) in a message loop, in the program folder
    // (the current directory) that holds upgrade.ini, against a zip served by a loopback HttpListener.
    public class FormUpdateTests
    {
        // The server answers once the window is shown, so the download thread's first update reaches a window that
        // has its handle (before that, WinForms on Mono would create controls' handles on the download thread).
        private static readonly ManualResetEventSlim WindowShown = new ManualResetEventSlim();

        private static string RunUpdate(string folder, string url, out bool restartVisible)
        {
            File.WriteAllText(Path.Combine(folder, "upgrade.ini"),
                "[upgrade]\nprocess=" + EncryptHelper.EncryptString("demoapp") + "\nname=" + EncryptHelper.EncryptString("Demo") +
                "\nwebsite=" + EncryptHelper.EncryptString("http://127.0.0.1/") + "\n");
            WindowShown.Reset();
            string oldDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            string status = null;
            bool visible = false;
            try
            {
                Exception failure = null;
                var ui = new Thread(() =>
                {
                    try
                    {
                        var form = new FormUpdate("2.0", url);
                        form.Shown += (s, e) => WindowShown.Set();
                        var timer = new System.Windows.Forms.Timer { Interval = 100 };
                        var labelStatus = (Label)typeof(FormUpdate).GetField("lbStatus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                        var buttonRestart = (Button)typeof(FormUpdate).GetField("btnRestart", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                        var download = typeof(FormUpdate).GetField("hThreadDownload", BindingFlags.NonPublic | BindingFlags.Instance);
                        timer.Tick += (s, e) =>
                        {
                            if (download.GetValue(form) != null) return;
                            status = labelStatus.Text;
                            visible = buttonRestart.Visible;
                            timer.Stop();
                            form.Close();
                        };
                        timer.Start();
                        Application.Run(form);
                    }
                    catch (Exception ex) { failure = ex; }
                });
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                Assert.True(ui.Join(TimeSpan.FromSeconds(30)), "the update window did not finish");
                Assert.Null(failure);
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
            }
            restartVisible = visible;
            return status;
        }

        private static HttpListener Serve(Action<HttpListenerContext> answer, out string prefix)
        {
            var listener = new HttpListener();
            int port = new Random().Next(20000, 40000);
            prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            var l = listener;
            new Thread(() =>
            {
                try { while (l.IsListening) { var c = l.GetContext(); WindowShown.Wait(TimeSpan.FromSeconds(10)); answer(c); c.Response.Close(); } }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        // The program reads its folder once per process (UpgradeInfo caches it), so both runs share one folder.
        private static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "autoupgrade-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void DownloadsAndUnpacksTheZipOverTheProgramFolder()
        {
            string folder = Folder;
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "old");
            byte[] zipBytes;
            using (var zip = new ZipFile())
            using (var ms = new MemoryStream())
            {
                zip.AddEntry("readme.txt", "version 2");
                zip.AddEntry("data/extra.txt", "extra");
                zip.Save(ms);
                zipBytes = ms.ToArray();
            }
            string prefix;
            var listener = Serve(c => { c.Response.ContentLength64 = zipBytes.Length; c.Response.OutputStream.Write(zipBytes, 0, zipBytes.Length); }, out prefix);
            try
            {
                bool restart;
                string status = RunUpdate(folder, prefix + "update.zip", out restart);
                Assert.Equal("成功更新到版本 V2.0。", status);
                Assert.True(restart);
                Assert.Equal("version 2", File.ReadAllText(Path.Combine(folder, "readme.txt")));
                Assert.Equal("extra", File.ReadAllText(Path.Combine(folder, "data", "extra.txt")));
                Assert.False(File.Exists(Path.Combine(folder, "update.zip")));
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void AMissingPackageLeavesTheFailureText()
        {
            string folder = Folder;
            string prefix;
            var listener = Serve(c => c.Response.StatusCode = 404, out prefix);
            try
            {
                bool restart;
                string status = RunUpdate(folder, prefix + "missing.zip", out restart);
                Assert.StartsWith("升级失败（", status);
                Assert.Contains("404", status);
            }
            finally { listener.Stop(); }
        }
    }
}
