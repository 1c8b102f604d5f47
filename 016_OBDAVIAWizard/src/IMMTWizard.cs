/*
 * Declares the wizard's dual COM entry point: Show opens a dialog of the given OBDAVIADialogType
 * over a parent window, taking the formats to offer, field names, a record count, a late-bound
 * document object and an IMMTParams object. The other three methods handle PDF passwords without
 * that object.
 */
using System;


namespace OBDAVIAWizard
{
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.Guid("D8822770-767E-4FB0-99F1-86971AC658BD")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IMMTWizard
    {
        [System.Runtime.InteropServices.DispId(1)]
        bool Show(
            IntPtr hWndParent,
            string regKeyPath,
            OBDAVIAWizard.OBDAVIAFormat[] formats,
            string[] fieldNames,
            uint cRecords,
            [System.Runtime.InteropServices.In]
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            object wdDocs,
            OBDAVIAWizard.IMMTParams opts,
            OBDAVIAWizard.OBDAVIADialogType dlgType
        );

        /// <summary>
        /// perms is a bit set of OBDAVIAPdfPermissionFlags, so None (0) grants nothing and All
        /// (255) grants every listed permission.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        void AddPasswordsToPdf(
            string pdfPath,
            string userPassword,
            string ownerPassword,
            OBDAVIAWizard.OBDAVIAPdfPermissionFlags perms
        );

        /// <summary>
        /// Validates a single password and returns OBDAVIAPdfPermissionFlags-independent limit codes
        /// such as Empty or TooShort.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        OBDAVIAWizard.OBDAVIAPwdLimitError CheckPassword(
            string pwd
        );

        [System.Runtime.InteropServices.DispId(4)]
        string InputPassword(
            IntPtr hWndParent,
            string langName,
            string pwd
        );
    }

}
