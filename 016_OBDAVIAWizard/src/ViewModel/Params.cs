/*
 * Holds a set of message-merge settings (document, recipients, subject, attachments, output
 * format, record range, tracking, exclusions, passwords and license data) and exposes them through
 * two interfaces. The constructor fills the settings from one of two sources. When the model
 * carries an options object, LoadFromModel copies its values and each callback delegate is bound
 * to that object's methods. Otherwise the values are read from the current user's registry key and
 * the callbacks are local handlers. Each setter returns early on an equal value and otherwise
 * raises a change notification by name. After either source, an empty To gets the first field name
 * and DocShortName is derived from DocFullName.
 */
namespace OBDAVIAWizard.ViewModel
{
    #region Using directives
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using Microsoft.Win32;
    #endregion

    # region Interface implementation: Params
    /// <summary>
    /// Implements IMMTParams and IMMTParamsOut over one set of backing fields. When _opts is set,
    /// it is the object the values were loaded from and the target of every callback and
    /// write-through call.
    /// </summary>
    public class Params : PropertyChangedBase, IMMTParams, IMMTParamsOut
    {
        #region Delegate types
        /// <summary>
        /// These private delegate types have signatures that match the options object's callback
        /// methods. The constructor can therefore bind those methods by method-group conversion, or
        /// supply anonymous methods of the same shape; ref and out parameters pass through to the
        /// handler unchanged.
        /// </summary>
        private delegate void ActionHandler();
        private delegate string Browse4SaveToPathHandler(string initFolder, string curFolder, OBDAVIAFormat fmt);
        private delegate string EditBodyHandler(string[] fieldNames, object wdDocs, ref byte[] rtfBodyTpl);
        private delegate bool ExclusionListHandler(ref string path, ref string sheet, ref string range, out string[] recips);
        private delegate bool GetCodeTypeAdvancedHandler(out OBDAVIACodeType codeType);
        private delegate OBDAVIAFormatInfo GetFormatInfoHandler(OBDAVIAFormat format);
        private delegate void HelpHandler(string category);
        private delegate bool PredicateHandler();
        private delegate void ShowProLimitedInfoHandler(IntPtr owner);
        #endregion

        #region RaisePropertyChanged
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static void Raise()
        {
        }
        #endregion

        /// <summary>
        /// _opts is null when the model had no options. In that case LoadFromModel returns at once,
        /// the LangName and LogLevel setters skip their write-through, and VersionText reads its
        /// own field.
        /// </summary>
        private IMMTParams _opts;

        #region Document
        private string _docFullName;
        public string DocFullName
        {
            get { return this._docFullName; }
            set
            {
                // String == compares by value, so assigning equal text raises no notification. The
                // same early-return guard appears in every other setter except the one for
                // Attachments.
                if (this._docFullName == value)
                    return;
                this._docFullName = value;
                RaisePropertyChanged("DocFullName");
            }
        }

        private string _docShortName;
        public string DocShortName
        {
            get { return this._docShortName; }
            private set
            {
                if (this._docShortName == value)
                    return;
                this._docShortName = value;
                RaisePropertyChanged("DocShortName");
            }
        }

        private string _to;
        public string To
        {
            get { return this._to; }
            set
            {
                if (this._to == value)
                    return;
                this._to = value;
                RaisePropertyChanged("To");
            }
        }

        private bool _warnEmptyTo;
        public bool WarnEmptyTo
        {
            get { return this._warnEmptyTo; }
            set
            {
                if (this._warnEmptyTo == value)
                    return;
                this._warnEmptyTo = value;
                RaisePropertyChanged("WarnEmptyTo");
            }
        }

        private string _cc;
        public string Cc
        {
            get { return this._cc; }
            set
            {
                if (this._cc == value)
                    return;
                this._cc = value;
                RaisePropertyChanged("Cc");
            }
        }

        private string _bcc;
        public string Bcc
        {
            get { return this._bcc; }
            set
            {
                if (this._bcc == value)
                    return;
                this._bcc = value;
                RaisePropertyChanged("Bcc");
            }
        }

        private string _subj;
        public string Subject
        {
            get { return this._subj; }
            set
            {
                if (this._subj == value)
                    return;
                this._subj = value;
                RaisePropertyChanged("Subject");
            }
        }

        /// <summary>
        /// Backing collection for Attachments. It is created first in the constructor because both
        /// loading paths assign Attachments, and that setter adds into this collection.
        /// </summary>
        private readonly Set<string> AttachSet;
        /// <summary>
        /// Adds a path only when Contains reports it absent, so repeated calls with the same path
        /// leave a single entry. Neither this method nor RemoveAttach raises a change notification.
        /// </summary>
        public void AddAttach(string attPath)
        {
            if (!AttachSet.Contains(attPath)) {
                AttachSet.Add(attPath);
            }
        }
        public void RemoveAttach(string attPath)
        {
            AttachSet.Remove(attPath);
        }

