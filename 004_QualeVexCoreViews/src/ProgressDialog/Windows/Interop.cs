using System;
using System.Runtime.InteropServices;

// The Windows shell's progress dialog (shlobj.h), as WindowsProgressDialogService drives it.
namespace QualeVex.Core.Views.ProgressDialog.Windows.Interop
{
    [Flags]
    internal enum PROGDLG : uint
    {
        Normal = 0x0,
        Modal = 0x1,
        AutoTime = 0x2,
        NoTime = 0x4,
        NoMinimize = 0x8,
        NoProgressBar = 0x10,
        MarqueeProgress = 0x20,
        NoCancel = 0x40,
    }

    [ComImport]
    [Guid("EBBC7C04-315E-11d2-B62F-006097DF5BD4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IProgressDialog
    {
        void StartProgressDialog(IntPtr hwndParent, [MarshalAs(UnmanagedType.IUnknown)] object punkEnableModless,
            PROGDLG dwFlags, IntPtr pvResevered);

        void StopProgressDialog();

        void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string pwzTitle);

        void SetAnimation(IntPtr hInstAnimation, ushort idAnimation);

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Bool)]
        bool HasUserCancelled();

        // DWORD values; the callers count in int.
        void SetProgress(int dwCompleted, int dwTotal);

        void SetProgress64(ulong ullCompleted, ulong ullTotal);

        void SetLine(uint dwLineNum, [MarshalAs(UnmanagedType.LPWStr)] string pwzString,
            [MarshalAs(UnmanagedType.Bool)] bool fCompactPath, IntPtr pvResevered);

        void SetCancelMsg([MarshalAs(UnmanagedType.LPWStr)] string pwzCancelMsg, [MarshalAs(UnmanagedType.IUnknown)] object pvResevered);

        void Timer(uint dwTimerAction, IntPtr pvResevered);
    }

    [ComImport]
    [Guid("00000114-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleWindow
    {
        void GetWindow(out IntPtr phwnd);

        void ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
    }

    /// <summary>
    /// CLSID_ProgressDialog: the shell's implementation of IProgressDialog.
    /// </summary>
    [ComImport]
    [Guid("F8383852-FCD3-11d1-A6B9-006097DF5BD4")]
    internal class ProgressDialog
    {
    }
}
