/*
 * Runs tasks on a fixed pool of single-threaded-apartment background threads that all take work
 * from one blocking queue. Before each task, a thread pumps its own WPF dispatcher so that
 * dispatcher work queued on that thread is handled between tasks. Dispose closes the queue, waits
 * for the threads to drain it and exit, and then releases the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace QualeVex.Core.Windows
{
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly List<Thread> _threads;
        /// <summary>
        /// Dispose sets this to null, which marks the scheduler as disposed and makes a second
        /// Dispose a no-op.
        /// </summary>
        private BlockingCollection<Task> _tasks;

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfThreads));
            }

            _tasks = new BlockingCollection<Task>();
            _threads = Enumerable
                .Range(0, numberOfThreads)
                .Select(_ => CreateThread())
                .ToList();

            _threads.ForEach(t => t.Start());
        }

        private Thread CreateThread()
        {
            var thread = new Thread(() =>
            {
                foreach (var task in _tasks.GetConsumingEnumerable())
                {
                    DoEvents();
                    TryExecuteTask(task);
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            // Background threads don't keep the process alive if Dispose is never called.
            thread.IsBackground = true;

            return thread;
        }

        private static void DoEvents(DispatcherPriority priority = DispatcherPriority.Background)
        {
            // Runs the queued operations above the given priority: the frame ends when an empty
            // operation at that priority comes up (Mono's dispatcher can't Invoke on its own thread).
            var dispatcher = Dispatcher.CurrentDispatcher;
            var frame = new DispatcherFrame();
            dispatcher.BeginInvoke(priority, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Inline execution is allowed on any STA thread, not only on this scheduler's own
            // threads; when the caller is an MTA thread, the task stays queued.
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _tasks.ToArray();
        }

        public void Dispose()
        {
            if (_tasks == null)
                return;

            // CompleteAdding lets each GetConsumingEnumerable loop finish once the queue is empty,
            // so tasks already queued still run before Join returns.
            _tasks.CompleteAdding();

            _threads.ForEach(thread => thread.Join());

            _tasks.Dispose();
            _tasks = null;
        }
    }
}
