/*
 * Reads product metadata from an assembly's file version resource and exposes it with a window
 * caption and a per-application temp folder. The constructor turns the assembly's CodeBase URI
 * into a local path and passes it to GetAppDetails. It then builds Caption and TempPath from the
 * resulting name and version, so AppDetails must be set before either.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace QualeVex.Deployment
{
    public class AppReflectionService : IAppReflectionService
    {
        private const string Rfc822DateTimeFormat = "ddd, dd MMM yyyy HH:mm:ss K";

        public AppReflectionService(Assembly appAssembly)
        {
            AppAssembly = appAssembly ?? throw new ArgumentNullException(nameof(appAssembly));
            AppDetails = GetAppDetails(GetAssemblyPath(appAssembly));

            Caption = $"{AppDetails.AppName} {AppDetails.AppVersion}";

            TempPath = Path.Combine(Path.GetTempPath(), AppDetails.AppName);
            // CreateDirectory does nothing when the folder already exists, so constructing the
            // service again does not fail here.
            Directory.CreateDirectory(TempPath);
        }

        public Assembly AppAssembly { get; }
        public AppDetails AppDetails { get; }
        public string Caption { get; }
        public string TempPath { get; }

        internal static AppDetails GetAppDetails(string appAssemblyPath)
        {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(appAssemblyPath);

            var appDetails = new AppDetails
            {
                CompanyName = fileVersionInfo.CompanyName,
                AppName = fileVersionInfo.ProductName,
                AppVersion = new Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart),
                AppCopyright = fileVersionInfo.LegalCopyright,
                Rfc822DateTime = File.GetLastWriteTimeUtc(appAssemblyPath).ToString(Rfc822DateTimeFormat, DateTimeFormatInfo.InvariantInfo)
            };

            return appDetails;
        }

        private static string GetAssemblyPath(Assembly appAssembly)
        {
            var uri = new Uri(appAssembly.CodeBase);
            return uri.LocalPath;
        }
    }
}
