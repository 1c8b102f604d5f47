using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace QualeVex.Core.Views
{
    /// <summary>
    /// A native window handle, by default the host process's main window.
    /// </summary>
    public sealed class Win32Window : System.Windows.Forms.IWin32Window
    {
        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public static Win32Window OfCurrentProcess()
        {
            using (var process = Process.GetCurrentProcess())
            {
                return new Win32Window(process.MainWindowHandle);
            }
        }

        /// <summary>
        /// Enables or disables mouse and keyboard input to the window; a zero handle is ignored.
        /// </summary>
        public void Enable(bool enable)
        {
            if (Handle != IntPtr.Zero)
                EnableWindow(Handle, enable);
        }

        public void SetForeground()
        {
            if (Handle != IntPtr.Zero)
                SetForegroundWindow(Handle);
        }

        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
