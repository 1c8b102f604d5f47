using System;
using System.Windows;
using System.Windows.Interop;

namespace QualeVex.Core.Views
{
    /// <summary>
    /// The views run inside an Office host that has no WPF Application of its own. One is made on
    /// first use, so that Application.Current, pack URIs and application resources exist, and each
    /// dialog is owned by the host's main window.
    /// </summary>
    public static class HostedApplication
    {
        public static void EnsureApplicationResources()
        {
            if (Application.Current == null)
            {
                // The host owns the process, so the application never shuts it down.
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            }
        }

        public static T CreateChildWindow<T>(Func<T> createWindow) where T : Window
        {
            if (createWindow == null)
                throw new ArgumentNullException(nameof(createWindow));
            EnsureApplicationResources();
            var window = createWindow();
            var owner = Win32Window.OfCurrentProcess();
            if (owner.Handle != IntPtr.Zero)
            {
                new WindowInteropHelper(window).Owner = owner.Handle;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            return window;
        }
    }
}
