/*
 * Defines the COM-visible enums and the one struct that the interfaces use for output formats,
 * option pages, record ranges, log levels, code types, dialog styles, PDF permissions and password
 * checks. Each type carries a fixed Guid as its identity in the type library. Several enums end in
 * a Count member equal to the number of real values before it. The PDF permission flags come from
 * bit positions in OBDAVIAPdfPermissionEnum, so those two enums must change together.
 */
using System;

namespace OBDAVIAWizard
{
    [System.Runtime.InteropServices.Guid("79792ACF-1C4D-426B-8B9D-7AD21E5E50F6")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIAFormat
    {
        None = -1,
        Html = 0,
        /// <summary>
        /// Written as 0 + n so each value is its index; Count (11) is the number of real formats,
        /// Html (0) through Docx (10).
        /// </summary>
        HtmlFiltered = 0 + 1,
        Text = 0 + 2,
        Rtf = 0 + 3,
        Gif = 0 + 4,
        Jpeg = 0 + 5,
        AttachHtml = 0 + 6,
        AttachRtf = 0 + 7,
        Pdf4Print = 0 + 8,
        Pdf4Screen = 0 + 9,
        Docx = 0 + 10,
        Count = 0 + 11
    }

    [System.Runtime.InteropServices.Guid("CECEF41D-D4F1-4000-9076-EA4A091AE639")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public struct OBDAVIAFormatInfo
    {
        public OBDAVIAWizard.OBDAVIAFormat Format;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string Name;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string Info;
        public bool IsAttachable;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string Extension;
        public bool CanUseAttachedDocAsMsgText;
        public bool IsProtectable;
        public bool HasPdfPermissions;
    }

    [System.Runtime.InteropServices.Guid("29B77EEE-3AE8-4CAE-8D2A-277C618852E6")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIAOptionsCategory
    {
        /// <summary>
        /// Count (3) equals the number of pages, Message through Sending (0 to 2).
        /// </summary>
        None = -1,
        Message = 0,
        Format = 0 + 1,
        Sending = 0 + 2,
        Count = 0 + 3
    }

    [System.Runtime.InteropServices.Guid("B0B5F5D8-511E-4DFE-909B-7D762C0A4EBB")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIARange
    {
        /// <summary>
        /// Unlike OBDAVIAFormat, None is 0 here, so a default-initialized OBDAVIARange is None.
        /// </summary>
        None = 0,
        All,
        Current,
        Custom,
        Count = 0+3
    }

    [System.Runtime.InteropServices.Guid("E3EEEEA1-AD67-4A53-8314-4B2814486A49")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIALogLevel
    {
        None = 0,
        Error,
        Info,
        Full,
    }

    [System.Runtime.InteropServices.Guid("CECEBCBA-089B-4F56-A2E4-20738B0A1BB2")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIACodeType
    {
        None = 0,
        Regular = 1,
        Advanced = 2,
    }

    [System.Runtime.InteropServices.Guid("DDEA8026-8045-470D-BC55-D1058FE06684")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIADialogType
    {
        /// <summary>
        /// Selects the dialog style that IMMTWizard.Show receives as dlgType.
        /// </summary>
        PropSheet = 0,
        Wizard = 1,
    }

    [System.Runtime.InteropServices.Guid("AF003697-C8FE-41E4-A598-81E169B51EFB")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIAPdfPermissionEnum
    {
        /// <summary>
        /// Each value is a bit position for OBDAVIAPdfPermissionFlags; new permissions go before Count.
        /// </summary>
        Print = 0,
        ModifyDocument,
        ExtractContent,
        Annotations,
        FormsFill,
        AccessibilityExtractContent,
        AssembleDocument,
        FullQualityPrint,
        Count

    }

    [System.Runtime.InteropServices.Guid("ACBE797B-7013-4359-9C32-1F0FF68E3DF5")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIAPdfPermissionFlags
    {
        /// <summary>
        /// Each flag is 1 shifted left by its bit position, so FormsFill is 1 &lt;&lt; 4 = 16, and
        /// Print | ExtractContent is 1 | 4 = 5.
        /// </summary>
        None = 0,
        Print = 1 << (int)OBDAVIAPdfPermissionEnum.Print,
        ModifyDocument = 1 << (int)OBDAVIAPdfPermissionEnum.ModifyDocument,
        ExtractContent = 1 << (int)OBDAVIAPdfPermissionEnum.ExtractContent,
        Annotations = 1 << (int)OBDAVIAPdfPermissionEnum.Annotations,
        FormsFill = 1 << (int)OBDAVIAPdfPermissionEnum.FormsFill,
        AccessibilityExtractContent = 1 << (int)OBDAVIAPdfPermissionEnum.AccessibilityExtractContent,
        AssembleDocument = 1 << (int)OBDAVIAPdfPermissionEnum.AssembleDocument,
        FullQualityPrint = 1 << (int)OBDAVIAPdfPermissionEnum.FullQualityPrint,
        /// <summary>
        /// All sets every bit below Count: with Count at 8 it is (1 &lt;&lt; 8) - 1 = 255, covering
        /// Print (1) through FullQualityPrint (128), and a permission added before Count widens it
        /// with no other change.
        /// </summary>
        All = (1 << (int)OBDAVIAPdfPermissionEnum.Count) - 1
    }

    [System.Runtime.InteropServices.Guid("DCCBBD1E-6DB5-475D-9DE5-88015A8AF4F7")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum OBDAVIAPwdLimitError
    {
        /// <summary>
        /// OK is 0, so any nonzero result from CheckPassword is a limit error.
        /// </summary>
        OK = 0,
		Empty,
        TooShort,
        TooLong,
        Unequal,
        BadChar,
    }


}
