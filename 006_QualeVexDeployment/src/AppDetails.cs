namespace QualeVex.Deployment
{
    using System;

    /// <summary>
    /// Version details read from an application file; setters are internal so only this assembly
    /// fills them.
    /// </summary>
    public class AppDetails
    {
        /// <summary>
        /// Gets properties of application defined in specified assembly file
        /// </summary>
        /// <param name="appAssemblyPath">Path to assmebly</param>
        public static AppDetails FromFile(string appAssemblyPath)
        {
            return AppReflectionService.GetAppDetails(appAssemblyPath);
        }

        public string AppName { get; internal set; }
        public Version AppVersion { get; internal set; }
        public string AppCopyright { get; internal set; }
        public string CompanyName { get; internal set; }
        /// <summary>
        /// Last write time of the file in UTC, formatted with the invariant culture.
        /// </summary>
        public string Rfc822DateTime { get; internal set; }
    }
}
