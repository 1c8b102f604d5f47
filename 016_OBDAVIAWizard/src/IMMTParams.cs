/*
 * Declares, as a dual COM interface, the settings of a merge run that VBA code reads by DispId,
 * together with callback methods for work across module boundaries. Most members are read-only
 * properties; WarnAttachs, LangName and LogLevel also accept writes. The On* methods and
 * GetCodeTypeAdvanced return results through return values and through ref or out parameters.
 * IMMTWizard.Show takes an instance of this interface, and _IMMTWizardEvents passes one back in
 * BeforeSave and Save. IMMTParamsOut in the view model is the write-only counterpart for most of
 * the same settings.
 */
using System;

namespace OBDAVIAWizard
{
    /// <summary>
    /// InterfaceIsDual lets a caller bind early through the vtable or late through IDispatch by
    /// DispId, and VBA late binding depends on the numbers below, so changing a DispId or the Guid
    /// breaks clients already built against them.
    /// </summary>
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.Guid("FEEE68D0-A046-4577-B0D9-9F6CF3DB6680")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IMMTParams
    {
        //Access from VBA
        [System.Runtime.InteropServices.DispId(1)]
        string DocFullName { get; }
        [System.Runtime.InteropServices.DispId(2)]
        string To { get; }
        [System.Runtime.InteropServices.DispId(3)]
        string Cc { get; }
        [System.Runtime.InteropServices.DispId(4)]
        string Bcc { get; }
        [System.Runtime.InteropServices.DispId(5)]
        string Subject { get; }
        /// <summary>
        /// A string array in a COM interface marshals by default as a SAFEARRAY of BSTR, the form
        /// VBA arrays of strings use.
        /// </summary>
        [System.Runtime.InteropServices.DispId(6)]
        string[] Attachments { get; }
        [System.Runtime.InteropServices.DispId(7)]
        bool WarnEmptyTo { get; }
        [System.Runtime.InteropServices.DispId(8)]
        bool WarnAttachs { get; set; }

        /// <summary>
        /// Takes OBDAVIAFormat.None (-1) when no format applies, so clients check it before using it as
        /// an index.
        /// </summary>
        [System.Runtime.InteropServices.DispId(9)]
        OBDAVIAWizard.OBDAVIAFormat Format { get; }
        [System.Runtime.InteropServices.DispId(10)]
        string SaveToPath { get; }

        [System.Runtime.InteropServices.DispId(11)]
        OBDAVIAWizard.OBDAVIARange Range { get; }
        /// <summary>
        /// Record numbers; a range from RecFirst to RecLast is only meaningful when Range is
        /// OBDAVIARange.Custom.
        /// </summary>
        [System.Runtime.InteropServices.DispId(12)]
        uint RecFirst { get; }
        [System.Runtime.InteropServices.DispId(13)]
        uint RecLast { get; }
        [System.Runtime.InteropServices.DispId(14)]
        string SaveToNameTemplate { get; }
        [System.Runtime.InteropServices.DispId(15)]
        string SaveToDateTimeFmt { get; }
        /// <summary>
        /// UInt16, so the delay can range from 0 to 65535 minutes.
        /// </summary>
        [System.Runtime.InteropServices.DispId(16)]
        UInt16 SendingDelayMinutes { get; }

        [System.Runtime.InteropServices.DispId(17)]
        bool GATrackingEnabled { get; }
        [System.Runtime.InteropServices.DispId(18)]
        string GATrackingID { get; }
        [System.Runtime.InteropServices.DispId(19)]
        string GATrackingCN { get; }
        [System.Runtime.InteropServices.DispId(20)]
        bool GATrackingCNFromSubj { get; }

        [System.Runtime.InteropServices.DispId(21)]
        bool EnableProfileSelection { get ; }
        [System.Runtime.InteropServices.DispId(22)]
        bool UseDefAccount { get ; }

        /// <summary>
        /// ExclusionsPath, ExclusionsSheet and ExclusionsRange are the same three values
        /// OnExclusionList takes by ref, and IMMTParamsOut sets all three in one call through
        /// SetExclusionsData.
        /// </summary>
        [System.Runtime.InteropServices.DispId(23)]
        string ExclusionsPath { get; }
       [System.Runtime.InteropServices.DispId(24)]
        string ExclusionsSheet { get; }
        [System.Runtime.InteropServices.DispId(25)]
        string ExclusionsRange { get; }
        [System.Runtime.InteropServices.DispId(26)]
        string[] ExclusionList { get; }

        [System.Runtime.InteropServices.DispId(27)]
        string DetailReportTitle { get; }
        [System.Runtime.InteropServices.DispId(28)]
        string DetailReportFile { get; }

        [System.Runtime.InteropServices.DispId(29)]
        bool CollapseEmptyParagraphs { get; }
        [System.Runtime.InteropServices.DispId(30)]
        string AttachNameFromField { get; }

        /// <summary>
        /// Raw template bytes; OnEditBody takes a template of the same type by ref, marshalled as a
        /// SAFEARRAY of VT_UI1, so the callee can hand back a replacement.
        /// </summary>
        [System.Runtime.InteropServices.DispId(31)]
        byte[] RtfBodyTpl { get; }

        [System.Runtime.InteropServices.DispId(32)]
        int OfficeVersion { get; }

        //Inter-module communication
        [System.Runtime.InteropServices.DispId(33)]
        string OnEditBody(
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.SafeArray,
                SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)]
                string[] fieldNames,
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.IDispatch)]
                object wdDocs,
             [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.SafeArray,
                SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_UI1)]
                ref byte[] rtfBodyTpl);

        [System.Runtime.InteropServices.DispId(34)]
        string OnBrowse4SaveToPath(string initFolder, string curFolder, OBDAVIAWizard.OBDAVIAFormat fmt);
        /// <summary>
        /// Path, sheet and range are passed by ref so the callee can replace them, and the
        /// recipients come back through the out array; a managed implementation must assign
        /// exclRecips on every return path, even when it returns false.
        /// </summary>
        [System.Runtime.InteropServices.DispId(35)]
        bool OnExclusionList(ref string exclPath, ref string exclSheet, ref string exclRange, out string[] exclRecips);
        [System.Runtime.InteropServices.DispId(36)]
        void OnHelp(string category);

        /// <summary>
        /// LangName and LogLevel are writable here but have no setter in IMMTParamsOut.
        /// </summary>
        [System.Runtime.InteropServices.DispId(37)]
        string LangName { get; set; }
        [System.Runtime.InteropServices.DispId(38)]
        OBDAVIAWizard.OBDAVIALogLevel LogLevel { get; set; }

        [System.Runtime.InteropServices.DispId(39)]
        bool DisableNews { get; }
        [System.Runtime.InteropServices.DispId(40)]
        OBDAVIAWizard.OBDAVIACodeType CodeType { get; }
        [System.Runtime.InteropServices.DispId(41)]
        string CodeText { get; }
        [System.Runtime.InteropServices.DispId(42)]
        string VersionText { get; }

        [System.Runtime.InteropServices.DispId(43)]
        void OnOpenLogFile();
        [System.Runtime.InteropServices.DispId(44)]
        void OnBrowseLogs();
        [System.Runtime.InteropServices.DispId(45)]
        void OnSendLogs();
        [System.Runtime.InteropServices.DispId(46)]
        bool OnEnterCode();
        /// <summary>
        /// The code type comes back through an out parameter next to the bool result, so a managed
        /// implementation must assign codeType even when it returns false.
        /// </summary>
        [System.Runtime.InteropServices.DispId(47)]
        bool GetCodeTypeAdvanced(out OBDAVIAWizard.OBDAVIACodeType codeType);

        /// <summary>
        /// The owner window travels as a raw IntPtr, the same way Show takes hWndParent and the
        /// events pass hDlg.
        /// </summary>
        [System.Runtime.InteropServices.DispId(48)]
        void OnShowProLimitedInfo(IntPtr owner);

        /// <summary>
        /// Returns an OBDAVIAFormatInfo struct by value, so the caller gets its own copy of the
        /// format's name, extension and capability flags.
        /// </summary>
        [System.Runtime.InteropServices.DispId(49)]
        OBDAVIAWizard.OBDAVIAFormatInfo GetFormatInfo(OBDAVIAWizard.OBDAVIAFormat format);

        //V2.0 New
        [System.Runtime.InteropServices.DispId(50)]
        bool UseOptionsLater { get; }
        /// <summary>
        /// Meaningful only for formats whose OBDAVIAFormatInfo has CanUseAttachedDocAsMsgText set.
        /// </summary>
        [System.Runtime.InteropServices.DispId(51)]
        bool UseAttachedDocAsMsgText { get; }
        /// <summary>
        /// Two parallel pairs, a field name and a fixed password each for the user and the owner
        /// password, matching the two passwords IMMTWizard.AddPasswordsToPdf takes.
        /// </summary>
        [System.Runtime.InteropServices.DispId(52)]
        string AttachedDocPwdField { get; }
        [System.Runtime.InteropServices.DispId(53)]
        string AttachedDocPassword { get; }
        [System.Runtime.InteropServices.DispId(54)]
        string AttachedDocOwnerPwdField { get; }
        [System.Runtime.InteropServices.DispId(55)]
        string AttachedDocOwnerPassword { get; }
        /// <summary>
        /// A bit set, so several permissions combine with the | operator, for example Print |
        /// FormsFill = 1 | 16 = 17; AddPasswordsToPdf takes the same type.
        /// </summary>
        [System.Runtime.InteropServices.DispId(56)]
        OBDAVIAWizard.OBDAVIAPdfPermissionFlags PdfPermissions { get; }
    }
}
