/*
 * Blocks on a task while keeping the calling thread's WPF dispatcher running, by pushing a nested
 * dispatcher frame that a continuation closes when the task completes. The WaitPumping methods
 * then rethrow the task's own exception, while the TryWaitPumping methods report success as a
 * bool.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace QualeVex.Core.Windows
{
    public static class TaskExtensions
    {
        public static void WaitPumping(this Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            PumpWhileTaskIsRunning(task);
            // GetResult rethrows the original exception rather than an AggregateException, and a
            // cancelled task throws TaskCanceledException.
            task.GetAwaiter().GetResult();
        }

        public static T WaitPumping<T>(this Task<T> task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            PumpWhileTaskIsRunning(task);
            return task.GetAwaiter().GetResult();
        }

        public static bool TryWaitPumping(this Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            PumpWhileTaskIsRunning(task);
            // Faulted and cancelled tasks both give false without throwing.
            return task.Status == TaskStatus.RanToCompletion;
        }

        public static bool TryWaitPumping<T>(this Task<T> task, out T result)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            PumpWhileTaskIsRunning(task);
            if (task.Status == TaskStatus.RanToCompletion)
            {
                result = task.Result;
                return true;
            }

            result = default(T);
            return false;
        }

        private static void PumpWhileTaskIsRunning(Task task)
        {
            if (task.IsCompleted)
            {
                return;
            }

            var nestedFrame = new DispatcherFrame();
            // If the task completes after the IsCompleted check, the continuation still runs, so
            // the frame still ends.
            task.ContinueWith(_ => nestedFrame.Continue = false);
            Dispatcher.PushFrame(nestedFrame);
        }
    }
}