        /// <summary>
        /// The getter builds a fresh array from the set on every read, so changing the returned
        /// array leaves the set untouched.
        /// </summary>
        public string[] Attachments
        {
            // Marshals the returned array to COM callers as a SAFEARRAY of BSTR strings.
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
            get { return AttachSet.ToArray(); }
            set
            {
                // The != operator here compares array references, and the getter returns a new
                // array each time, so the body runs for any non-null value. Each incoming path is
                // added to the set, and paths already there are not removed first. A null value
                // throws when the foreach starts.
                if (Attachments != value) {
                    foreach (string a in value)
                        AttachSet.Add(a);
                    RaisePropertyChanged("Attachments");
                }
            }
        }

        private bool _warnAttachs;
        public bool WarnAttachs
        {
            get { return this._warnAttachs; }
            set
            {
                if (this._warnAttachs == value)
                    return;
                this._warnAttachs = value;
                RaisePropertyChanged("WarnAttachs");
            }
        }

        private OBDAVIAFormat _format;
        public OBDAVIAFormat Format
        {
            get { return this._format; }
            set
            {
                if (this._format == value)
                    return;
                this._format = value;
                RaisePropertyChanged("Format");
            }
        }
        private string _saveToPath;
        public string SaveToPath
        {
            get { return this._saveToPath; }
            set
            {
                if (this._saveToPath == value)
                    return;
                this._saveToPath = value;
                RaisePropertyChanged("SaveToPath");
            }
        }

        private bool _saveToPathEnabled;
        public bool SaveToPathEnabled
        {
            get { return this._saveToPathEnabled; }
            set
            {
                if (this._saveToPathEnabled == value)
                    return;
                this._saveToPathEnabled = value;
                RaisePropertyChanged("SaveToPathEnabled");
            }
        }

        private OBDAVIARange _range;
        /// <summary>
        /// Range, RecFirst and RecLast are virtual, so a subclass can wrap their get and set with
        /// its own checks.
        /// </summary>
        public virtual OBDAVIARange Range
        {
            get { return this._range; }
            set
            {
                if (this._range == value)
                    return;
                this._range = value;
                RaisePropertyChanged("Range");
            }
        }

        private uint _recFirst;
        public virtual uint RecFirst
        {
            get { return this._recFirst; }
            set
            {
                if (this._recFirst == value)
                    return;
                this._recFirst = value;
                RaisePropertyChanged("RecFirst");
            }
        }

        private uint _recLast;
        public virtual uint RecLast
        {
            get { return this._recLast; }
            set
            {
                if (this._recLast == value)
                    return;
                this._recLast = value;
                RaisePropertyChanged("RecLast");
            }
        }

        private string _fileNamePdfTpl;
        /// <summary>
        /// In the registry branch this value is read from SaveToPdfNameTemplate, and the date-time
        /// format below is read from SaveToPdfDateTimeFmt.
        /// </summary>
        public string SaveToNameTemplate
        {
            get { return this._fileNamePdfTpl; }
            set
            {
                if (this._fileNamePdfTpl == value)
                    return;
                this._fileNamePdfTpl = value;
                RaisePropertyChanged("SaveToNameTemplate");
            }
        }

        private string _fileNameDateTimeFmt;
        public string SaveToDateTimeFmt
        {
            get { return this._fileNameDateTimeFmt; }
            set
            {
                if (this._fileNameDateTimeFmt == value)
                    return;
                this._fileNameDateTimeFmt = value;
                RaisePropertyChanged("SaveToDateTimeFmt");
            }
        }

        private ushort _sendingDelayMinutes;
        /// <summary>
        /// The ushort type limits the delay to 0 through 65535 minutes.
        /// </summary>
        public ushort SendingDelayMinutes
        {
            get { return this._sendingDelayMinutes; }
            set
            {
                if (this._sendingDelayMinutes == value)
                    return;
                this._sendingDelayMinutes = value;
                RaisePropertyChanged("SendingDelayMinutes");
            }
        }

        private bool _gaTrackingEnabled;
        public bool GATrackingEnabled
        {
            get { return this._gaTrackingEnabled; }
            set
            {
                if (this._gaTrackingEnabled == value)
                    return;
                this._gaTrackingEnabled = value;
                RaisePropertyChanged("GATrackingEnabled");
            }
        }

        private string _trackingID;
        public string GATrackingID
        {
            get { return this._trackingID; }
            set
            {
                if (this._trackingID == value)
                    return;
                this._trackingID = value;
                RaisePropertyChanged("GATrackingID");
            }
        }

