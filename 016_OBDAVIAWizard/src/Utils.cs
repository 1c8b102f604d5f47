/*
 * Hosts a COM-visible mail-merge options dialog. MailMergeWizard.Show wraps the caller's arguments
 * in a Model and opens either a property-sheet window or a wizard window. After the modal dialog
 * closes, it raises Save with the dialog's results only if the model was marked ready.
 * FireEventsImpl holds the outgoing events and turns exceptions from their handlers into an Error
 * event, falling back to a message box if an Error handler itself fails. Utils reads typed
 * registry values and maps language names to cultures; the Set classes are keyed collections that
 * ignore duplicate adds; IconExtensions converts a GDI icon into a WPF image.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using OBDAVIAWizard.ViewModel;
using OBDAVIAWizard.View;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using OBDAVIAWizard.Localization;
using System.Windows.Interop;
using System.Windows.Controls;

namespace OBDAVIAWizard
{
    /// <summary>
    /// Carries the dialog inputs. IsReady starts false and nothing in this class sets it to true;
    /// Show reads it after the dialog closes to decide whether to raise Save.
    /// </summary>
    public class Model
    {
        public IntPtr HandleParent { get; private set; }
        public string LangName { get; private set; }
        public OBDAVIALogLevel LogLevel { get; private set; }
        public string RegKeyPath { get; private set; }
        public OBDAVIAFormat[] Formats { get; private set; }
        public string [] FieldNames { get; private set; }
        /// <summary>
        /// Has no setter, so only the constructors can assign it.
        /// </summary>
        public uint RecCount { get; }
        public object WordDocs { get; private set; }

        internal IMMTParams Options { get; private set; }
        /// <summary>
        /// Virtual so TestModel can back it with its own field.
        /// </summary>
        internal virtual bool IsReady { get; set; }
        
        public Model(
            IntPtr  hWndParent,
            string regKeyPath,
            OBDAVIAFormat[] formats,
            string[] fieldNames,
            uint cRecords,
            object wdDocs,
            IMMTParams opts)
        {
            HandleParent = hWndParent;
            RegKeyPath = regKeyPath;
            Formats = formats;
            FieldNames = fieldNames;
            RecCount = cRecords;
            WordDocs = wdDocs;
            Options = opts;
            
            // Read once here, so later changes to opts are not seen through LangName or LogLevel.
            LangName = opts.LangName;
            LogLevel = opts.LogLevel;
            IsReady = false;
        }

        /// <summary>
        /// Reads settings from the current user's registry. OpenSubKey returns null for a missing
        /// key, so the GetValue calls below then throw NullReferenceException.
        /// </summary>
        protected Model()
        {
            // For tests
            RegKeyPath = @"Software\PelriRia Ltd\Mail Merge Toolkit";
            var wizardKey = Registry.CurrentUser.OpenSubKey(RegKeyPath);
            LangName = (string)wizardKey.GetValue("LangName", Params.LangNames[0]);
            // The (int) cast requires a DWORD value; a string value throws InvalidCastException. A
            // missing value yields 0.
            LogLevel = (OBDAVIALogLevel)(int)wizardKey.GetValue("LogLevel", 0);
            
            // Language and log level come from the parent key; formats and fields come from its
            // Word subkey.
            RegKeyPath += @"\Word";
            Formats = new OBDAVIAFormat[]
                        {
                            OBDAVIAFormat.HtmlFiltered,
                            OBDAVIAFormat.Text,
                            OBDAVIAFormat.AttachHtml,
                            OBDAVIAFormat.AttachRtf,
                            OBDAVIAFormat.Pdf4Print,
                            OBDAVIAFormat.Pdf4Screen,
                            OBDAVIAFormat.Docx
                        };

            // Each value's data becomes a field name, not the value's name, in the order
            // GetValueNames returns them; a non-string value fails the cast.
            var regKey = Registry.CurrentUser.OpenSubKey(RegKeyPath + @"\Fields");
            var lst = new List<string>(regKey.ValueCount);
            foreach (string valName in regKey.GetValueNames())
            {
                var val = (string)regKey.GetValue(valName);
                lst.Add(val);
            }
            FieldNames = lst.ToArray();
            // A fixed record count, since no caller supplies one on this path.
            RecCount = 10;
            IsReady = false;
        }
    }
    
    /// <summary>
    /// Uses the protected registry-reading constructor so a Model can be built without a COM
    /// caller.
    /// </summary>
    class TestModel : Model
    {
        bool _isReady = false;
        internal override bool IsReady { get { return _isReady; } set { _isReady = value; } }
        public TestModel() { }
    }

    static class Utils
    {
        public static void ReportError(Exception e, string capt)
        {
            // TargetSite is the method that threw; it may be null, in which case that part of the
            // message is empty.
            MessageBox.Show(string.Format("Message: \"{0}\"\nMethod: \"{1}\"", e.Message, e.TargetSite), capt, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Returns "" for a missing value and REG_SZ data unchanged. Any other kind is cast to
        /// byte[], so this expects REG_BINARY. Example: bytes EF BB BF 41 42 decode to "AB".
        /// </summary>
        public static string GetRegStringUtf8(this RegistryKey rk, string valName)
        {
            var val = rk.GetValue(valName);
            if (val == null)
                return "";
            if (rk.GetValueKind(valName) == RegistryValueKind.String)
                return (string)val;
            var buf = (byte[])val;
            if (buf.Length == 0)
                return "";
            var preamble = UTF8Encoding.UTF8.GetPreamble();
            // A REG_BINARY value may start with the UTF-8 byte order mark, which is skipped when
            // present. A buffer no longer than the preamble is decoded whole, so a value holding
            // just the three mark bytes comes back as that mark rather than as an empty string.
            if (preamble.Length < buf.Length && buf.Take(preamble.Length).SequenceEqual(preamble))
                return Encoding.UTF8.GetString(buf, preamble.Length, buf.Length - preamble.Length);
            return Encoding.UTF8.GetString(buf);
        }

        /// <summary>
        /// String data is parsed, so non-numeric text throws FormatException. DWORD data arrives as
        /// int, and a negative int (a DWORD above 0x7FFFFFFF) makes Convert.ToUInt32 throw
        /// OverflowException.
        /// </summary>
        public static uint GetRegUint(this RegistryKey rk, string valName, uint defVal = 0)
        {
            var val = rk.GetValue(valName);
            if (val == null)
                return defVal;
            if (rk.GetValueKind(valName) == RegistryValueKind.String)
                return Convert.ToUInt32((string)val);
            return Convert.ToUInt32((int)val);
        }

        public static ushort GetRegUshort(this RegistryKey rk, string valName, ushort defVal = 0)
        {
            var val = GetRegUint(rk, valName, defVal);
            // Keeps only the low 16 bits, so ToUInt16 cannot overflow. Example: 0x12345 becomes
            // 0x2345.
            return Convert.ToUInt16(val & 0xffff);
        }

        /// <summary>
        /// The match is exact and case-sensitive; any other text, including null, falls to English.
        /// </summary>
        public static CultureInfo GetCultureFromLang(string langName)
        {
            switch (langName)
            {
                case "Russian": return new CultureInfo("ru");
                case "German" : return new CultureInfo("de");
                default       : return new CultureInfo("en");
            }
        }
    }


    /// <summary>
    /// Keyed by each item's Index. This Add hides the base Add: it returns the set for chaining and
    /// skips an item whose Index is already present, so the first item with a key wins. Calls made
    /// through a base or interface reference still reach the base Add, which throws
    /// ArgumentException on a duplicate key.
    /// </summary>
    [ComVisible(false)]
    public class Set<TKey, TVal> : KeyedCollection<TKey, TVal> where TVal : IIndexable<TKey>
    {
        public Set(): base() { }
        public Set(IEqualityComparer<TKey> comparer) : base(comparer) { }
        public Set(IEqualityComparer<TKey> comparer, int dictCreationThreshold) : base(comparer, dictCreationThreshold) { }

        protected override TKey GetKeyForItem(TVal val) { return val.Index; }
        public Set<TKey, TVal> Add(TVal val)
        {
            if (!base.Contains(val.Index))
                base.Add(val);
            return this;
        }
    }

    /// <summary>
    /// Each item is its own key, so this behaves as an insertion-ordered set. Its Add skips
    /// duplicates in the same way as the keyed version.
    /// </summary>
    [ComVisible(false)]
    public class Set<TVal> : KeyedCollection<TVal, TVal>
    {
        public Set() : base() { }
        public Set(IEqualityComparer<TVal> comparer) : base(comparer) { }
        public Set(IEqualityComparer<TVal> comparer, int dictCreationThreshold) : base(comparer, dictCreationThreshold) { }

        protected override TVal GetKeyForItem(TVal val) { return val; }
        public Set<TVal> Add(TVal val)
        {
            if (!base.Contains(val))
                base.Add(val);
            return this;
        }
    }

    public static class IconExtensions
    {
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// WPF copies the bitmap into its own source, so the HBITMAP is deleted afterwards to avoid
        /// leaking a GDI object. SetLastError lets Win32Exception pick up the failure code if the
        /// delete fails.
        /// </summary>
        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            IntPtr handle = icon.ToBitmap().GetHbitmap();

            BitmapSource src = Imaging.CreateBitmapSourceFromHBitmap(
            handle, IntPtr.Zero, System.Windows.Int32Rect.Empty,
            BitmapSizeOptions.FromEmptyOptions());

            if (!DeleteObject(handle))
                throw new Win32Exception();

            return src;
        }
    }

    [ComVisible(false)]
    public class FireEventsImpl
    {
        public delegate void BeforeSaveHandler(IntPtr hDlg, IMMTParams results, out OBDAVIAOptionsCategory notPassedCtg);
        public delegate void ErrorHandler(string msg, string src, string trace);
        public delegate void LoadedHandler(IntPtr hDlg);
        public delegate void SaveHandler(IMMTParams results);
        public delegate void WriteLogHandler(string line);

        /// <summary>
        /// These events are private, so the Fire_ methods are the only places they are raised, and
        /// each checks for subscribers first.
        /// </summary>
        private event ErrorHandler Error;
        private event WriteLogHandler WriteLog;
        private event SaveHandler Save;
        private event BeforeSaveHandler BeforeSave;
        private event WriteLogHandler RemoveAttach;
        private event LoadedHandler Loaded;

        protected OBDAVIALogLevel m_logLevel;
        /// <summary>
        /// A failure inside an Error handler goes to a message box rather than back through Error,
        /// since raising Error again could recurse.
        /// </summary>
        protected void Fire_Error(string message, string source, string trace)
        {
            try
            {
                if (Error != null)
                    Error(message, source, trace);
            }
            catch (Exception e)
            {
                Utils.ReportError(e, "Error");
            }
        }

        protected void Fire_Error(Exception e)
        {
            if (e == null)
                return;
            Fire_Error(e.Message, e.GetType().ToString(), e.StackTrace);
        }

        protected void Fire_WriteLog(OBDAVIALogLevel logLevel, string line)
        {
            try
            {
                // A line is written only when its level is at or below m_logLevel. Example: with
                // m_logLevel 1, a level-2 line is dropped and a level-1 line is written.
                if (WriteLog == null || m_logLevel < logLevel)
                    return;
                WriteLog(line);
            }
            catch (Exception e) { Fire_Error(e); }
        }

        protected void Fire_Save(IMMTParams results)
        {
            try
            {
                if (Save != null)
                    Save(results);
            }
            catch (Exception e) { Fire_Error(e); }
        }

        /// <summary>
        /// The handler reports, through its out value, a category that did not pass. The result is
        /// None when there is no subscriber, and it keeps its last value if the handler throws; the
        /// exception itself is reported through Error.
        /// </summary>
        protected OBDAVIAOptionsCategory Fire_BeforeSave(Window dlg, IMMTParams results)
        {
            var ctg = OBDAVIAOptionsCategory.None;
            try
            {
                if (BeforeSave == null)
                    return OBDAVIAOptionsCategory.None;
                // Handlers receive the native window handle, not the WPF object, because they sit
                // on the COM side.
                var helper = new WindowInteropHelper(dlg);
                BeforeSave(helper.Handle, results, out ctg);
            }
            catch (Exception e) { Fire_Error(e); }
            return ctg;
        }

        protected void Fire_RemoveAttach(string attPath)
        {
            try
            {
                if (RemoveAttach != null)
                    RemoveAttach(attPath);
            }
            catch (Exception e)
            {
                Fire_Error(e);
            }
        }

        /// <summary>
        /// Passes the native handle of the loaded window to subscribers, in the same way as
        /// BeforeSave.
        /// </summary>
        protected void Fire_Loaded(Window dlg)
        {
            try
            {
                if (Loaded == null)
                    return;
                var helper = new WindowInteropHelper(dlg);
                Loaded(helper.Handle);
            }
            catch (Exception e) { Fire_Error(e); }
        }
    }

    #region ComVisible MailMergeWizard class
    /// <summary>
    /// The fixed Guid and ProgId let COM clients create this class. ClassInterfaceType.None exposes
    /// only IMMTWizard, and the events are sourced through _IMMTWizardEvents.
    /// </summary>
    [ComVisible(true), ProgId("OBDAVIAWizard.MailMergeWizard")]
    [ComDefaultInterface(typeof(IMMTWizard))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(_IMMTWizardEvents))]
    [Guid("7747F9E6-AE54-455D-B193-ADC1C0103FCC")]
    public class MailMergeWizard : FireEventsImpl, IMMTWizard
    {
        #region IMMTWizard implementation
        public bool Show(
            IntPtr hWndParent,
            string regKeyPath,
            OBDAVIAFormat[] formats,
            string[] fieldNames,
            uint cRecords,
            object wdDocs,
            IMMTParams opts,
            OBDAVIADialogType dlgType)
        {
            var model = new Model(hWndParent, regKeyPath, formats, fieldNames, cRecords, wdDocs, opts);
            // Any dialog type other than Wizard gets the property sheet. Both windows receive the
            // same model and this object's Fire_ methods as callbacks, so they report through this
            // object's events.
            Window dlg = dlgType != OBDAVIADialogType.Wizard ?
                (Window)new PropSheetDlg(model, false, Fire_Loaded, Fire_Error, Fire_BeforeSave, Fire_RemoveAttach) :
                (Window)new WizardDlg(model, false, Fire_Loaded, Fire_Error, Fire_BeforeSave, Fire_RemoveAttach);
            // Blocks until the window closes; Results is read only after that and only when
            // IsReady is set.
            dlg.ShowDialog();
            if (model.IsReady)
                Fire_Save(((IMMTDialog)dlg).Results);
            // The return value tells the caller whether Save was raised.
            return model.IsReady;
        }

        public void AddPasswordsToPdf(string pdfPath, string userPwd, string ownerPwd, OBDAVIAPdfPermissionFlags perms)
        {
            // The file is opened, encrypted and written back to the same path.
            var pdfEncrypt = PdfReader.Open(pdfPath);
            var security = pdfEncrypt.SecuritySettings;
            security.UserPassword = userPwd;
            security.OwnerPassword = ownerPwd;
            // Each permission is set explicitly from its flag, so any bit absent from perms is
            // turned off, not left as it was in the file. PDFsharp 6 has no setting for
            // AccessibilityExtractContent: that permission always stays granted.
            security.PermitAnnotations = perms.HasFlag(OBDAVIAPdfPermissionFlags.Annotations);
            security.PermitAssembleDocument = perms.HasFlag(OBDAVIAPdfPermissionFlags.AssembleDocument);
            security.PermitExtractContent = perms.HasFlag(OBDAVIAPdfPermissionFlags.ExtractContent);
            security.PermitFormsFill = perms.HasFlag(OBDAVIAPdfPermissionFlags.FormsFill);
            security.PermitFullQualityPrint = perms.HasFlag(OBDAVIAPdfPermissionFlags.FullQualityPrint);
            security.PermitModifyDocument = perms.HasFlag(OBDAVIAPdfPermissionFlags.ModifyDocument);
            security.PermitPrint = perms.HasFlag(OBDAVIAPdfPermissionFlags.Print);
            pdfEncrypt.Save(pdfPath);
        }

        public OBDAVIAPwdLimitError CheckPassword(string pwd)
        {
            // Passes pwd as both arguments and returns only the first item of the result.
            return InputPwdDlg.GetLimitErrorInfo(pwd, pwd).Item1;
        }

        public string InputPassword(IntPtr hWndParent, string langName, string pwd)
        {
            // Sets the shared localization instance before the dialog is built, so its text uses
            // the requested language. That setting stays in effect for later dialogs.
            LocalizationManager.Instance.LocalizationProvider = new ResxLocalizationProvider();
            LocalizationManager.Instance.CurrentCulture = Utils.GetCultureFromLang(langName);
            return InputPwdDlg.Do(hWndParent, pwd);
        }
        #endregion
    }
    #endregion

}
