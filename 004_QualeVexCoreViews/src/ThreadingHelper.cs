using System.Threading;
using System.Windows.Threading;

namespace QualeVex.Core.Views
{
    public static class ThreadingHelper
    {
        /// <summary>
        /// An Office host thread may have no synchronization context; continuations and progress
        /// reports then come back to this thread through its dispatcher.
        /// </summary>
        public static void EnsureSynchronizationContextIsInstalled()
        {
            if (SynchronizationContext.Current == null)
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
        }
    }
}