        private string _gaTrackingCN;
        public string GATrackingCN
        {
            get { return this._gaTrackingCN; }
            set
            {
                if (this._gaTrackingCN == value)
                    return;
                this._gaTrackingCN = value;
                RaisePropertyChanged("GATrackingCN");
            }
        }

        private bool _gaTrackingCNFromSubj;
        public bool GATrackingCNFromSubj
        {
            get { return this._gaTrackingCNFromSubj; }
            set
            {
                if (this._gaTrackingCNFromSubj == value)
                    return;
                this._gaTrackingCNFromSubj = value;
                RaisePropertyChanged("GATrackingCNFromSubj");
            }
        }

        private bool _enableProfSelection;
        public bool EnableProfileSelection
        {
            get { return this._enableProfSelection; }
            set
            {
                if (this._enableProfSelection == value)
                    return;
                this._enableProfSelection = value;
                RaisePropertyChanged("EnableProfileSelection");
            }
        }

        private bool _useDefProfile;
        public bool UseDefAccount
        {
            get { return this._useDefProfile; }
            set
            {
                if (this._useDefProfile == value)
                    return;
                this._useDefProfile = value;
                RaisePropertyChanged("UseDefAccount");
            }
        }

        private string[] _exclusionList;
        /// <summary>
        /// Arrays compare by reference here, so assigning a new array with equal contents still
        /// raises a notification.
        /// </summary>
        public string[] ExclusionList
        {
            get { return this._exclusionList; }
            set
            {
                if (this._exclusionList == value)
                    return;
                this._exclusionList = value;
                RaisePropertyChanged("ExclusionList");
            }
        }

        private string _exclusionsPath;
        /// <summary>
        /// Path, sheet and range have private setters. Code outside the class changes them through
        /// SetExclusionsData.
        /// </summary>
        public string ExclusionsPath
        {
            get { return this._exclusionsPath; }
            private set
            {
                if (this._exclusionsPath == value)
                    return;
                this._exclusionsPath = value;
                RaisePropertyChanged("ExclusionsPath");
            }
        }

        private string _exclusionsSheet;
        public string ExclusionsSheet
        {
            get { return this._exclusionsSheet; }
            private set
            {
                if (this._exclusionsSheet == value)
                    return;
                this._exclusionsSheet = value;
                RaisePropertyChanged("ExclusionsSheet");
            }
        }

        private string _exclusionsRange;
        public string ExclusionsRange
        {
            get { return this._exclusionsRange; }
            private set
            {
                if (this._exclusionsRange == value)
                    return;
                this._exclusionsRange = value;
                RaisePropertyChanged("ExclusionsRange");
            }
        }

        /// <summary>
        /// Sets the three exclusion source values in order. Each raises its own notification only
        /// if its value changed, so one call raises between zero and three notifications.
        /// </summary>
        public void SetExclusionsData(string path, string sheet, string range)
        {
            ExclusionsPath = path;
            ExclusionsSheet = sheet;
            ExclusionsRange = range;
        }

        private string _repTitle;
        public string DetailReportTitle
        {
            get { return this._repTitle; }
            set
            {
                if (this._repTitle == value)
                    return;
                this._repTitle = value;
                RaisePropertyChanged("DetailReportTitle");
            }
        }

        private string _repFilePath;
        public string DetailReportFile
        {
            get { return this._repFilePath; }
            set
            {
                if (this._repFilePath == value)
                    return;
                this._repFilePath = value;
                RaisePropertyChanged("DetailReportFile");
            }
        }

        private bool _collapseEmptyPara;
        public bool CollapseEmptyParagraphs
        {
            get { return this._collapseEmptyPara; }
            set
            {
                if (this._collapseEmptyPara == value)
                    return;
                this._collapseEmptyPara = value;
                RaisePropertyChanged("CollapseEmptyParagraphs");
            }
        }

        private string _attNameFld;
        public string AttachNameFromField
        {
            get { return this._attNameFld; }
            set
            {
                if (this._attNameFld == value)
                    return;
                this._attNameFld = value;
                RaisePropertyChanged("AttachNameFromField");
            }
        }

        private byte[] _rtfBodyTpl;
        /// <summary>
        /// Like ExclusionList, this property compares by reference and not by content.
        /// </summary>
        public byte[] RtfBodyTpl
        {
            get { return this._rtfBodyTpl; }
            set
            {
                if (this._rtfBodyTpl == value)
                    return;
                this._rtfBodyTpl = value;
                RaisePropertyChanged("RtfBodyTpl");
            }
        }
        #endregion

        #region Options
        /// <summary>
        /// Set once in the constructor: from the options object, or from a fixed value in the
        /// registry branch.
        /// </summary>
        public int OfficeVersion { get; private set; }

