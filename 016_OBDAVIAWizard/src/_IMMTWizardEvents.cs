/*
 * Declares the outgoing COM event interface as dispatch-only, so handlers are reached through
 * IDispatch by the DispIds below. The events report errors and log lines, hand an IMMTParams to
 * BeforeSave and Save, and announce an attachment removal and the loading of a dialog window.
 */
using System;


namespace OBDAVIAWizard
{
    [System.Runtime.InteropServices.Guid("77ECF01A-E31F-4A19-A974-F4FDB608C43E")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface _IMMTWizardEvents
    {
        /// <summary>
        /// PreserveSig keeps each event signature as declared rather than rewriting it to the
        /// HRESULT-returning form.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void Error(String msg, String src, String trace);

        [System.Runtime.InteropServices.DispId(2)]
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void WriteLog(String line);

        [System.Runtime.InteropServices.DispId(3)]
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void Save(OBDAVIAWizard.IMMTParams results);

        /// <summary>
        /// The handler reports through notPassedCtg an OBDAVIAOptionsCategory value, whose None
        /// (-1) lies outside the real pages Message through Sending (0 to 2).
        /// </summary>
        [System.Runtime.InteropServices.DispId(4)]
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void BeforeSave(IntPtr hDlg, OBDAVIAWizard.IMMTParams results, out OBDAVIAOptionsCategory notPassedCtg);

        [System.Runtime.InteropServices.DispId(5)]
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void RemoveAttach(String attPath);

        [System.Runtime.InteropServices.DispId(6)]
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        void Loaded(IntPtr hDlg);
    }

}
