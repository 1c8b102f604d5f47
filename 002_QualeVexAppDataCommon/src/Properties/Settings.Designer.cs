using QualeVex.AppData.Common.Service;
using QualeVex.Core;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace QualeVex.AppData.Common.Properties
{
    [CompilerGenerated]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    public sealed class Settings : ApplicationSettingsBase, ICustomTemplateLocator, IWordTemplateLocator, IExcelTemplateLocator, ICommonSettings
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());
        private string _appDataPath;
        private Uri _appDataUri;
        private string _customTemplateDirectory;

        public static Settings Default
        {
            [DebuggerNonUserCode]
            get
            {
                return defaultInstance;
            }
        }

        [DebuggerNonUserCode]
        [UserScopedSetting]
        [DefaultSettingValue("Microsoft/Templates/QualeVex/Narrative 4 Headings Template.dotx")]
        public string NarrativeTemplateUri
        {
            get
            {
                return (string)this["NarrativeTemplateUri"];
            }
            set
            {
                this["NarrativeTemplateUri"] = value;
            }
        }

        [DebuggerNonUserCode]
        [DefaultSettingValue("QualeVex/Common/StyleManager/StyleManagerSettings.xml")]
        [ApplicationScopedSetting]
        public string StyleManagerSettingsUri
        {
            get
            {
                return (string)this["StyleManagerSettingsUri"];
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Microsoft/Templates/QualeVex/Tabular Template.dotx")]
        public string TabularTemplateUri
        {
            get
            {
                return (string)this["TabularTemplateUri"];
            }
            set
            {
                this["TabularTemplateUri"] = value;
            }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Microsoft/Templates")]
        [DebuggerNonUserCode]
        public string MicrosoftTemplatesDirectoryUri
        {
            get
            {
                return (string)this["MicrosoftTemplatesDirectoryUri"];
            }
        }

        [DefaultSettingValue("False")]
        [DebuggerNonUserCode]
        [UserScopedSetting]
        public bool ShouldInsertStyleSeparators
        {
            get
            {
                return (bool)this["ShouldInsertStyleSeparators"];
            }
            set
            {
                this["ShouldInsertStyleSeparators"] = value;
            }
        }

        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        [UserScopedSetting]
        public bool ShouldMapParagraphs
        {
            get
            {
                return (bool)this["ShouldMapParagraphs"];
            }
            set
            {
                this["ShouldMapParagraphs"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Microsoft/Templates/QualeVex/ReportCard Template.dotx")]
        [DebuggerNonUserCode]
        public string ReportCardTemplateUri
        {
            get
            {
                return (string)this["ReportCardTemplateUri"];
            }
            set
            {
                this["ReportCardTemplateUri"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool ApplyNarrativeTemplate
        {
            get
            {
                return (bool)this["ApplyNarrativeTemplate"];
            }
            set
            {
                this["ApplyNarrativeTemplate"] = value;
            }
        }

        [DefaultSettingValue("False")]
        [UserScopedSetting]
        [DebuggerNonUserCode]
        public bool ApplyTabularTemplate
        {
            get
            {
                return (bool)this["ApplyTabularTemplate"];
            }
            set
            {
                this["ApplyTabularTemplate"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool ApplyReportCardTemplate
        {
            get
            {
                return (bool)this["ApplyReportCardTemplate"];
            }
            set
            {
                this["ApplyReportCardTemplate"] = value;
            }
        }

        [DebuggerNonUserCode]
        [DefaultSettingValue("[Deleted]")]
        [UserScopedSetting]
        public string DeletedText
        {
            get
            {
                return (string)this["DeletedText"];
            }
            set
            {
                this["DeletedText"] = value;
            }
        }

        [DefaultSettingValue("Y")]
        [DebuggerNonUserCode]
        [UserScopedSetting]
        public string YesChar
        {
            get
            {
                return (string)this["YesChar"];
            }
            set
            {
                this["YesChar"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("N")]
        [DebuggerNonUserCode]
        public string NoChar
        {
            get
            {
                return (string)this["NoChar"];
            }
            set
            {
                this["NoChar"] = value;
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("YOUR_CLIENT_ID")]
        public string ClientId
        {
            get
            {
                return (string)this["ClientId"];
            }
        }

        [DebuggerNonUserCode]
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://qualevex.example")]
        public string RedirectUri
        {
            get
            {
                return (string)this["RedirectUri"];
            }
        }

        [DebuggerNonUserCode]
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://login.microsoftonline.com/common")]
        public string CommonAuthority
        {
            get
            {
                return (string)this["CommonAuthority"];
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Microsoft/Templates/QualeVex/Excel Template.xltx")]
        public string ExcelTemplateUri
        {
            get
            {
                return (string)this["ExcelTemplateUri"];
            }
            set
            {
                this["ExcelTemplateUri"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Microsoft/Templates/QualeVex/NegotiationTracker.xlsx")]
        public string NegotiationTrackerTemplateUri
        {
            get
            {
                return (string)this["NegotiationTrackerTemplateUri"];
            }
            set
            {
                this["NegotiationTrackerTemplateUri"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool AcceptRevisions
        {
            get
            {
                return (bool)this["AcceptRevisions"];
            }
            set
            {
                this["AcceptRevisions"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool ProjectReferenceNumbers
        {
            get
            {
                return (bool)this["ProjectReferenceNumbers"];
            }
            set
            {
                this["ProjectReferenceNumbers"] = value;
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("YOUR_TRELLO_API_KEY")]
        public string TrelloKey
        {
            get
            {
                return (string)this["TrelloKey"];
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string TrelloToken
        {
            get
            {
                return (string)this["TrelloToken"];
            }
            set
            {
                this["TrelloToken"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("WordTemplate")]
        public string DocumentTrackerColumnTemplateTypeString
        {
            get
            {
                return (string)this["DocumentTrackerColumnTemplateTypeString"];
            }
            set
            {
                this["DocumentTrackerColumnTemplateTypeString"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Microsoft/Templates/QualeVex/Narrative 4 Headings Template.dotx")]
        public string DocumentTrackerWordTemplateUri
        {
            get
            {
                return (string)this["DocumentTrackerWordTemplateUri"];
            }
            set
            {
                this["DocumentTrackerWordTemplateUri"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string DocumentTrackerSourceFolderPath
        {
            get
            {
                return (string)this["DocumentTrackerSourceFolderPath"];
            }
            set
            {
                this["DocumentTrackerSourceFolderPath"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string FileNameComponentsString
        {
            get
            {
                return (string)this["FileNameComponentsString"];
            }
            set
            {
                this["FileNameComponentsString"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool DocumentTrackerRunUnitTests
        {
            get
            {
                return (bool)this["DocumentTrackerRunUnitTests"];
            }
            set
            {
                this["DocumentTrackerRunUnitTests"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool DocumentTrackerEnforceUniqueDocIds
        {
            get
            {
                return (bool)this["DocumentTrackerEnforceUniqueDocIds"];
            }
            set
            {
                this["DocumentTrackerEnforceUniqueDocIds"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("ByDocId")]
        public string NegotiationTrackerTypeString
        {
            get
            {
                return (string)this["NegotiationTrackerTypeString"];
            }
            set
            {
                this["NegotiationTrackerTypeString"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string NegotiationTrackerSourceFolderPath
        {
            get
            {
                return (string)this["NegotiationTrackerSourceFolderPath"];
            }
            set
            {
                this["NegotiationTrackerSourceFolderPath"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string NegotiationTrackerOutputFolderPath
        {
            get
            {
                return (string)this["NegotiationTrackerOutputFolderPath"];
            }
            set
            {
                this["NegotiationTrackerOutputFolderPath"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Synchronized change log")]
        public string ChangeLogComment
        {
            get
            {
                return (string)this["ChangeLogComment"];
            }
            set
            {
                this["ChangeLogComment"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("DoNotOverwrite")]
        public string ChangeLogUpdateModeString
        {
            get
            {
                return (string)this["ChangeLogUpdateModeString"];
            }
            set
            {
                this["ChangeLogUpdateModeString"] = value;
            }
        }

        public string AppDataPath
        {
            get
            {
                return this._appDataPath ?? (this._appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }
        }

        public Uri AppDataUri
        {
            get
            {
                return this._appDataUri ?? (this._appDataUri = new Uri(this.AppDataPath + Path.DirectorySeparatorChar));
            }
        }

        public string MicrosoftTemplatesDirectory
        {
            get
            {
                if (this._customTemplateDirectory == null)
                {
                    var relativePath = new Uri(Settings.Default.MicrosoftTemplatesDirectoryUri, UriKind.Relative);
                    var pathUri = new Uri(this.AppDataUri, relativePath);
                    this._customTemplateDirectory = pathUri.LocalPath;
                }
                return this._customTemplateDirectory;
            }
        }

        public string QualeVexTemplatesDirectory
        {
            get
            {
                return Path.Combine(this.MicrosoftTemplatesDirectory, "QualeVex");
            }
        }

        public string XsltStylesheetsDirectory
        {
            get
            {
                return Path.Combine(this.QualeVexTemplatesDirectory, "Scripts");
            }
        }

        public string NarrativeTemplatePath
        {
            get
            {
                var relativePath = new Uri(Settings.Default.NarrativeTemplateUri, UriKind.RelativeOrAbsolute);
                var uri = new Uri(this.AppDataUri, relativePath);
                return uri.LocalPath;
            }
        }

        public string TabularTemplatePath
        {
            get
            {
                var relativePath = new Uri(Settings.Default.TabularTemplateUri, UriKind.RelativeOrAbsolute);
                var uri = new Uri(this.AppDataUri, relativePath);
                return uri.LocalPath;
            }
        }

        public string ReportCardTemplatePath
        {
            get
            {
                var relativePath = new Uri(Settings.Default.ReportCardTemplateUri, UriKind.RelativeOrAbsolute);
                var uri = new Uri(this.AppDataUri, relativePath);
                return uri.LocalPath;
            }
        }

        public string ExcelTemplatePath
        {
            get
            {
                var relativePath = new Uri(Settings.Default.ExcelTemplateUri, UriKind.RelativeOrAbsolute);
                var uri = new Uri(this.AppDataUri, relativePath);
                return uri.LocalPath;
            }
        }

        public string NegotiationTrackerTemplatePath
        {
            get
            {
                var relativePath = new Uri(Settings.Default.NegotiationTrackerTemplateUri, UriKind.RelativeOrAbsolute);
                var uri = new Uri(this.AppDataUri, relativePath);
                return uri.LocalPath;
            }
        }

        public string SharePointDomainsFolderPath
        {
            get
            {
                var relativePath = new Uri(Settings.Default.SharePointDomainsFolderUri, UriKind.Relative);
                var pathUri = new Uri(AppDataUri, relativePath);
                return pathUri.LocalPath;
            }
        }

        public string GetSharePointDomainsPath(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            return Path.Combine(this.SharePointDomainsFolderPath, userId, this.SharePointDomainsFileName);
        }

        public ChangeLogUpdateMode ChangeLogUpdateMode
        {
            get
            {
                return (ChangeLogUpdateMode)Enum.Parse(typeof(ChangeLogUpdateMode), this.ChangeLogUpdateModeString);
            }
            set
            {
                this.ChangeLogUpdateModeString = value.ToString();
            }
        }

        public FolderType ContainerSourceFolderType
        {
            get
            {
                return (FolderType)Enum.Parse(typeof(FolderType), this.ContainerSourceFolderTypeString);
            }
            set
            {
                this.ContainerSourceFolderTypeString = value.ToString();
            }
        }

        public FolderType ContainerDestFolderType
        {
            get
            {
                return (FolderType)Enum.Parse(typeof(FolderType), this.ContainerDestFolderTypeString);
            }
            set
            {
                this.ContainerDestFolderTypeString = value.ToString();
            }
        }

        public string GetContainerSourceSharePointDomainsPath(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            return Path.Combine(this.SharePointDomainsFolderPath, userId, this.ContainerSourceSharePointDomainsFileName);
        }

        public string GetContainerDestSharePointDomainsPath(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            return Path.Combine(this.SharePointDomainsFolderPath, userId, this.ContainerDestSharePointDomainsFileName);
        }

        public DocumentTrackerColumnTemplateType DocumentTrackerColumnTemplateType
        {
            get
            {
                return (DocumentTrackerColumnTemplateType)Enum.Parse(typeof(DocumentTrackerColumnTemplateType), this.DocumentTrackerColumnTemplateTypeString);
            }
            set
            {
                this.DocumentTrackerColumnTemplateTypeString = value.ToString();
            }
        }

        public string DocumentTrackerWordTemplatePath
        {
            get
            {
                var relativePath = new Uri(Settings.Default.DocumentTrackerWordTemplateUri, UriKind.RelativeOrAbsolute);
                var uri = new Uri(this.AppDataUri, relativePath);
                return uri.LocalPath;
            }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (value == string.Empty) throw new ArgumentException();

                var relativePath = new Uri(value, UriKind.RelativeOrAbsolute);
                Settings.Default.DocumentTrackerWordTemplateUri = relativePath.ToString();
            }
        }

        public NegotiationTrackerType NegotiationTrackerType
        {
            get
            {
                return (NegotiationTrackerType)Enum.Parse(typeof(NegotiationTrackerType), this.NegotiationTrackerTypeString);
            }
            set
            {
                this.NegotiationTrackerTypeString = value.ToString();
            }
        }

        public XElement FileNameComponents
        {
            get
            {
                if (!string.IsNullOrEmpty(this.FileNameComponentsString))
                {
                    return XElement.Parse(this.FileNameComponentsString);
                }

                return null;
            }
            set
            {
                this.FileNameComponentsString = value?.ToString(SaveOptions.DisableFormatting);
            }
        }

        [DefaultSettingValue("")]
        [DebuggerNonUserCode]
        [UserScopedSetting]
        public string CertificateThumbprint
        {
            get
            {
                return (string)this["CertificateThumbprint"];
            }
            set
            {
                this["CertificateThumbprint"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool CreateMailItem
        {
            get
            {
                return (bool)this["CreateMailItem"];
            }
            set
            {
                this["CreateMailItem"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string ContainerSourceFolderPath
        {
            get
            {
                return (string)this["ContainerSourceFolderPath"];
            }
            set
            {
                this["ContainerSourceFolderPath"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string ContainerDestFolderPath
        {
            get
            {
                return (string)this["ContainerDestFolderPath"];
            }
            set
            {
                this["ContainerDestFolderPath"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Local")]
        public string ContainerSourceFolderTypeString
        {
            get
            {
                return (string)this["ContainerSourceFolderTypeString"];
            }
            set
            {
                this["ContainerSourceFolderTypeString"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Local")]
        public string ContainerDestFolderTypeString
        {
            get
            {
                return (string)this["ContainerDestFolderTypeString"];
            }
            set
            {
                this["ContainerDestFolderTypeString"] = value;
            }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("QualeVex/Common")]
        public string SharePointDomainsFolderUri
        {
            get
            {
                return (string)this["SharePointDomainsFolderUri"];
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("SharePointDomains.json")]
        public string SharePointDomainsFileName
        {
            get
            {
                return (string)this["SharePointDomainsFileName"];
            }
            set
            {
                this["SharePointDomainsFileName"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("ContainerDestSharePointDomains.json")]
        public string ContainerDestSharePointDomainsFileName
        {
            get
            {
                return (string)this["ContainerDestSharePointDomainsFileName"];
            }
            set
            {
                this["ContainerDestSharePointDomainsFileName"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("ContainerSourceSharePointDomains.json")]
        public string ContainerSourceSharePointDomainsFileName
        {
            get
            {
                return (string)this["ContainerSourceSharePointDomainsFileName"];
            }
            set
            {
                this["ContainerSourceSharePointDomainsFileName"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("qualevex.sharepoint.example")]
        public string ContainerSourceSharePointHost
        {
            get
            {
                return (string)this["ContainerSourceSharePointHost"];
            }
            set
            {
                this["ContainerSourceSharePointHost"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("qualevex.sharepoint.example")]
        public string ContainerDestSharePointHost
        {
            get
            {
                return (string)this["ContainerDestSharePointHost"];
            }
            set
            {
                this["ContainerDestSharePointHost"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("qualevex.sharepoint.example")]
        public string DocumentTrackerSourceSharePointHost
        {
            get
            {
                return (string)this["DocumentTrackerSourceSharePointHost"];
            }
            set
            {
                this["DocumentTrackerSourceSharePointHost"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("Online")]
        public string DocumentTrackerModeString
        {
            get
            {
                return (string)this["DocumentTrackerModeString"];
            }
            set
            {
                this["DocumentTrackerModeString"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool DocumentTrackerIsCached
        {
            get
            {
                return (bool)this["DocumentTrackerIsCached"];
            }
            set
            {
                this["DocumentTrackerIsCached"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool DocumentTrackerIsCheckedOut
        {
            get
            {
                return (bool)this["DocumentTrackerIsCheckedOut"];
            }
            set
            {
                this["DocumentTrackerIsCheckedOut"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool SkipDocumentsWithLockedForm
        {
            get
            {
                return (bool)this["SkipDocumentsWithLockedForm"];
            }
            set
            {
                this["SkipDocumentsWithLockedForm"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool NegotiationTrackerUsesFirstPartyOriginals
        {
            get
            {
                return (bool)this["NegotiationTrackerUsesFirstPartyOriginals"];
            }
            set
            {
                this["NegotiationTrackerUsesFirstPartyOriginals"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool UpdateFields
        {
            get
            {
                return (bool)this["UpdateFields"];
            }
            set
            {
                this["UpdateFields"] = value;
            }
        }

        /// <summary>
        /// Mono's settings provider writes every user setting that still holds its default as empty, so each value is set before the save.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsPropertyValue value in this.PropertyValues)
            {
                value.PropertyValue = value.PropertyValue;
            }
            base.Save();
        }

        private void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
        }

        private void SettingChangingEventHandler(object sender, SettingChangingEventArgs e)
        {
        }

        private void SettingsLoadedEventHandler(object sender, SettingsLoadedEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, CancelEventArgs e)
        {
        }
    }
}