        /// <summary>
        /// Builds a new three-element array on every read, so a caller changing the result cannot
        /// alter later reads.
        /// </summary>
        public static string[] LangNames { get { return new[] { "English", "Russian", "German" }; } }
        private string _langName;
        public string LangName
        {
            get { return this._langName; }
            set
            {
                if (this._langName == value)
                    return;

                this._langName = value;
                // Writes through to the options object, so the new language is stored there as
                // well. LoadFromModel assigns _langName directly, which skips both this write-back
                // and the notification.
                if (_opts!=null)
                    _opts.LangName = value;

                RaisePropertyChanged("LangName");
            }
        }

        private OBDAVIALogLevel _logLevel;
        public OBDAVIALogLevel LogLevel
        {
            get { return this._logLevel; }
            set
            {
                if (this._logLevel == value)
                    return;
                this._logLevel = value;
                // Same write-through to _opts as LangName.
                if (_opts != null)
                    _opts.LogLevel = value;

                RaisePropertyChanged("LogLevel");
            }
        }

        private bool _disableNews;
        public bool DisableNews
        {
            get { return this._disableNews; }
            set
            {
                if (this._disableNews == value)
                    return;

                this._disableNews = value;
                RaisePropertyChanged("DisableNews");
            }
        }

        private bool _useOptLater;
        public bool UseOptionsLater
        {
            get { return this._useOptLater; }
            set
            {
                if (this._useOptLater == value)
                    return;

                this._useOptLater = value;
                RaisePropertyChanged("UseOptionsLater");
            }
        }

        private bool _useAttDocAsMsgBody;
        public bool UseAttachedDocAsMsgText
        {
            get { return this._useAttDocAsMsgBody; }
            set
            {
                if (this._useAttDocAsMsgBody == value)
                    return;
                this._useAttDocAsMsgBody = value;
                RaisePropertyChanged("UseAttachedDocAsMsgText");
            }
        }

        private string _attDocPwdFld;
        public string AttachedDocPwdField
        {
            get { return this._attDocPwdFld; }
            set
            {
                if (this._attDocPwdFld == value)
                    return;
                this._attDocPwdFld = value;
                RaisePropertyChanged("AttachedDocPwdField");
            }
        }

        private string _attDocPwd;
        public string AttachedDocPassword
        {
            get { return _attDocPwd; }
            set
            {
                if (this._attDocPwd == value)
                    return;
                this._attDocPwd = value;
                RaisePropertyChanged("AttachedDocPassword");
            }
        }

        private string _attDocOwnerPwdFld;
        public string AttachedDocOwnerPwdField
        {
            get { return _attDocOwnerPwdFld; }
            set
            {
                if (this._attDocOwnerPwdFld == value) return;
                this._attDocOwnerPwdFld = value;
                RaisePropertyChanged("AttachedDocOwnerPwdField");
            }
        }

        private string _attDocOwnerPwd;
        public string AttachedDocOwnerPassword
        {
            get { return _attDocOwnerPwd; }
            set
            {
                if (this._attDocOwnerPwd == value) return;
                this._attDocOwnerPwd = value;
                RaisePropertyChanged("AttachedDocOwnerPassword");
            }
        }

        private OBDAVIAPdfPermissionFlags _attDocPermissions;
        public OBDAVIAPdfPermissionFlags PdfPermissions
        {
            get { return this._attDocPermissions; }
            set
            {
                if (this._attDocPermissions == value)
                    return;
                this._attDocPermissions = value;
                RaisePropertyChanged("PdfPermissions");
            }
        }

        private OBDAVIACodeType _codeType;
        /// <summary>
        /// CodeType, CodeText and VersionText change only inside this class: during loading, and
        /// again after OnEnterCode reads them back.
        /// </summary>
        public OBDAVIACodeType CodeType
        {
            get { return this._codeType; }
            private set
            {
                if (this._codeType == value)
                    return;
                this._codeType = value;
                RaisePropertyChanged("CodeType");
            }
        }
        private string _codeText;
        public string CodeText
        {
            get { return this._codeText; }
            private set
            {
                if (this._codeText == value)
                    return;
                this._codeText = value;
                RaisePropertyChanged("CodeText");
            }
        }

        private string _verText;
        public string VersionText
        {
            // When an options object is present, the getter returns its text, not _verText. The
            // setter's early return therefore compares against the options' current text, and a
            // value stored in _verText is not what readers see.
            get { return _opts == null ? this._verText : _opts.VersionText; }
            private set
            {
                if (this.VersionText == value)
                    return;
                this._verText = value;
                RaisePropertyChanged("VersionText");
            }
        }

        public string ProgramCaption
        {
            // Computed on each read from CodeType. Advanced gives the pro wording, Regular gives
            // the standard wording, and any other value, None included, gives the trial wording
            // after the fixed prefix.
            get { return "Mail Merge Toolkit " + (this.CodeType == OBDAVIACodeType.Advanced ? "Pro license" : this.CodeType == OBDAVIACodeType.Regular ? "Standard license" : "Trial version"); }
        }
        #endregion

