/*
 * Runs a caller's operation behind a Windows progress dialog while the process window is disabled.
 * Every public overload checks its arguments and adapts the delegate to one shape that takes a
 * cancellation token and a progress sink. Overloads whose delegate takes no token pass
 * isCancellable false, so no token source is made and the dialog has no Cancel button. Synchronous
 * overloads start the work as a task and wait on it, while asynchronous ones await the delegate
 * directly. Both kinds end in the same setup and cleanup sequence.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QualeVex.Core.Windows;

namespace QualeVex.Core.Views.ProgressDialog.Windows
{
    internal class WindowsProgressDialogService : IProgressDialogService
    {
        public void Execute(Action action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            // The delegate ignores both the token, which is None here, and the progress sink.
            ExecuteInternal((_, _) => action(), options, isCancellable: false);
        }

        public void Execute(Action<CancellationToken> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            // Cancellable: the token is cancelled once the user presses Cancel in the dialog, and
            // the action must observe it.
            ExecuteInternal((t, _) => action(t), options);
        }

        public void Execute(Action<IProgress<ProgressMessage>> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            ExecuteInternal((_, p) => action(p), options, isCancellable: false);
        }

        public void Execute(Action<CancellationToken, IProgress<ProgressMessage>> action, ProgressDialogOptions options,
            TaskScheduler? taskScheduler = null)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            // Only this synchronous overload lets the caller choose the scheduler the action runs
            // on.
            ExecuteInternal(action, options, taskScheduler: taskScheduler);
        }

        public async Task ExecuteAsync(Func<Task> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            await ExecuteInternalAsync((_, _) => action(), options, isCancellable: false);
        }

        public async Task ExecuteAsync(Func<CancellationToken, Task> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            await ExecuteInternalAsync((t, _) => action(t), options);
        }

        public async Task ExecuteAsync(Func<IProgress<ProgressMessage>, Task> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            await ExecuteInternalAsync((_, p) => action(p), options, isCancellable: false);
        }

        public async Task ExecuteAsync(Func<CancellationToken, IProgress<ProgressMessage>, Task> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            await ExecuteInternalAsync(action, options);
        }

        public async Task<T> ExecuteAsync<T>(Func<Task<T>> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            // The generic overloads follow the same mapping but return the delegate's result after
            // cleanup.
            return await ExecuteInternalAsync((_, _) => action(), options, isCancellable: false);
        }

        public async Task<T> ExecuteAsync<T>(Func<CancellationToken, Task<T>> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            return await ExecuteInternalAsync((t, _) => action(t), options);
        }

        public async Task<T> ExecuteAsync<T>(Func<IProgress<ProgressMessage>, Task<T>> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            return await ExecuteInternalAsync((_, p) => action(p), options, isCancellable: false);
        }

        public async Task<T> ExecuteAsync<T>(Func<CancellationToken, IProgress<ProgressMessage>, Task<T>> action, ProgressDialogOptions options)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            return await ExecuteInternalAsync(action, options);
        }

        private static void ExecuteInternal(Action<CancellationToken, IProgress<ProgressMessage>> action,
            ProgressDialogOptions options, bool isCancellable = true, TaskScheduler? taskScheduler = null)
        {
            // The action runs on a task from StartNew, using the given scheduler or the default
            // thread-pool scheduler when none is given. Because the token is passed, a cancel
            // before the task starts skips the action entirely. DenyChildAttach stops tasks that
            // the action creates from attaching as children. The combined task is then waited on
            // with WaitPumping.
            ExecuteInternalAsync((cancellationToken, progress) =>
                Task.Factory.StartNew(
                    () => action(cancellationToken, progress),
                    cancellationToken,
                    TaskCreationOptions.DenyChildAttach,
                    taskScheduler ?? TaskScheduler.Default), options, isCancellable).WaitPumping();
        }

        private static async Task ExecuteInternalAsync(Func<CancellationToken,
            IProgress<ProgressMessage>, Task> actionAsync, ProgressDialogOptions options, bool isCancellable = true)
        {
            // Installed before the context is built, because the context's Progress<T> captures
            // whatever synchronization context is current at that moment.
            ThreadingHelper.EnsureSynchronizationContextIsInstalled();

            var cts = isCancellable ? new CancellationTokenSource() : null;
            // Non-cancellable runs use CancellationToken.None and pass a null source, which the
            // context reads as no Cancel button.
            var cancellationToken = isCancellable ? cts!.Token : CancellationToken.None;

            var window = Win32Window.OfCurrentProcess();
            // The process window is disabled, blocking input to it during the operation, and the
            // finally block re-enables it.
            window.Enable(false);

            var dialogContext = new ProgressDialogContext(options, cts);
            dialogContext.ShowDialog();

            try
            {
                // Exceptions and cancellations from the delegate reach the caller only after the
                // finally block has closed the dialog.
                await actionAsync(cancellationToken, dialogContext.Progress);
            }
            finally
            {
                // The dialog is closed before the window is re-enabled and brought to the
                // foreground, and the token source is disposed last.
                dialogContext.CloseDialog();
                window.Enable(true);
                window.SetForeground();
                cts?.Dispose();
            }
        }

        private static async Task<T> ExecuteInternalAsync<T>(Func<CancellationToken,
            IProgress<ProgressMessage>, Task<T>> functionAsync, ProgressDialogOptions options, bool isCancellable = true)
        {
            ThreadingHelper.EnsureSynchronizationContextIsInstalled();

            var cts = isCancellable ? new CancellationTokenSource() : null;
            var cancellationToken = isCancellable ? cts!.Token : CancellationToken.None;

            var window = Win32Window.OfCurrentProcess();
            window.Enable(false);

            var dialogContext = new ProgressDialogContext(options, cts);
            dialogContext.ShowDialog();

            try
            {
                // Follows the same sequence as the non-generic version. The delegate's value is
                // returned once cleanup has run.
                return await functionAsync(cancellationToken, dialogContext.Progress);
            }
            finally
            {
                dialogContext.CloseDialog();
                window.Enable(true);
                window.SetForeground();
                cts?.Dispose();
            }
        }
    }
}
