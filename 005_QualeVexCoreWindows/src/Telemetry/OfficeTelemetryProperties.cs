/*
 * Collects telemetry properties as string pairs, with helpers that turn Office interop language
 * IDs and version strings into entries. Entries are written through the indexer, so setting a key
 * a second time overwrites it instead of throwing.
 */
using System;
using System.Collections.Generic;

using QualeVex.Core.Telemetry;

using Microsoft.Office.Core;

namespace QualeVex.Core.Windows.Telemetry
{
    public abstract class OfficeTelemetryProperties : Dictionary<string, string>, ITelemetryProperties
    {
        private const string LanguageIdPrefix = "msoLanguageID";

        public string UserAgent
        {
            // Returns Unknown until a derived class sets it.
            get { return TryGetValue("UserAgent", out var result) ? result : "Unknown"; }
            protected set { this["UserAgent"] = value; }
        }

        protected void SetOfficeLanguage(LanguageSettings languageSettings)
        {
            SetOfficeLanguage(languageSettings.LanguageID[MsoAppLanguageID.msoLanguageIDUI]);
        }

        protected void SetOfficeLanguage(MsoLanguageID languageId)
        {
            SetOfficeLanguage((int)languageId);
        }

        protected void SetOfficeLanguage(int languageId)
        {
            // An ID that matches no MsoLanguageID member becomes Unknown. Otherwise the prefix is
            // stripped, so msoLanguageIDEnglishUS is stored as EnglishUS.
            var languageIdString = Enum.GetName(typeof(MsoLanguageID), languageId) ?? "Unknown";
            var languageName = languageIdString.StartsWith(LanguageIdPrefix)
                ? languageIdString.Substring(LanguageIdPrefix.Length)
                : languageIdString;

            this["OfficeLanguage"] = languageName;
        }

        protected void SetOfficeVersion(string version)
        {
            this["OfficeVersion"] = version;
        }
    }
}