        #region Delegated methods
        /// <summary>
        /// Each public method in this region forwards to a readonly delegate bound once in the
        /// constructor. The methods marked virtual let a subclass replace a call without touching
        /// the delegate.
        /// </summary>
        private readonly EditBodyHandler _OnEditBody;
        /// <summary>
        /// The template array is passed by ref, so the handler may replace the caller's array. The
        /// returned string is whatever the handler returns.
        /// </summary>
        public virtual string OnEditBody(string[] fieldNames, object wdDocs, ref byte[] rtfBodyTpl)
        {
            return _OnEditBody(fieldNames, wdDocs, ref rtfBodyTpl);
        }

        private readonly Browse4SaveToPathHandler _OnBrowse4SaveToPath;
        public virtual string OnBrowse4SaveToPath(string initFolder, string curFolder, OBDAVIAFormat fmt)
        {
            return _OnBrowse4SaveToPath(initFolder, curFolder, fmt);
        }

        private readonly ExclusionListHandler _OnExclusionList;
        /// <summary>
        /// Path, sheet and range travel by ref so the handler can hand back edited values, and
        /// recips must be assigned by the handler because it is an out parameter. Nothing here
        /// stores them in the Exclusions properties; a caller that wants that uses
        /// SetExclusionsData.
        /// </summary>
        public virtual bool OnExclusionList(ref string path, ref string sheet, ref string range, out string[] recips)
        {
            return _OnExclusionList(ref path, ref sheet, ref range, out recips);
        }

        private readonly HelpHandler _OnHelp;
        public virtual void OnHelp(string category)
        {
            _OnHelp(category);
        }

        private readonly ActionHandler _OnOpenLogFile;
        /// <summary>
        /// Показ файла записей в журнале работы макроса. 
        /// </summary>
        public virtual void OnOpenLogFile()
        {
            _OnOpenLogFile();
        }
        private readonly ActionHandler _OnBrowseLogs;
        public virtual void OnBrowseLogs()
        {
            _OnBrowseLogs();
        }
        private readonly ActionHandler _OnSendLogs;
        public virtual void OnSendLogs()
        {
            _OnSendLogs();
        }

        private readonly PredicateHandler _OnEnterCode;
        /// <summary>
        /// Runs the code-entry handler, then reads CodeText, CodeType and VersionText back from
        /// _opts, so a change the handler made there raises notifications here. This read-back
        /// needs _opts, which is set only in the options branch of the constructor.
        /// </summary>
        public bool OnEnterCode()
        {
            bool c = _OnEnterCode();
            this.CodeText = _opts.CodeText;
            this.CodeType = _opts.CodeType;
            this.VersionText = _opts.VersionText;
            return c;
        }

        private readonly GetCodeTypeAdvancedHandler _GetCodeTypeAdvanced;
        /// <summary>
        /// The handler fills the out parameter, and its bool result is passed back unchanged.
        /// </summary>
        public bool GetCodeTypeAdvanced(out OBDAVIACodeType codeType)
        {
            return _GetCodeTypeAdvanced(out codeType);
        }

        private readonly ShowProLimitedInfoHandler _OnShowProLimitedInfo;
        public void OnShowProLimitedInfo(IntPtr owner)
        {
            _OnShowProLimitedInfo(owner);
        }

        private readonly GetFormatInfoHandler _GetFormatInfo;
        public OBDAVIAFormatInfo GetFormatInfo(OBDAVIAFormat format)
        {
            return _GetFormatInfo(format);
        }
        #endregion

