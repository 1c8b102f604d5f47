/*
 * Drives a COM shell progress dialog for one operation and passes the user's cancel request into a
 * CancellationTokenSource. Every call into the dialog goes through BeginInvokeOnWindowThread. That
 * method runs the call inline on the thread that built the context, and otherwise queues it to
 * that thread's dispatcher. Progress reports, a one-second polling timer and the close request all
 * funnel through it. Closing stops the timer, releases the COM object and nulls it, so later
 * queued work finds nothing to act on.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

namespace QualeVex.Core.Views.ProgressDialog.Windows
{
    internal class ProgressDialogContext
    {
        /// <summary>
        /// Serialises the scheduling of dialog calls that come from the progress callback, the
        /// timer thread and the closer.
        /// </summary>
        private readonly object _lock = new();

        internal ProgressDialogContext(ProgressDialogOptions options,
            CancellationTokenSource cts)
        {
            Options = options ?? throw new ArgumentNullException(nameof(options));
            CancellationTokenSource = cts;
            // CurrentDispatcher binds the context to the constructing thread, creating a
            // dispatcher for that thread if it has none.
            Dispatcher = Dispatcher.CurrentDispatcher;
            ProcessWindow = Win32Window.OfCurrentProcess();
            // Progress<T> captures the synchronization context that is current at construction and
            // posts HandleProgress there.
            Progress = new Progress<ProgressMessage>(HandleProgress);

            ProgressDialog = (Interop.IProgressDialog)new Interop.ProgressDialog();
            ProgressDialog.SetCancelMsg("Please wait while the operation is cancelled ...", null);
            ProgressDialog.SetTitle(options.WindowTitle);
            ProgressDialog.SetLine(1, options.Headline, false, IntPtr.Zero);
            ProgressDialog.SetLine(2, "Please wait while the operation is started ...", false, IntPtr.Zero);
            // The bar starts at 0 of 100 until the first report with a positive total.
            ProgressDialog.SetProgress(0, 100);
        }

        public IProgress<ProgressMessage> Progress { get; }

        private ProgressDialogOptions Options { get; }

        private CancellationTokenSource CancellationTokenSource { get; }

        private Dispatcher Dispatcher { get; }

        private Win32Window ProcessWindow { get; }

        private Interop.IProgressDialog? ProgressDialog { get; set; }

        private Timer? CancellationCheckTimer { get; set; }

        public void ShowDialog()
        {
            BeginInvokeOnWindowThread(ShowDialogCore);
        }

        private void ShowDialogCore()
        {
            var flags = Interop.PROGDLG.NoMinimize;
            if (Options.MarqueeProgress)
                flags |= Interop.PROGDLG.MarqueeProgress;
            // A null source means the operation is not cancellable, so the dialog is shown without
            // a Cancel button.
            if (CancellationTokenSource == null)
                flags |= Interop.PROGDLG.NoCancel;
            ProgressDialog?.StartProgressDialog(ProcessWindow.Handle, null, flags, IntPtr.Zero);
            // Polling begins only after the dialog is up, and the first check fires one second
            // later.
            StartCancellationCheckTimer();
        }

        private void HandleProgress(ProgressMessage message)
        {
            lock (_lock)
            {
                BeginInvokeOnWindowThread(() => HandleProgressCore(message));
            }
        }

        private void HandleProgressCore(ProgressMessage message)
        {
            CheckCancellationCore();
            if (message?.Total > 0)
                ProgressDialog?.SetProgress(message.Completed, message.Total);
            if (message?.Headline != null)
                ProgressDialog?.SetLine(1, message.Headline.Text, message.Headline.CompactPath, IntPtr.Zero);
            if (message?.FirstLine != null)
                ProgressDialog?.SetLine(2, message.FirstLine.Text, message.FirstLine.CompactPath, IntPtr.Zero);
            if (message?.SecondLine != null)
                ProgressDialog?.SetLine(3, message.SecondLine.Text, message.SecondLine.CompactPath, IntPtr.Zero);
        }

        public void CloseDialog()
        {
            lock (_lock)
            {
                BeginInvokeOnWindowThread(CloseDialogCore);
            }
        }

        private void CloseDialogCore()
        {
            if (ProgressDialog == null)
                return;
            try
            {
                // The window handle is read before the dialog is stopped. The window is then
                // hidden with ShowWindowAsync and command 0, which is SW_HIDE.
                var handle = GetWindowHandle();
                ProgressDialog.StopProgressDialog();
                HideWindow(handle);
            }
            finally
            {
                // Runs even if stopping throws. Once ProgressDialog is null, later progress
                // reports, timer checks and a second close all do nothing.
                StopCancellationCheckTimer();
                Marshal.ReleaseComObject(ProgressDialog);
                ProgressDialog = null;
            }
        }

        private IntPtr GetWindowHandle()
        {
            try
            {
                ((Interop.IOleWindow)ProgressDialog).GetWindow(out var handle);
                return handle;
            }
            catch (Exception)
            {
                // Any failure yields a zero handle, and HideWindow skips a zero handle.
                return IntPtr.Zero;
            }
        }

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        private static void HideWindow(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return;
            ShowWindowAsync(handle, 0);
        }

        private void StartCancellationCheckTimer()
        {
            if (CancellationCheckTimer != null)
                StopCancellationCheckTimer();
            // Due time and period are both 1000 ms. Callbacks arrive on a thread-pool thread and
            // are marshalled to the dialog's thread.
            CancellationCheckTimer = new Timer(CheckCancellation, null, 1000, 1000);
        }

        private void StopCancellationCheckTimer()
        {
            if (CancellationCheckTimer == null)
                return;
            CancellationCheckTimer.Dispose();
            CancellationCheckTimer = null;
        }

        private void CheckCancellation(object? state)
        {
            lock (_lock)
            {
                BeginInvokeOnWindowThread(CheckCancellationCore);
            }
        }

        private void CheckCancellationCore()
        {
            if (ProgressDialog != null && ProgressDialog.HasUserCancelled())
                CancellationTokenSource?.Cancel();
        }

        private void BeginInvokeOnWindowThread(Action? action)
        {
            if (action == null)
                return;
            if (Dispatcher != null)
            {
                if (Dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    Dispatcher.BeginInvoke(action);
                }
            }
            else
            {
                action();
            }
        }
    }
}
