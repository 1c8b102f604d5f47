/*
 * Runs one update in a window. The constructor loads the settings, exits the process if the
 * settings or the version and URL arguments are missing, ends the running main program and starts
 * a worker thread. The worker downloads the package to update.zip in the app folder, extracts it
 * over that folder and deletes it. It reports only through the static fields below, which
 * UpdateControl copies into the controls on the UI thread, so each field must be set before
 * UpdateControl is called. The restart button appears only after a successful extraction.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Net;
using Ionic.Zip;

namespace AutoUpgrade
{
    public partial class FormUpdate : Form
    {
        /// <summary>
        /// Signature used to marshal UpdateControl onto the UI thread through Invoke.
        /// </summary>
        public delegate void MyInvoke();
        /// <summary>
        /// These fields are written by the worker thread and displayed by UpdateControl.
        /// </summary>
        private static int prgValue = 0;
        private static string strStatus = string.Empty;
        private static Color clrStatus = Color.FromArgb(64, 64, 64);

        private static string updateVersion = string.Empty;
        private static string updateUrl = string.Empty;

        private static bool closeVisible = false;   // 是否允许退出

        /// <summary>
        /// Non-null while the worker runs: it blocks a second start and is what FormClosing aborts;
        /// the worker clears it when it finishes.
        /// </summary>
        private Thread hThreadDownload = null;

        /// <param name="version">版本信息字符串</param>
        /// <param name="url">更新地址</param>
        public FormUpdate(string version, string url)
        {
            InitializeComponent();

            // Must run first: an empty process name after decryption means upgrade.ini is missing
            // or its value could not be decrypted.
            UpgradeInfo.LoadConfig();
            // 验证缺少关键内容
            if (string.IsNullOrEmpty(UpgradeInfo.mainProcName))
            {
                MessageBox.Show("配置文件 upgrade.ini 缺失或不正确，程序即将退出！", "自动升级程序", 
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Ends the whole process from inside the constructor, so the form is never shown.
                Environment.Exit(0);
                return;
            }

            lbLinkName.Text = UpgradeInfo.mainAppName;
            lbLinkUrl.Text = UpgradeInfo.webSiteUrl;
            btnRestart.Visible = closeVisible;
            updateVersion = version;
            updateUrl = url;

            // An empty version or URL also ends the process, with no message.
            if (updateUrl.Length == 0 || updateVersion.Length == 0)
            {
                Environment.Exit(0);
                return;
            }

            lbTitle.Text = string.Format("{0} 更新版本：V{1}。", UpgradeInfo.mainAppName, updateVersion);

            // Ends every process with the configured name before the download starts.
            UpgradeInfo.KillProcess(UpgradeInfo.mainProcName);

            CreateDownloadThread();

        }


        /// <summary>
        /// Called from both threads. On the worker it re-calls itself on the UI thread through
        /// Invoke, which blocks the worker until the controls are updated. Any exception, such as a
        /// progress value outside the bar's range, is only traced.
        /// </summary>
        private void UpdateControl()
        {
            try
            {
                if (pgsBar.InvokeRequired || lbStatus.InvokeRequired)
                {
                    MyInvoke mi = new MyInvoke(UpdateControl);
                    this.Invoke(mi);
                }
                else
                {
                    pgsBar.Value = prgValue;
                    lbStatus.Text = strStatus;
                    lbStatus.ForeColor = clrStatus;
                    btnRestart.Visible = closeVisible;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// 创建下载线程
        /// </summary>
        private void CreateDownloadThread()
        {
            if( hThreadDownload != null)
                return;

            pgsBar.Value = 0;
            lbStatus.Text = "当前状态：连接服务器 . . .";

            hThreadDownload = new Thread(threadDownloadProc);
            // A foreground thread keeps the process alive until it ends, even after the window
            // closes, unless FormClosing aborts it.
            hThreadDownload.IsBackground = false;
            hThreadDownload.Start();
        }

        /// <summary>
        /// 下载线程
        /// </summary>
        public void threadDownloadProc()
        {
            // Order: prepare the folder and remove an old zip, download, extract, then show the
            // final status. A step that fails stores its own red message and the later steps are
            // skipped.
            string appPath = UpgradeInfo.GetAppPath();
            string zipFile = appPath + @"\update.zip";

            try
            {
                if (!Directory.Exists(appPath))
                {
                    Directory.CreateDirectory(appPath);
                }
                // 清除残留的ZIP文件
                if (File.Exists(zipFile))
                {
                    // Errors here are only traced; the download still runs, and FileMode.Create
                    // replaces the file anyway.
                    File.Delete(zipFile);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            // 下载更新包
            if (this.HttpDownloadFile(updateUrl, zipFile))
            {
                // 展开ZIP包
                strStatus = "当前状态：释放更新包 . . .";
                UpdateControl();
                if (ExtractZipFile(appPath, zipFile))
                {
                    // 完成更新
                    clrStatus = Color.DarkGreen;
                    strStatus = "成功更新到版本 V" + updateVersion + "。";
                    closeVisible = true;

                }
            }

            // Shows the final state: the green success text, or the red message the failed step
            // already stored.
            UpdateControl();
            // Cleared so that FormClosing does not abort a finished thread and
            // CreateDownloadThread can start another.
            hThreadDownload = null;
        }

        /// <summary>
        /// Both link labels open the configured website through the shell.
        /// </summary>
        private void lbLinkName_Click(object sender, EventArgs e)
        {
            Process.Start(UpgradeInfo.webSiteUrl);
        }

        private void lbLinkUrl_Click(object sender, EventArgs e)
        {
            Process.Start(UpgradeInfo.webSiteUrl);
        }

        /// <summary>
        /// 格式化输出网速
        /// </summary>
        /// <param name="readSize">当前下载量(bytes)</param>
        /// <param name="seconds">当前下载秒数(s)</param>
        /// <returns></returns>
        private string ConvertDownloadSpeed(long readSize, double seconds)
        {
            // Rounds down to whole KB before dividing by seconds. Example: 3,145,728 bytes in 2 s
            // is 3072 KB, or 1536 KB/s, which is at least 1024 and so shows as 1.50MB/S.
            int readKB = (int)(readSize / 1024);
            double bytePerSeconds = (double)(readKB / seconds);
            string speedValue = string.Empty;
            if (bytePerSeconds < 1024)
            {
                speedValue = string.Format("{0:D}KB/S", (int)bytePerSeconds);
            }
            else
            {
                speedValue = string.Format("{0:F2}MB/S", bytePerSeconds / 1024.0);
            }
            return speedValue;
        }

        /// <summary>
        /// 从指定的URL下载文件
        /// </summary>
        /// <param name="url">文件地址</param>
        /// <param name="path">本地保存文件</param>
        /// <returns></returns>
        public bool HttpDownloadFile(string url, string path)
        {
            // True only after the response stream reaches its end with no exception; every failure
            // puts a red message with the exception text into the status and returns false.
            HttpWebRequest request = null;
            bool result = false;
            try
            {
                request = WebRequest.Create(url) as HttpWebRequest;
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    using (Stream rs = response.GetResponseStream())
                    {
                        long totalSize = response.ContentLength;  //总字节
                        long downloadSize = 0;                    //当前下载字节
                        int percent = 0;
                        int pos = 0;
                        strStatus = "当前状态：正在下载更新文件 . . .";
                        UpdateControl();
                        using (Stream fs = new FileStream(path, FileMode.Create))
                        {
                            byte[] bytes = new byte[1024]; //缓冲区大小
                            Stopwatch sw = new Stopwatch();
                            sw.Start();
                            double lastSeconds = 0;
                            while (true)
                            {
                                int readSize = rs.Read(bytes, 0, bytes.Length);
                                if (readSize <= 0)
                                {
                                    //下载结束
                                    break;
                                }
                                downloadSize += readSize;
                                // Example: 512,000 of 2,048,000 bytes gives 25. The bar refreshes
                                // only when this whole percent changes.
                                percent = (int)((downloadSize * 100) / totalSize);
                                if (percent != pos)
                                {
                                    prgValue = percent;
                                    pos = percent;
                                    UpdateControl();
                                }
                                fs.Write(bytes, 0, readSize);
                                double curSeconds = sw.ElapsedMilliseconds / 1000.0;
                                // 每0.2秒输出一次网速
                                if(curSeconds - lastSeconds > 0.2 )
                                {
                                    // The speed is the average since the download began, not over
                                    // the last interval.
                                    string strSpeed = ConvertDownloadSpeed(downloadSize, curSeconds);
                                    lastSeconds = curSeconds;
                                    strStatus = "当前状态：正在下载更新文件 . . .（" + strSpeed + "）";
                                    UpdateControl();
                                }
                        
                            } // while read stream.

                            sw.Stop();

                            result = true;
                        }
                    }
                }
            }
            catch (System.Net.WebException e)
            {
                clrStatus = Color.DarkRed;
                strStatus = "升级失败（" + e.Message + "）！";
                UpdateControl();
                result = false;
            }
            catch (System.Exception e)
            {
                clrStatus = Color.DarkRed;
                strStatus = "升级失败（" + e.Message + "）！";
                UpdateControl();
                result = false;
            }
            return result;
        }//DownloadFile


        /// <summary>
        /// 解压Zip文件,覆盖本地相关文件。
        /// </summary>
        /// <param name="path">解压缩后的文件路径</param>
        /// <param name="file">ZIP文件名</param>
        private bool ExtractZipFile(string path, string file)
        {
            // Entry names are decoded as GBK, and files in the target folder are overwritten
            // without asking. Any failure sets a red status and returns false.
            bool bResult = true;

            string strPath = path;
            string strFile = file;

            ZipFile zip_file = null;
            try
            {
                zip_file = ZipFile.Read(strFile, new ReadOptions { Encoding = Encoding.GetEncoding("GBK") });
                zip_file.ExtractAll(strPath, ExtractExistingFileAction.OverwriteSilently);

            }
            catch (ZipException e)
            {
                clrStatus = Color.DarkRed;
                strStatus = "释放文件失败：（" + e.Message + "）。";
                UpdateControl();
                bResult = false;
            }
            catch (System.Exception e)
            {
                clrStatus = Color.DarkRed;
                strStatus = "释放文件失败：（" + e.Message + "）。";
                UpdateControl();
                bResult = false;
            }
            finally
            {
                // Disposed on both the success and the failure path, before the zip file is
                // deleted below.
                if (zip_file != null)
                {
                    zip_file.Dispose();
                }
            }

            // 清除残留的ZIP文件
            File.Delete(strFile);

            return bResult;
        }

        public static void StartTopicMainProgram()
        {
            // Builds the app path, a backslash, the process name and .exe; a failed start is
            // ignored.
            string fileName = string.Format("{0}\\{1}.exe", UpgradeInfo.GetAppPath(), UpgradeInfo.mainProcName);
            try
            {
                Process.Start(fileName);
            }
            catch (Exception)
            {
            	
            }
        }

        private void btnRestart_Click(object sender, EventArgs e)
        {
            StartTopicMainProgram();
            // Ends the whole process right after the launch attempt, whether or not it succeeded.
            Environment.Exit(0);
        }

        private void FormUpdate_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Aborts a still-running worker; otherwise the foreground thread would keep the
            // process alive after the window closes.
            if (null != hThreadDownload)
            {
                hThreadDownload.Abort();
                hThreadDownload = null;
            }
        }
    }
}