        /// <summary>
        /// Copies every value from the options object through the property setters, so each value
        /// that differs raises its notification. With no options object it does nothing. It is
        /// internal and may run again later to refresh from the same object.
        /// </summary>
        internal void LoadFromModel()
        {
            if (_opts == null)
                return;

            // Language and log level go straight to their fields, so their setters neither write
            // the same values back into _opts nor raise notifications here.
            this._langName = _opts.LangName;
            this._logLevel = _opts.LogLevel;

            DocFullName = _opts.DocFullName;
            To = _opts.To;
            WarnEmptyTo = _opts.WarnEmptyTo;
            Cc = _opts.Cc;
            Bcc = _opts.Bcc;
            Subject = _opts.Subject;
            // Attachments adds the options' paths to the existing set, so a second load keeps
            // paths added earlier.
            Attachments = _opts.Attachments;
            WarnAttachs = _opts.WarnAttachs;

            Format = this._opts.Format;
            SaveToPath = _opts.SaveToPath;
            // The save-to path is enabled only when it names an existing folder. An empty or null
            // path gives false without touching the file system.
            SaveToPathEnabled = !string.IsNullOrEmpty(SaveToPath) && Directory.Exists(SaveToPath);

            Range = _opts.Range;
            // RecLast is raised to at least 1. RecFirst is raised to 1 when below 1 and otherwise
            // capped by the unclamped _opts.RecLast. With RecFirst 5 and RecLast 3, both end as 3.
            // With RecFirst 0 and RecLast 7, they become 1 and 7.
            RecLast = _opts.RecLast < 1 ? 1 : _opts.RecLast;
            RecFirst = _opts.RecFirst < 1
                ? 1
                : _opts.RecFirst <= _opts.RecLast
                    ? _opts.RecFirst
                    : _opts.RecLast;

            SaveToNameTemplate = _opts.SaveToNameTemplate;
            SaveToDateTimeFmt = _opts.SaveToDateTimeFmt;

            SendingDelayMinutes = _opts.SendingDelayMinutes;
            GATrackingEnabled = _opts.GATrackingEnabled;
            GATrackingID = _opts.GATrackingID;
            GATrackingCN = _opts.GATrackingCN;
            GATrackingCNFromSubj = _opts.GATrackingCNFromSubj;
            EnableProfileSelection = _opts.EnableProfileSelection;
            UseDefAccount = _opts.UseDefAccount;

            DetailReportTitle = _opts.DetailReportTitle;
            DetailReportFile = _opts.DetailReportFile;
            CollapseEmptyParagraphs = _opts.CollapseEmptyParagraphs;
            AttachNameFromField = _opts.AttachNameFromField;

            // The list takes the options' array reference, not a copy of its elements.
            ExclusionList = _opts.ExclusionList;
            ExclusionsPath = _opts.ExclusionsPath;
            ExclusionsSheet = _opts.ExclusionsSheet;
            ExclusionsRange = _opts.ExclusionsRange;

            DisableNews = _opts.DisableNews;
            UseOptionsLater = _opts.UseOptionsLater;
            UseAttachedDocAsMsgText = _opts.UseAttachedDocAsMsgText;
            AttachedDocPwdField = _opts.AttachedDocPwdField;
            AttachedDocPassword = _opts.AttachedDocPassword;
            AttachedDocOwnerPwdField = _opts.AttachedDocOwnerPwdField;
            AttachedDocOwnerPassword = _opts.AttachedDocOwnerPassword;
            PdfPermissions = _opts.PdfPermissions;
            CodeType = _opts.CodeType;
            CodeText = _opts.CodeText;
            VersionText = _opts.VersionText;
        }

