using System;
using System.Threading;
using System.Threading.Tasks;

namespace QualeVex.Core.Views.ProgressDialog
{
    /// <summary>
    /// Runs work behind a progress dialog. Overloads that take a token show a Cancel button that
    /// signals it; overloads that take a progress sink show what the work reports.
    /// </summary>
    public interface IProgressDialogService
    {
        void Execute(Action action, ProgressDialogOptions options);
        void Execute(Action<CancellationToken> action, ProgressDialogOptions options);
        void Execute(Action<IProgress<ProgressMessage>> action, ProgressDialogOptions options);
        void Execute(Action<CancellationToken, IProgress<ProgressMessage>> action, ProgressDialogOptions options,
            TaskScheduler? taskScheduler = null);
        Task ExecuteAsync(Func<Task> action, ProgressDialogOptions options);
        Task ExecuteAsync(Func<CancellationToken, Task> action, ProgressDialogOptions options);
        Task ExecuteAsync(Func<IProgress<ProgressMessage>, Task> action, ProgressDialogOptions options);
        Task ExecuteAsync(Func<CancellationToken, IProgress<ProgressMessage>, Task> action, ProgressDialogOptions options);
        Task<T> ExecuteAsync<T>(Func<Task<T>> action, ProgressDialogOptions options);
        Task<T> ExecuteAsync<T>(Func<CancellationToken, Task<T>> action, ProgressDialogOptions options);
        Task<T> ExecuteAsync<T>(Func<IProgress<ProgressMessage>, Task<T>> action, ProgressDialogOptions options);
        Task<T> ExecuteAsync<T>(Func<CancellationToken, IProgress<ProgressMessage>, Task<T>> action, ProgressDialogOptions options);
    }
}
