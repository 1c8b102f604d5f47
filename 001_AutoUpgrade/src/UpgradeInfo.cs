/*
 * Holds the updater settings. LoadConfig reads the process, name and website keys of the upgrade
 * section of upgrade.ini in the app folder, decrypts each with EncryptHelper.DecryptString and
 * fills defaults for two known process names. The app folder is the working directory, cached on
 * first use; KillProcess ends running programs by name.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

namespace AutoUpgrade
{
    class UpgradeInfo
    {
        private static string appPath = null;

        public static string mainProcName = string.Empty;
        public static string mainAppName = string.Empty;
        public static string webSiteUrl = string.Empty;

        private const int VALUE_MAX_LEN = 1024;

        [DllImport("kernel32")]
        static extern long GetPrivateProfileString(string appName, string keyName, string defaultValue, 
                                                  StringBuilder returnedString, int size, string fileName);

        private static string ReadSetting(string filename, string appName, string keyName, string defaultValue)
        {
            // One character larger than the size passed to the API below, which limits how much it
            // copies.
            StringBuilder value = new StringBuilder(VALUE_MAX_LEN + 1);

            // Gives the default when the file, section or key is missing.
            GetPrivateProfileString(appName, keyName, defaultValue, value, VALUE_MAX_LEN, filename);

            return value.ToString();
        }

        /// <summary>
        /// 获取程序的当前路径。
        /// </summary>
        /// <returns></returns>
        public static string GetAppPath()
        {
            // Cached on the first call, so later changes to the working directory are not seen;
            // this is the executable's folder only if the process was started there.
            if (string.IsNullOrEmpty(appPath))
            {
                appPath = System.Environment.CurrentDirectory;                
            }
            return appPath;
        }

        public static void KillProcess(string processName)
        {
            if (processName.Length == 0)
                return;

            try
            {
                Process[] processes = Process.GetProcessesByName(processName);
                if (processes == null)
                    return;

                // The first Kill that fails ends the loop and its exception is swallowed, so later
                // processes may keep running.
                foreach (Process p in processes)
                {
                    p.Kill();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void LoadConfig()
        {
            string filename = GetAppPath() + "\\upgrade.ini";
            mainProcName = ReadSetting(filename, "upgrade", "process", string.Empty);
            mainAppName = ReadSetting(filename, "upgrade", "name", string.Empty);
            webSiteUrl = ReadSetting(filename, "upgrade", "website", string.Empty);

            // A missing value, or one that cannot be decrypted, becomes empty.
            mainProcName = EncryptHelper.DecryptString(mainProcName);
            mainAppName = EncryptHelper.DecryptString(mainAppName);
            webSiteUrl = EncryptHelper.DecryptString(webSiteUrl);

            // Known process names, compared in lower case, get a fixed display name and website
            // when the file gave none.
            if (mainProcName.ToLower() == "torvotec")
            {
                if (string.IsNullOrEmpty(mainAppName))
                    mainAppName = "全国计算机等级考试题库";
                if (string.IsNullOrEmpty(webSiteUrl))
                {
                    webSiteUrl = "http://www.exam-bank.example";
                }
            }
            else if (mainProcName.ToLower() == "roboteasy")
            {
                if (string.IsNullOrEmpty(mainAppName))
                    mainAppName = "青少年等级考试题库";
                if (string.IsNullOrEmpty(webSiteUrl))
                {
                    webSiteUrl = "http://www.robot-exam.example";
                }

            }
        }

    }
}