        /// <summary>
        /// Builds the settings from model.Options when present, otherwise from the registry. Both
        /// branches bind all eleven callback delegates, since readonly fields can be assigned only
        /// during construction.
        /// </summary>
        public Params(Model model)
        {
            // The set must exist before either branch assigns Attachments, because that setter
            // adds into it.
            AttachSet = new Set<string>();

            if (model.Options != null) {
                _opts = model.Options;
                // LoadFromModel runs before the delegates are bound. It only copies values and
                // calls no callback, so the unbound fields are not touched.
                LoadFromModel();

                OfficeVersion = _opts.OfficeVersion;
                // Method-group conversions capture this particular options object. Later calls
                // keep going to it even if the model's Options is replaced afterwards.
                _OnEditBody = _opts.OnEditBody;
                _OnBrowse4SaveToPath = _opts.OnBrowse4SaveToPath;
                _OnExclusionList = _opts.OnExclusionList;
                _OnHelp = _opts.OnHelp;
                _OnOpenLogFile = _opts.OnOpenLogFile;
                _OnBrowseLogs = _opts.OnBrowseLogs;
                _OnSendLogs = _opts.OnSendLogs;
                _GetCodeTypeAdvanced = _opts.GetCodeTypeAdvanced;
                _OnEnterCode = _opts.OnEnterCode;
                _OnShowProLimitedInfo = _opts.OnShowProLimitedInfo;
                _GetFormatInfo = _opts.GetFormatInfo;
            }
            else {
                // Fields are set directly, so no notification is raised. With _opts null there is
                // nothing to write through anyway.
                this._langName = model.LangName;
                this._logLevel = model.LogLevel;

                // Opened read-only under the current user's hive. The named values below are read
                // from this key, and attachments are read from its Attachs subkey.
                var root = Registry.CurrentUser.OpenSubKey(model.RegKeyPath, false);
                DocFullName = root.GetRegStringUtf8("FileName");
                To = root.GetRegStringUtf8("TO");
                // A missing WarnEmptyTo or WarnAttachs value defaults to 1, so each warning is on
                // unless it is stored as 0.
                WarnEmptyTo = ((int)root.GetValue("WarnEmptyTo", 1) != 0);
                Cc = root.GetRegStringUtf8("CC");
                Bcc = root.GetRegStringUtf8("BCC");
                Subject = root.GetRegStringUtf8("Subject");
                WarnAttachs = ((int)root.GetValue("WarnAttachs", 1) != 0);

                Format = (OBDAVIAFormat)root.GetValue("Format");
                SaveToPath = root.GetRegStringUtf8("SaveToPath");
                // This branch enables the save-to path only when a path is stored.
                SaveToPathEnabled = !string.IsNullOrEmpty(SaveToPath);

                Range = (OBDAVIARange)root.GetValue("Records");
                // Record bounds default to 0 when absent. Unlike LoadFromModel, this branch does
                // not raise them to 1 or cap RecFirst by RecLast.
                RecFirst = root.GetRegUint("FirstRec", 0);
                RecLast = root.GetRegUint("LastRec", 0);

                SaveToNameTemplate = root.GetRegStringUtf8("SaveToPdfNameTemplate");
                SaveToDateTimeFmt = root.GetRegStringUtf8("SaveToPdfDateTimeFmt");

                SendingDelayMinutes = root.GetRegUshort("SendingDelayMinutes", 0);
                // Flags are stored as numbers and read as true for any non-zero value.
                // GATrackingCNFromSubj defaults to on, and the other flags read here default to
                // off.
                GATrackingEnabled = root.GetRegUint("GATrackingEnabled", 0) != 0;
                GATrackingID = root.GetRegStringUtf8("GATrackingID");
                GATrackingCN = root.GetRegStringUtf8("GATrackingCN");
                GATrackingCNFromSubj = root.GetRegUint("GATrackingCNFromSubj", 1) != 0;
                EnableProfileSelection = root.GetRegUint("EnableProfileSelection", 0) != 0;
                UseDefAccount = root.GetRegUint("UseDefAccount", 0) != 0;

                // No stored exclusion list is read. The list starts empty while its path, sheet
                // and range are restored.
                ExclusionList = new string[0];
                ExclusionsPath = root.GetRegStringUtf8("ExclusionsPath");
                ExclusionsSheet = root.GetRegStringUtf8("ExclusionsSheet");
                ExclusionsRange = root.GetRegStringUtf8("ExclusionsRange");

                DetailReportTitle = root.GetRegStringUtf8("DetailReportTitle");
                DetailReportFile = root.GetRegStringUtf8("DetailReportFile");
                AttachNameFromField = root.GetRegStringUtf8("AttachName");
                CollapseEmptyParagraphs = root.GetRegUint("CollapseEmptyParagraphs", 0) != 0;

                // Each value under Attachs holds one attachment path. The value names serve only
                // to enumerate them, and the paths are added in the order GetValueNames returns.
                RegistryKey attKey = Registry.CurrentUser.OpenSubKey(model.RegKeyPath + @"\Attachs", false);
                var attNames = attKey.GetValueNames();
                var attPaths = new System.Collections.Generic.List<string>(attNames.Length);
                foreach (var n in attNames)
                    attPaths.Add(attKey.GetRegStringUtf8(n));
                Attachments = attPaths.ToArray();

                OfficeVersion = 12;
                DisableNews = false;
                UseOptionsLater = true;
                UseAttachedDocAsMsgText = true;
                AttachedDocPwdField = string.Empty;
                AttachedDocPassword = string.Empty;
                PdfPermissions = OBDAVIAPdfPermissionFlags.All;
                CodeType = OBDAVIACodeType.Advanced;
                CodeText = "AAA-BBBB-CCCCC-XXXXXX";
                VersionText = "Mail Merge Toolkit TEST (4.4 released 15 August 2020). Registered copy.";

                _OnEditBody = delegate (string[] fieldNames, object wdDocs, ref byte[] rtfBodyTpl)
                {
                    rtfBodyTpl = new byte[] { };

                    MessageBox.Show("Not implemented yet", "OnEditBody");
                    return "";
                };
                _OnBrowse4SaveToPath = delegate (string initFolder, string curFolder, OBDAVIAFormat fmt)
                {
                    MessageBox.Show("Not implemented yet", "OnBrowse4SaveToPath");
                    return "";
                };
                _OnExclusionList = delegate (ref string exclPath, ref string exclSheet, ref string exclRange, out string[] exclRecips)
                {
                    MessageBox.Show("Not implemented yet", "OnExclusionList");
                    exclRecips = new string[] { };
                    return false;
                };
                _OnHelp = delegate (string category)
                {
                    MessageBox.Show("Not implemented yet", "OnHelp");
                };
                _OnOpenLogFile = () => {
                    MessageBox.Show("Not implemented yet", "OnOpenLogFile");
                };
                _OnBrowseLogs = () => {
                    MessageBox.Show("Not implemented yet", "OnBrowseLogs");
                };
                _OnSendLogs = () => {
                    MessageBox.Show("Not implemented yet", "OnSendLogs");
                };
                _GetCodeTypeAdvanced = delegate (out OBDAVIACodeType codeType)
                {
                    MessageBox.Show("Not implemented yet", "OnOpenLogFile");
                    codeType = OBDAVIACodeType.Advanced;
                    return codeType == OBDAVIACodeType.Advanced || codeType == OBDAVIACodeType.None;
                };
                _OnEnterCode = delegate
                {
                    MessageBox.Show("Not implemented yet", "OnEnterCode");
                    return CodeType != OBDAVIACodeType.None;
                };
                _OnShowProLimitedInfo = delegate (IntPtr owner)
                {
                    MessageBox.Show("Not implemented yet", "OnShowProLimitedInfo");
                };
                // Maps each listed format to a fixed description. Only Docx is marked protectable,
                // and Text is the only listed format marked not attachable.
                _GetFormatInfo = delegate (OBDAVIAFormat format)
                {
                    switch (format) {
                        case OBDAVIAFormat.Text:
                            return new OBDAVIAFormatInfo { Format = OBDAVIAFormat.Text, Name = "Text", Info = "Plain text", IsAttachable = false, IsProtectable = false };
                        case OBDAVIAFormat.AttachHtml:
                            return new OBDAVIAFormatInfo { Format = OBDAVIAFormat.AttachHtml, Name = "MHTML attachment", Info = "Single file Web Page", IsAttachable = true, IsProtectable = false };
                        case OBDAVIAFormat.AttachRtf:
                            return new OBDAVIAFormatInfo { Format = OBDAVIAFormat.AttachRtf, Name = "RTF attachment", Info = "Rich Text format", IsAttachable = true, IsProtectable = false };
                        case OBDAVIAFormat.Pdf4Print:
                            return new OBDAVIAFormatInfo { Format = OBDAVIAFormat.Pdf4Print, Name = "PDF attachment for print", Info = "PDF document (optimized for print)", IsAttachable = true, IsProtectable = false };
                        case OBDAVIAFormat.Pdf4Screen:
                            return new OBDAVIAFormatInfo { Format = OBDAVIAFormat.Pdf4Screen, Name = "PDF attachment for screen", Info = "PDF document (optimized for viewing)", IsAttachable = true, IsProtectable = false };
                        case OBDAVIAFormat.Docx:
                            return new OBDAVIAFormatInfo { Format = OBDAVIAFormat.Docx, Name = "DOCX attachment", Info = "DOCX document", IsAttachable = true, IsProtectable = true };
                        // Any other value, HtmlFiltered included, gets the filtered HTML entry.
                        // Its Format field is HtmlFiltered even when the request was some other
                        // unlisted value.
                        default:
                            return new OBDAVIAFormatInfo { Format = OBDAVIAFormat.HtmlFiltered, Name = "HTML", Info = "HTML filtered", IsAttachable = false, IsProtectable = false };
                    }
                };
            }

            // Runs after both branches. An empty or null To is replaced by the first field name,
            // so model.FieldNames must then hold at least one name, because First throws on an
            // empty sequence.
            if (string.IsNullOrEmpty(To))
                To = model.FieldNames.First();

            // DocFullName must be non-null here because its Length is read. As an example, a full
            // name of Docs/letter.v2.docx?x=1 ends as the short name letter.v2.
            var nameLen = DocFullName.Length;
            var sb = new StringBuilder(nameLen);
            // Gives the index just after the last backslash or slash. With neither present,
            // LastIndexOfAny returns -1 and the copy starts at 0, keeping the whole name. For
            // Docs/letter.v2.docx?x=1 the index is 5, and the buffer receives letter.v2.docx?x=1.
            var fidx = DocFullName.LastIndexOfAny(new[] { '\\', '/' }) + 1;
            sb.Append(DocFullName, fidx, nameLen - fidx);
            // Trim the parameter part (after '?' symbol or empty)...
            var pidx = sb.ToString().IndexOf('?');
            // Trimming the query part first stops a dot inside it from being taken as the
            // extension: letter.v2.docx?x=1 becomes letter.v2.docx.
            if (0 <= pidx)
                sb.Remove(pidx, sb.Length - pidx);
            // Trim the extension part (after last '.') ...
            var didx = sb.ToString().LastIndexOf('.');
            // Only the last dot counts, so letter.v2.docx becomes letter.v2. A name whose only dot
            // is at the start, such as .docx, becomes empty.
            if (0 <= didx)
                sb.Remove(didx, sb.Length - didx);
            // DocShortName has a private setter, so only this derivation assigns it, and it raises
            // a notification like the other properties.
            DocShortName = sb.ToString();
        }
    }
    # endregion
}
